/*
 * Supplies the machine screens with view models: the full machine list, the label and value rows
 * for one machine, and one machine's image. Each method wraps its work in Task.Run and answers
 * with an ApiClientResponse. List and image requests go through the API service with the stored
 * settings and turn exceptions into logged error responses. The detail rows are built locally from
 * a MachineModel already in hand, using localized labels, and have no catch block. View models are
 * created through the MvvmCross loader with the source item as their parameter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using MvvmCross;
using MvvmCross.ViewModels;

using Microsoft.Extensions.Logging;

using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Machines;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Services.API;
using PelnoRio.Core.Localization;
using PelnoRio.Core.ViewModels.Machines;

namespace PelnoRio.Core.Services.Machines
{
    [Preserve(AllMembers = true)]
    public class MachinesService
        : IMachinesService
    {
        private readonly IApiService _apiService;
        private readonly ISeldenorDomainService _domainService;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly LocalizedResources _resources;
        private readonly IMvxViewModelLoader _viewModelLoader;

        private readonly ILogger<MachinesService> _log;

        public MachinesService(
            IApiService apiService, 
            ISeldenorDomainService domainService,            
            ISettingsAdapter settingsAdapter, 
            ILocaleAdapter localeAdapter,
            IMvxViewModelLoader viewModelLoader,
            ILogger<MachinesService> log)
        {
            _apiService = apiService;
            _domainService = domainService;
            _settingsAdapter = settingsAdapter;
            _viewModelLoader = viewModelLoader;
            _log = log;
            _resources = new LocalizedResources(localeAdapter);
        }
        
        /// <summary>
        /// Gets list of machines.
        /// </summary> 
        public Task<ApiClientResponse<MachinesViewModelList, string>> GetMachinesAsync()
        {
            return Task.Run(async() => 
            {
                try
                {
                    // The grouping flag is read before the API call and passed to the list
                    // wrapper. The wrapper receives it together with the items sorted by Inr in
                    // ascending order.
                    bool isGroupable = await _domainService.IsMachineListGroupingAvailableAsync();

                    var retVal = new MachinesViewModelList(
                        (await _apiService.GetMachinesAsync(_settingsAdapter))
                        .OrderBy(next => next.Inr)
                        .Select(next => (MachineItemViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<MachineItemViewModel>(), next, null))
                        .ToList(),
                        isGroupable);

                    return new ApiClientResponse<MachinesViewModelList, string>(retVal);
                }
                catch (Exception exc)
                {
                    _log.LogError(exc, "Cannot get the machines list");
                    return new ApiClientResponse<MachinesViewModelList, string>(exc.Message);
                }
            });
        }
        
        /// <summary>
        /// Gets machine details.
        /// </summary> 
        public Task<ApiClientResponse<IList<MachineDetailItemViewModel>, string>> GetMachineDetailsAsync(MachineModel model)
        {
            return Task.Run(() =>
            {
                // Eight rows are built in a fixed display order, each pairing a localized label
                // with one model property. Only the brand row is marked Primary, and the others
                // use the InData overload without a type.
                var retVal =
                    new []
                    {
                        new MachineDetailItemViewModel.InData(_resources["MachinesPageLabelEnclosureNo"], model.AnlageNr),
                        new MachineDetailItemViewModel.InData(_resources["MachinesPageLabelCostCentre"], model.BestKst),
                        new MachineDetailItemViewModel.InData(_resources["MachinesPageLabelConstructionYear"], model.Baujahr),
                        new MachineDetailItemViewModel.InData(_resources["MachinesPageLabelLifeTime"], model.Nd),
                        new MachineDetailItemViewModel.InData(DetailItemViewModelType.Primary, _resources["MachinesPageLabelBrand"], model.Text02),
                        new MachineDetailItemViewModel.InData(_resources["MachinesPageLabelType"], model.Text04),
                        new MachineDetailItemViewModel.InData(_resources["MachinesPageLabelSerialNo"], model.Text01),
                        new MachineDetailItemViewModel.InData(_resources["MachinesPageLabelEngineNo"], model.Text03)
                    }
                    .Where(next =>
                        {
                            // A row whose value is a long is kept only when that value is
                            // non-zero, so a construction year of 0 drops out of the list.
                            if( next.Value is long longValue ) return longValue != 0;
                            // A string value is kept only when it has at least one character.
                            if( next.Value is string stringValue ) return !string.IsNullOrEmpty(stringValue);

                            // Any other value drops the row, including null or a number stored as
                            // a type other than long.
                            return false;
                        })
                    .Select(next => (MachineDetailItemViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<MachineDetailItemViewModel>(), next, null))
                    .ToList();

                // Task.Run unwraps this completed task, so callers await the response directly.
                // With no try block here, a null model or a failing loader faults the returned
                // task.
                return Task.FromResult(new ApiClientResponse<IList<MachineDetailItemViewModel>, string>(retVal));
            });
        }

        public Task<ApiClientResponse<string, string>> GetMachineImageAsync(string inr)
        {
            return Task.Run(async() =>
            {
                try
                {
                    // Images is read straight from the API result, so a null result or a null
                    // image list throws here and is caught below as an error response.
                    var machineImages = (await _apiService.GetMachineImagesAsync(inr, _settingsAdapter)).Images;

                    // The list is searched for the entry whose Inr equals the requested one. When
                    // none matches, the data is null rather than an error.
                    return new ApiClientResponse<string, string>(data: machineImages.FirstOrDefault(next => next.Inr == inr)?.InventarImage);
                }
                catch (Exception exc)
                {
                    _log.LogError(exc, "Cannot get the machines list");
                    return new ApiClientResponse<string, string>(error: exc.Message);
                }
            });
        }
    }
}
