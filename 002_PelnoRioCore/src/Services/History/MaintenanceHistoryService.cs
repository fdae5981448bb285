/*
 * Fetches the maintenance history of one machine, identified by an inr string, and turns each
 * record into a view model for display. A domain-service check runs first. When history is not
 * available, the method returns an empty list as successful data without calling the API.
 * Otherwise the records are fetched with the stored settings, sorted newest first and each handed
 * to the MvvmCross view-model loader as its parameter. An exception from the fetch or the mapping
 * is logged and returned as a response holding the exception message.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using MvvmCross;
using MvvmCross.ViewModels;

using Microsoft.Extensions.Logging;

using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.History;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Services.API;
using PelnoRio.Core.Localization;
using PelnoRio.Core.ViewModels.History;

namespace PelnoRio.Core.Services.History
{
    [Preserve(AllMembers = true)]
    public class MaintenanceHistoryService
        : IMaintenanceHistoryService
    {
        private readonly IApiService _apiService;
        private readonly ISeldenorDomainService _seldenorDomainService;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly LocalizedResources _resources;
        private readonly IMvxViewModelLoader _viewModelLoader;

        private readonly ILogger<MaintenanceHistoryService> _log;

        public MaintenanceHistoryService(
            IApiService apiService, 
            ISeldenorDomainService seldenorDomainService,            
            ISettingsAdapter settingsAdapter,
            ILocaleAdapter localeAdapter,
            IMvxViewModelLoader viewModelLoader,
            ILogger<MaintenanceHistoryService> log)
        {
            _apiService = apiService;
            _seldenorDomainService = seldenorDomainService;
            _settingsAdapter = settingsAdapter;
            _viewModelLoader = viewModelLoader;
            _log = log;
            _resources = new LocalizedResources(localeAdapter);
        }

        /// <summary>
        /// Gets a list of maintenance history for the specified inr.
        /// </summary> 
        public Task<ApiClientResponse<IList<MaintenanceHistoryItemViewModel>, string>> GetHistoryAsync(string inr)
        {
            return Task.Run(async() =>
            {
                _log.LogDebug("GetHistoryAsync: {0}", inr);

                // The availability check sits outside the try block, so an exception thrown here
                // faults the returned task instead of becoming an error response.
                if( !await _seldenorDomainService.IsMaintenanceHistoryAvailableAsync() )
                {
                    // The data is an empty array, not null, so this case looks the same as a
                    // machine with no records.
                    return new ApiClientResponse<IList<MaintenanceHistoryItemViewModel>, string>(Array.Empty<MaintenanceHistoryItemViewModel>());
                }

                try
                {
                    // Sorting happens on the API models before mapping. OrderByDescending is
                    // stable, so records with equal dates keep the order the API returned them in.
                    var retVal = (await _apiService.GetMaintenanceHistoryAsync(_settingsAdapter, inr))
                        .OrderByDescending(next => next.Date)
                        .Select(next => (MaintenanceHistoryItemViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<MaintenanceHistoryItemViewModel>(), next, null))
                        .ToList();

                    return new ApiClientResponse<IList<MaintenanceHistoryItemViewModel>, string>(retVal);
                }
                catch (Exception exc)
                {
                    // The full exception goes to the log, while only its message reaches the
                    // caller.
                    _log.LogError(exc, "Cannot get the history data");
                    return new ApiClientResponse<IList<MaintenanceHistoryItemViewModel>, string>(exc.Message);
                }
            });
        }
    }
}
