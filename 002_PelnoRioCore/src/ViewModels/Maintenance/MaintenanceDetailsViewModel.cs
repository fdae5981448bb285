/*
 * Shows one planned maintenance. Prepare stores the model and derives the initials badge.
 * Initialize then loads details, machine image, documents, trackers and history in parallel, and
 * ViewAppearing re-queries the active report each time the view appears. Prepare must run first,
 * because every later step and most properties read Model. Loaded values are written to backing
 * fields and announced together once all five requests finish, with at most one error toast per
 * refresh. The report commands open the service edit form, either for a new report built from the
 * model or for the existing report.
 */
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models.API.Maintenance;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Services.Documents;
using PelnoRio.Core.Services.History;
using PelnoRio.Core.Services.Machines;
using PelnoRio.Core.Services.Maintenance;
using PelnoRio.Core.Services.Reports;
using PelnoRio.Core.Services.Trackers;
using PelnoRio.Core.ViewModels.Documents;
using PelnoRio.Core.ViewModels.History;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.Core.ViewModels.Trackers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelnoRio.Core.ViewModels.Maintenance
{
	[MvvmCross.Preserve(AllMembers = true)]
	public class MaintenanceDetailsViewModel : ViewModelBase<PlannedMaintenanceModel>
	{
		#region Fields

		private readonly IMaintenanceService _maintenanceService;
		private readonly IMachinesService _machineService;
		private readonly IDocumentsService _documentsService;
		private readonly ITrackersService _trackersService;
		private readonly IReportsService _reportsService;
		private readonly IMaintenanceHistoryService _historyService;
		private readonly IMvxViewModelLoader _viewModelLoader;

		private ICommand _newReportCommand;
		private ICommand _openReportCommand;
		private ReportModel _existingReportModel;
		private ICommand _refreshCommand;
		private ICommand _invalidateExistingReportCommand;

		private string _firstLetter;
		private Color _initialsBackgroundColor;
		private Color _initialsColor;
		private string _imageBase64;
		private IList<MaintenanceDetailItemViewModel> _details;
		private DocumentsBrowserViewModel _documentsBrowserViewModel;
		private TrackerItemViewModel _trackerViewModel;
		private ICommand _openDocumentsCommand;
		private IList<MaintenanceHistoryItemViewModel> _historyViewModel;

		#endregion


		#region Properties

		/// <summary>
		/// Hides the base Model with a privately set property. Prepare assigns it, and InvNo,
		/// Description and Title dereference it.
		/// </summary>
		public new PlannedMaintenanceModel Model { get; private set; }

		public ICommand NewReportCommand => _newReportCommand ??= new ExtendedMvxAsyncCommand(CreateReportAsync);

		/// <summary>
		/// Read once from settingsAdapter.HasWerkstattApp in the constructor and never changed, so
		/// it raises no notifications.
		/// </summary>
		public bool CanCreateReports { get; }

		public ICommand OpenReportCommand => _openReportCommand ??= new ExtendedMvxAsyncCommand(OpenReportAsync);

		public ReportModel ExistingReportModel
		{
			get => _existingReportModel;
			set
			{
				// CanOpenExistingReport is computed, so it is announced only when the report
				// reference actually changes.
				if (SetProperty(ref _existingReportModel, value))
					RaisePropertyChanged(nameof(CanOpenExistingReport));
			}
		}

		public bool CanOpenExistingReport => ExistingReportModel != null;


		public ICommand RefreshCommand => _refreshCommand ??= new ExtendedMvxAsyncCommand(RefreshAsync);

		public ICommand InvalidateExistingReportCommand => _invalidateExistingReportCommand ??= new ExtendedMvxAsyncCommand(InvalidateExistingReportAsync);

		public string InvNo => Model.InvNo;

		public string Description => Model.Bez;

		public string Title => Model.Work;

		public string FirstLetter
		{
			get => _firstLetter;
			set => SetProperty(ref _firstLetter, value);
		}

		public Color InitialsBackgroundColor
		{
			get => _initialsBackgroundColor;
			set => SetProperty(ref _initialsBackgroundColor, value);
		}

		public Color InitialsColor
		{
			get => _initialsColor;
			set => SetProperty(ref _initialsColor, value);
		}

		public string ImageBase64
		{
			get => _imageBase64;
			set => SetProperty(ref _imageBase64, value);
		}

		public IList<MaintenanceDetailItemViewModel> Details
		{
			get => _details;
			set => SetProperty(ref _details, value);
		}

		public DocumentsBrowserViewModel DocumentsBrowserViewModel
		{
			get => _documentsBrowserViewModel;
			set => SetProperty(ref _documentsBrowserViewModel, value);
		}

		public TrackerItemViewModel TrackerViewModel
		{
			get => _trackerViewModel;
			set => SetProperty(ref _trackerViewModel, value);
		}

		public ICommand OpenDocumentsCommand => _openDocumentsCommand ??= new ExtendedMvxAsyncCommand(OpenDocumentsAsync);

		public IList<MaintenanceHistoryItemViewModel> HistoryViewModel
		{
			get => _historyViewModel;
			private set => SetProperty(ref _historyViewModel, value);
		}

		#endregion


		#region ctor

		public MaintenanceDetailsViewModel(
			ILocaleAdapter localeAdapter,
			ISettingsAdapter settingsAdapter,
			IDeviceInfoAdapter deviceInfoAdapter,
			IExtendedUserDialogs dialogs,
			IMvxNavigationService navigationService,
			IMaintenanceService maintenanceService,
			IMachinesService machineService,
			IDocumentsService documentsService,
			ITrackersService trackersService,
			IReportsService reportsService,
			IMaintenanceHistoryService historyService,
			IMvxViewModelLoader viewModelLoader,
			ILoggerFactory loggerFactory)
			: base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
		{
			_viewModelLoader = viewModelLoader;

			CanCreateReports = settingsAdapter.HasWerkstattApp;

			_maintenanceService = maintenanceService;
			_documentsService = documentsService;
			_trackersService = trackersService;
			_machineService = machineService;
			_reportsService = reportsService;
			_historyService = historyService;
		}

		#endregion


		#region Overrides

		public override void Prepare(PlannedMaintenanceModel parameter)
		{
			Model = parameter ?? throw new ArgumentNullException(nameof(parameter));
			FirstLetter = Model.GetCharacterGroup().ToString();
			// InitialsColor is derived from the background colour, so it must be set after
			// InitialsBackgroundColor.
			InitialsBackgroundColor = Description.GetUniqueColor();
			InitialsColor = InitialsBackgroundColor.GetContrastColor();
		}

		public override async Task Initialize()
		{
			await base.Initialize();
			await RefreshAsync();
		}

		public override async void ViewAppearing()
		{
			base.ViewAppearing();
			await InvalidateExistingReportAsync();
		}

		#endregion


		#region Methods

		private async Task RefreshAsync()
		{
			IsBusy = true;

			// All five requests are started before anything is awaited, so they run concurrently.
			// Each returns a result object exposing HasData or HasError.
			var (taskDetails, taskImage, taskDocuments, taskTrackers, taskHistory) = (_maintenanceService.GetMaintenanceDetailsAsync(Model),
				_machineService.GetMachineImageAsync(Model.InvNo),
				_documentsService.LoadDocumentsViewModelAsync(Model.InvNo, _viewModelLoader, Description),
				_trackersService.GetMachineTrackerAsync(Model.InvNo),
				_historyService.GetHistoryAsync(Model.InvNo));

			// Once WhenAll completes, every .Result read below returns without blocking.
			await Task.WhenAll(taskDetails, taskImage, taskDocuments, taskTrackers, taskHistory);

			// Keeps only the first error, in the order details, image, documents, trackers,
			// history. For example, if the image and history requests both fail, only the image
			// error is shown. A result with neither data nor error leaves that field's previous
			// value untouched.
			var errorMessage = default(string);
			if (taskDetails.Result.HasData)
				_details = taskDetails.Result.Data;
			else if (taskDetails.Result.HasError)
				errorMessage = errorMessage ?? taskDetails.Result.Error;
			if (taskImage.Result.HasData)
				_imageBase64 = taskImage.Result.Data;
			else if (taskImage.Result.HasError)
				errorMessage = errorMessage ?? taskImage.Result.Error;
			if (taskDocuments.Result.HasData)
				_documentsBrowserViewModel = taskDocuments.Result.Data;
			else if (taskDocuments.Result.HasError)
				errorMessage = errorMessage ?? taskDocuments.Result.Error;
			if (taskTrackers.Result.HasData)
				_trackerViewModel = taskTrackers.Result.Data;
			else if (taskTrackers.Result.HasError)
				errorMessage = errorMessage ?? taskTrackers.Result.Error;
			// The explicit null check keeps the same first-error-wins rule as the ?? used above.
			if (taskHistory.Result.HasData)
				_historyViewModel = taskHistory.Result.Data;
			else if (taskHistory.Result.HasError && errorMessage == null)
				errorMessage = taskHistory.Result.Error;

			// The error text is passed as the single format argument of the localized message.
			if (errorMessage != null)
				Dialogs.ErrorToast(string.Format(Resources["MaintenancePageErrorLoadDetails"], errorMessage));

			RaisePropertiesChanged(nameof(Details),
				nameof(ImageBase64),
				nameof(DocumentsBrowserViewModel),
				nameof(TrackerViewModel),
				nameof(HistoryViewModel));

			IsBusy = false;
		}

		private async Task InvalidateExistingReportAsync()
		{
			// A null result clears ExistingReportModel, which through the setter turns
			// CanOpenExistingReport false.
			this.ExistingReportModel = await _reportsService.GetActiveMaintenanceReport(Model.Guid);
		}

		private Task CreateReportAsync()
		{
			return NavigateAsync<ServiceEditFormViewModel, ServiceEditFormViewModel.InData>(new ServiceEditFormViewModel.InData(Model));
		}

		private Task OpenReportAsync()
		{
			// Guards the command when no active report was found, so nothing is navigated.
			if (!CanOpenExistingReport)
				return Task.CompletedTask;

			return NavigateAsync<ServiceEditFormViewModel, ServiceEditFormViewModel.InData>(new ServiceEditFormViewModel.InData(ExistingReportModel));
		}

		private Task OpenDocumentsAsync()
		{
			// Uses the instance built by RefreshAsync rather than loading a new one. It stays null
			// until a documents load has returned data.
			return this.NavigationService.Navigate(this.DocumentsBrowserViewModel);
		}

		#endregion
	}
}
