/*
 * Loads maintenance data from the API service and turns it into view models for display.
 * GetPlannedServicesAsync fetches the planned services, drops inactive ones, sorts them by start
 * date and loads one list item view model per entry. GetMaintenanceDetailsAsync fetches all
 * machines and picks the one whose Inr equals the maintenance's InvNo. It then builds labelled
 * detail rows from that machine and the maintenance model, keeping only rows that hold a non-zero
 * number or a non-empty string. Both methods do their work through Task.Run and return an error
 * response carrying the exception message instead of throwing.
 */
using Microsoft.Extensions.Logging;
using MvvmCross.ViewModels;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Localization;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Maintenance;
using PelnoRio.Core.Services.API;
using PelnoRio.Core.ViewModels.Machines;
using PelnoRio.Core.ViewModels.Maintenance;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelnoRio.Core.Services.Maintenance
{
    /// <summary>
    /// Preserve with AllMembers keeps the members of this class from being removed by the linker
    /// when the app is trimmed.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class MaintenanceService : IMaintenanceService
    {
        private readonly ILogger<MaintenanceService> _log;
        private readonly IApiService _apiService;
        private readonly ISettingsAdapter _settingsAdapter;
        /// <summary>
        /// Label lookup built once from the locale adapter; GetMaintenanceDetailsAsync indexes it
        /// by resource key for every row label.
        /// </summary>
        private readonly LocalizedResources _resources;
        private readonly IMvxViewModelLoader _viewModelLoader;

        public MaintenanceService(
            IApiService apiService,
            ISettingsAdapter settingsAdapter,
            ILocaleAdapter localeAdapter,
            IMvxViewModelLoader viewModelLoader,
            ILogger<MaintenanceService> log)
        {
            _apiService = apiService;
            _settingsAdapter = settingsAdapter;
            _viewModelLoader = viewModelLoader;
            _log = log;
            
            _resources = new LocalizedResources(localeAdapter);
        }

        public Task<ApiClientResponse<IList<MaintenanceItemViewModel>, string>> GetPlannedServicesAsync()
        {
            // The fetch and mapping run on a thread-pool thread, so exceptions from the API call
            // or from view model loading come back as an error response rather than a faulted
            // task.
            return Task.Run(new Func<Task<ApiClientResponse<IList<MaintenanceItemViewModel>, string>>>(async () =>
            {
                try
                {
                    // Items whose IsNotActive() is true are dropped, and the rest are sorted
                    // ascending by DateFrom, so active items dated the 9th and the 5th come out as
                    // 5th, 9th. Each item becomes the parameter of a freshly loaded
                    // MaintenanceItemViewModel, and ToList runs the deferred query inside the try
                    // so loading errors are caught too.
                    return new ApiClientResponse<IList<MaintenanceItemViewModel>, string>((await _apiService.GetPlannedServicesAsync(_settingsAdapter))
                        .Where(next => next.IsNotActive() == false)
                        .OrderBy(next => next.DateFrom)
                        .Select(next => (MaintenanceItemViewModel) _viewModelLoader.LoadViewModel(new MvxViewModelRequest<MaintenanceItemViewModel>(), next))
                        .ToList());
                }
                catch (Exception e)
                {
                    _log.LogError(e, "Cannot get the services list");
                    // The string overload builds the error form of the response, holding only the
                    // exception message.
                    return new ApiClientResponse<IList<MaintenanceItemViewModel>, string>(e.Message);
                }
            }));
        }

        public Task<ApiClientResponse<IList<MaintenanceDetailItemViewModel>, string>> GetMaintenanceDetailsAsync(PlannedMaintenanceModel model)
        {
            return Task.Run(async () => {
                try
                {
                    var machines = (await _apiService.GetMachinesAsync(_settingsAdapter));
                    // If several machines share the Inr, only the first one is used.
                    var machine = machines.FirstOrDefault(next => next.Inr == model.InvNo);
                    // Rows are listed in display order, which Where and Select keep. Entries built
                    // with DetailItemViewModelType.Primary mark a primary row; the others use the
                    // two-argument constructor.
                    var data = (new[]
                    {
                        new MachineDetailItemViewModel.InData(_resources["MachinesPageLabelEnclosureNo"], machine?.AnlageNr),
                        new MachineDetailItemViewModel.InData(_resources["MachinesPageLabelCostCentre"], machine?.BestKst),
                        new MachineDetailItemViewModel.InData(_resources["MachinesPageLabelConstructionYear"], machine?.Baujahr),
                        new MachineDetailItemViewModel.InData(_resources["MachinesPageLabelLifeTime"], machine?.Nd),
                        new MachineDetailItemViewModel.InData(DetailItemViewModelType.Primary, _resources["MachinesPageLabelBrand"], machine?.Text02), 
                        new MachineDetailItemViewModel.InData(_resources["MachinesPageLabelType"], machine?.Text04), 
                        new MachineDetailItemViewModel.InData(_resources["MachinesPageLabelSerialNo"], machine?.Text01), 
                        new MachineDetailItemViewModel.InData(_resources["MachinesPageLabelEngineNo"], machine?.Text03), 
                        new MachineDetailItemViewModel.InData(_resources["MaintenancePageLabelCounterReading"], model.CountReading), 
                        new MachineDetailItemViewModel.InData(_resources["MaintenancePageLabelInterval"], model.Interval), 
                        new MachineDetailItemViewModel.InData(_resources["MaintenancePageLabelDue"], model.Date), 
                        new MachineDetailItemViewModel.InData(_resources["MaintenancePageLabelPlanned"], model.DateFrom), 
                        new MachineDetailItemViewModel.InData(DetailItemViewModelType.Primary, _resources["MaintenancePageLabelActLocation"], model.Bst), 
                        new MachineDetailItemViewModel.InData(DetailItemViewModelType.Primary, _resources["MaintenancePageLabelCounterReading"], model.CountReading), 
                        new MachineDetailItemViewModel.InData(_resources["MaintenancePageLabelIntervalDayKm"], model.Interval), 
                        new MachineDetailItemViewModel.InData(_resources["MaintenancePageLabelDue"], model.FaelligIn), 
                        new MachineDetailItemViewModel.InData(_resources["MaintenancePageLabelPlanned"], $"{model.DateFrom:dd.MM.yyyy} - {model.DateTo:dd.MM.yyyy}"), 
                        new MachineDetailItemViewModel.InData(DetailItemViewModelType.Primary, _resources["MaintenancePageLabelStatus"], model.Status), 
                        new MachineDetailItemViewModel.InData(_resources["MaintenancePageLabelResponsible"], model.SearchName), 
                    }).Where(next => 
                    { 
                        // A row survives only if its value is a non-zero long or int or a
                        // non-empty string; null and values of any other type reach the default
                        // case and are dropped. An Interval of 0 or an empty SearchName removes
                        // that row, while the planned range row is a formatted string that is
                        // never empty (at least " - "), so it always stays.
                        switch (next.Value)
                        {
                            case long l: return l != 0;
                            case int i: return i != 0;
                            case string s: return !string.IsNullOrEmpty(s);
                            default: return false;
                        }
                    }).Select(next => (MaintenanceDetailItemViewModel)_viewModelLoader.LoadViewModel<MachineDetailItemViewModel.InData>(new MvxViewModelRequest<MaintenanceDetailItemViewModel>(), next))
                        .ToList();
                    return new ApiClientResponse<IList<MaintenanceDetailItemViewModel>, string>(data);
                }
                catch(Exception e)
                {
                    // If no machine matches InvNo, its rows are null and filtered out.
                    // An API failure ends up here. Unlike
                    // GetPlannedServicesAsync, nothing is logged.
                    return new ApiClientResponse<IList<MaintenanceDetailItemViewModel>, string>(e.Message);
                }
            });
        }
    }
}
