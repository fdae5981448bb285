/*
 * Shows one machine's details and lets the user start or reopen a service report for it. Prepare
 * must run first: it stores the MachineModel and derives the initial letter and the two colors,
 * and every later step reads Model. Initialize, RefreshCommand and ReloadAsync all lead into
 * RefreshAsync, which fetches the details, image, documents browser, tracker and maintenance
 * history in parallel and publishes them together. ExistingReportModel is re-queried on each
 * appearance and by InvalidateExistingReportCommand, and it gates OpenReportCommand.
 * NewReportCommand and OpenReportCommand both navigate to ServiceEditFormViewModel, each with a
 * different InData.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Services.Documents;
using PelnoRio.Core.Services.Machines;
using PelnoRio.Core.Services.Trackers;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.API.Documents;
using PelnoRio.Core.Models.API.Machines;
using PelnoRio.Core.Models.API.Tracker;
using PelnoRio.Core.Models.API.History;
using PelnoRio.Core.ViewModels.Documents;
using Drawing = System.Drawing;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.Core.Services.Reports;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Services.History;
using PelnoRio.Core.ViewModels.Trackers;
using PelnoRio.Core.ViewModels.History;

namespace PelnoRio.Core.ViewModels.Machines
{
    /// <summary>
    /// MachineDetailsViewModel.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class MachineDetailsViewModel : ViewModelBase<MachineModel>
    {
        #region Fields
        private readonly IMachinesService _machinesService;
        private readonly IDocumentsService _documentsService;
        private readonly ITrackersService _trackersService;
        private readonly IReportsService _reportsService;
        private readonly IMaintenanceHistoryService _historyService;
        private readonly IMvxViewModelLoader _viewModelLoader;
        #endregion

        #region Commands
        private ICommand _newReportCommand;
        private ICommand _openReportCommand;
        private ICommand _invalidateExistingReportCommand;
        /// <summary>
        /// Holds the active report for this machine, or null. Its setter drives
        /// CanOpenExistingReport.
        /// </summary>
        private ReportModel _existingReportModel;
        private ICommand _refreshCommand;
        #endregion

        #region Observables
        public MachineModel Model { get; private set; }
        /// <summary>
        /// Commands are created lazily on first read and then reused for the life of the view
        /// model.
        /// </summary>
        public ICommand NewReportCommand => _newReportCommand ?? (_newReportCommand = new ExtendedMvxAsyncCommand(CreateReportAsync));
        /// <summary>
        /// Read once in the constructor from the settings adapter, so a later change to the setting
        /// does not reach this instance.
        /// </summary>
        public bool CanCreateReports { get; }
        public ICommand OpenReportCommand => _openReportCommand ?? (_openReportCommand = new ExtendedMvxAsyncCommand(OpenReportAsync));
        public ICommand InvalidateExistingReportCommand => _invalidateExistingReportCommand ?? (_invalidateExistingReportCommand = new ExtendedMvxAsyncCommand(InvalidateExistingReportAsync));
        public ReportModel ExistingReportModel
        {
            get => _existingReportModel;
            set
            {
                // SetProperty returns true only when the reference actually changes, so
                // CanOpenExistingReport is re-announced only then.
                if (SetProperty(ref _existingReportModel, value))
                {
                    RaisePropertyChanged(nameof(CanOpenExistingReport));
                }
            }
        }
        public bool CanOpenExistingReport => ExistingReportModel != null;
        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new ExtendedMvxAsyncCommand(RefreshAsync));
        /// <summary>
        /// Both read Model directly and throw if accessed before Prepare has set it.
        /// </summary>
        public string InvNo => Model.Inr;
        public string Text => Model.Text;

       
        private string _firstLetter;
        public string FirstLetter
        {
            get => _firstLetter;
            set => SetProperty(ref _firstLetter, value);
        }

        private Drawing.Color _initialsBackgroundColor;
        public Drawing.Color InitialsBackgroundColor
        {
            get => _initialsBackgroundColor;
            set => SetProperty(ref _initialsBackgroundColor, value);
        }

        private Drawing.Color _initialsColor;
        public Drawing.Color InitialsColor
        {
            get => _initialsColor;
            set => SetProperty(ref _initialsColor, value);
        }

        private string _imageBase64;
        public string ImageBase64
        {
            get => _imageBase64;
            set => SetProperty(ref _imageBase64, value);
        }

        private IList<MachineDetailItemViewModel> _details;
        public IList<MachineDetailItemViewModel> Details
        {
            get => _details;
            set => SetProperty(ref _details, value);
        }

        private DocumentsBrowserViewModel _documentsBrowserViewModel;
        public DocumentsBrowserViewModel DocumentsBrowserViewModel
        {
            get => _documentsBrowserViewModel;
            set => SetProperty(ref _documentsBrowserViewModel, value);
        }

        private ICommand _openDocumentsCommand;
        public ICommand OpenDocumentsCommand => _openDocumentsCommand ?? (_openDocumentsCommand = new ExtendedMvxAsyncCommand(OpenDocumentsAsync));

        private TrackerItemViewModel _trackerViewModel;
        public TrackerItemViewModel TrackerViewModel
        {
            get => _trackerViewModel;
            set => SetProperty(ref _trackerViewModel, value);
        }

        private IList<MaintenanceHistoryItemViewModel> _historyViewModel;
        public IList<MaintenanceHistoryItemViewModel> HistoryViewModel
        {
            get => _historyViewModel;
            private set => SetProperty(ref _historyViewModel, value);
        }

        #endregion

        #region Constructors

        public MachineDetailsViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            ISettingsAdapter settingsAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            IMachinesService machinesService,
            IDocumentsService documentsService,
            ITrackersService trackersService,
            IReportsService reportsService,
            IMaintenanceHistoryService historyService,
            IMvxViewModelLoader viewModelLoader,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _machinesService = machinesService;
            _documentsService = documentsService;
            _trackersService = trackersService;
            _viewModelLoader = viewModelLoader;
            _reportsService = reportsService;
            _historyService = historyService;
            CanCreateReports = settingsAdapter.HasWerkstattApp;
        }

        #endregion

        #region ViewModelBase overrides

        public override void Prepare(MachineModel parameter)
        {
            // Null is rejected up front because the derived display values below and every service
            // call read Model.
            Model = parameter ?? throw new ArgumentNullException(nameof(parameter));
            FirstLetter = Model.GetCharacterGroup().ToString();
            // The background color comes from the machine text, and the text color then comes from
            // that background through GetContrastColor, so the two must be set in this order.
            InitialsBackgroundColor = Text.GetUniqueColor();
            InitialsColor = InitialsBackgroundColor.GetContrastColor();
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Base initialization finishes before the first load. RefreshAsync needs Model, which
            // MvvmCross has already set by calling Prepare before Initialize.
            await RefreshAsync();
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            // Re-queries the active report each time the view appears, so changes made while
            // another page was showing reach the open-report command.
            await InvalidateExistingReportAsync();
        }

        /// <summary>
        /// Clears the details, image and document browser, re-runs Prepare with the new machine and
        /// reloads. The tracker and history keep their previous values until RefreshAsync replaces
        /// them.
        /// </summary>
        private Task ReloadAsync(MachineModel parameter)
        {
            Details = null;
            ImageBase64 = null;
            DocumentsBrowserViewModel = null;
            Prepare(parameter);
            
            return RefreshAsync();
        }
        #endregion

        #region Adapter overrides

        private async Task RefreshAsync()
        {
            IsBusy = true;
            var itemsTask = _machinesService.GetMachineDetailsAsync(Model);
            var imageTask = _machinesService.GetMachineImageAsync(Model.Inr);
            var documentsTask = _documentsService.LoadDocumentsViewModelAsync(Model.Inr, _viewModelLoader, Text);
            var trackerTask = _trackersService.GetMachineTrackerAsync(Model.Inr);
            var historyTask = _historyService.GetHistoryAsync(Model.Inr);
            // All five requests start before any is awaited, so they run concurrently and the page
            // waits for the slowest one.
            await Task.WhenAll(itemsTask, imageTask, documentsTask, trackerTask, historyTask);

            string error = null;
            // Results go to the backing fields instead of the properties, so no change
            // notification fires per item; a single RaisePropertiesChanged at the end announces
            // all five together. A result with neither data nor error leaves the previous value in
            // place.
            if (itemsTask.Result.HasData)
            {
                _details = itemsTask.Result.Data;
            }
            else if (itemsTask.Result.HasError)
            {
                // Only the first error is kept, in the order details, image, documents, tracker,
                // history. If the image fails with A and the history with B, the toast shows A.
                error = error ?? itemsTask
                    .Result
                    .Error;
            }

            if (imageTask.Result.HasData)
            {
                _imageBase64 = imageTask.Result.Data;
            }
            else if (imageTask.Result.HasError)
            {
                error = error ?? imageTask
                    .Result
                    .Error;
            }

            if (documentsTask.Result.HasData)
            {
                _documentsBrowserViewModel = documentsTask.Result.Data;
            }
            else if (documentsTask.Result.HasError)
            {
                error = error ?? documentsTask
                    .Result
                    .Error;
            }

            if (trackerTask.Result.HasData)
            {
                _trackerViewModel = trackerTask.Result.Data;
            }
            else if (trackerTask.Result.HasError)
            {
                error = error ?? trackerTask
                    .Result
                    .Error;
            }

            if (historyTask.Result.HasData)
            {
                _historyViewModel = historyTask.Result.Data;
            }
            else if (historyTask.Result.HasError &&
                     error == null)
            {
                error = historyTask.Result.Error;
            }

            if (error != null)
            {
                // At most one toast appears per refresh. The localized
                // MachinesPageErrorLoadDetails text serves as a format string, with the error as
                // its argument.
                Dialogs.ErrorToast(string.Format(Resources["MachinesPageErrorLoadDetails"], error));
            }

            RaisePropertiesChanged(nameof(Details), nameof(ImageBase64), nameof(DocumentsBrowserViewModel), nameof(TrackerViewModel), nameof(HistoryViewModel));
            IsBusy = false;
        }

        private async Task InvalidateExistingReportAsync()
        {
            // Null means there is no active report, which disables opening through
            // CanOpenExistingReport.
            ExistingReportModel = await _reportsService.GetActiveReport(Model.Inr);
        }

        /// <summary>
        /// Starts a fresh report from the machine model, while OpenReportAsync passes the existing
        /// report instead.
        /// </summary>
        private Task CreateReportAsync() => NavigateAsync<ServiceEditFormViewModel, ServiceEditFormViewModel.InData>(
            new ServiceEditFormViewModel.InData(Model));

        private Task OpenReportAsync()
        {
            // Makes the command a no-op while no active report is known, rather than navigating
            // with null.
            if (!CanOpenExistingReport)
            {
                return Task.CompletedTask;
            }

            return NavigateAsync<ServiceEditFormViewModel, ServiceEditFormViewModel.InData>(
                new ServiceEditFormViewModel.InData(ExistingReportModel));
        }

        /// <summary>
        /// Does nothing until RefreshAsync has loaded a documents browser, for example when that
        /// request failed.
        /// </summary>
        private Task OpenDocumentsAsync()
            => DocumentsBrowserViewModel == null ? Task.CompletedTask : NavigationService.Navigate(DocumentsBrowserViewModel);
        #endregion
    }
}
