/*
 * Drives the reports list. It loads reports from the service, reopens the last opened one, and
 * builds a filter predicate from the search text and the chosen list mode. It also runs a
 * multiple-selection mode for submitting several reports at once. Setting Reports, FilterText or
 * SelectedMode rebuilds FilterFunction, so views always filter with the current criteria. Bulk
 * submission validates every selected report, asks for confirmation, and then submits the reports
 * one by one, stopping at the first error.
 */
using MvvmCross.Commands;
using Microsoft.Extensions.Logging;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Services.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using PelnoRio.Core.Localization;

namespace PelnoRio.Core.ViewModels.Reports
{
	[MvvmCross.Preserve(AllMembers = true)]
	public class ReportsListViewModel : ViewModelBase
	{
		private readonly IReportsService _reportsService;
		private readonly IReportSubmittingService _reportSubmittingService;
		private readonly ISettingsAdapter _settingsAdapter;


		/// <summary>
		/// Replaced as a whole rather than mutated, so the setter can rebuild the filter.
		/// </summary>
		private IList<ReportItemViewModel> _reports;
		public IList<ReportItemViewModel> Reports
		{
			get => _reports;
			set
			{
				if (SetProperty(ref _reports, value))
				{
					InvalidateFilterFunction();
				}
			}
		}

		private ReportItemViewModel _selectedItem;
		public ReportItemViewModel SelectedItem
		{
			get => _selectedItem;
			set => SetProperty(ref _selectedItem, value);
		}

		private string _filterText;
		public string FilterText
		{
			get => _filterText;
			set
			{
				if (SetProperty(ref _filterText, value))
				{
					InvalidateFilterFunction();
				}
			}
		}

		private ICommand _refreshCommand;
		/// <summary>
		/// Created on first access and reused afterwards; the same pattern applies to the other
		/// commands.
		/// </summary>
		public ICommand RefreshCommand => _refreshCommand ??= new MvxAsyncCommand(RefreshAsync);

		/// <summary>
		/// The predicate the view applies to each row. Rows are cast to IFilterable or
		/// ReportItemViewModel, so only ReportItemViewModel items may be passed in.
		/// </summary>
		private Func<object, bool> _filterFunction;
		public Func<object, bool> FilterFunction
		{
			get => _filterFunction;
			set => SetProperty(ref _filterFunction, value);
		}

		private ReportsListMode _selectedMode;
		public ReportsListMode SelectedMode
		{
			get => _selectedMode;
			set
			{
				if (SetProperty(ref _selectedMode, value))
				{
					InvalidateFilterFunction();
				}
			}
		}

		private string _selectedModeName;
		public string SelectedModeName
		{
			get => _selectedModeName;
			private set => SetProperty(ref _selectedModeName, value);
		}

		private ICommand _selectModeCommand;
		public ICommand SelectModeCommand => _selectModeCommand ??= new MvxAsyncCommand(SelectListModeAsync);

		private ICommand _enableMultipleSelectionCommand;
		public ICommand EnableMultipleSelectionCommand => _enableMultipleSelectionCommand ??= new MvxCommand<ReportItemViewModel>(OnEnableMultipleSelection);

		private ICommand _disableMultipleSelectionCommand;
		public ICommand DisableMultipleSelectionCommand => _disableMultipleSelectionCommand ??= new MvxCommand(OnDisableMultipleSelection);

		private ICommand _submitAllSelectedCommand;
		public ICommand SubmitAllSelectedCommand => _submitAllSelectedCommand ??= new MvxAsyncCommand(SubmitAllSelectedAsync);

		private bool _isMultipleSelectionEnabled;
		public bool IsMultipleSelectionEnabled
		{
			get => _isMultipleSelectionEnabled;
			set => SetProperty(ref _isMultipleSelectionEnabled, value);
		}

		public ReportsListViewModel(
			ILocaleAdapter localeAdapter,
			ISettingsAdapter settingsAdapter,
			IDeviceInfoAdapter deviceInfoAdapter,
			IReportsService reportsService,
			IReportSubmittingService reportSubmittingService,
			IExtendedUserDialogs dialogs,
			ILoggerFactory loggerFactory)
			: base(localeAdapter, deviceInfoAdapter, dialogs, null, loggerFactory)
		{
			_settingsAdapter = settingsAdapter;
			_reportsService = reportsService;
			_reportSubmittingService = reportSubmittingService;

			// The initial caption matches the default mode, which shows all reports.
			_selectedModeName = Resources["ReportsPagePickerListModeAll"];
		}

		private async Task SelectListModeAsync()
		{
			var all = Resources["ReportsPagePickerListModeAll"];
			var active = Resources["ReportsPagePickerListModeActive"];
			var nonActive = Resources["ReportsPagePickerListModeNonActive"];

			var selection = await Dialogs.ActionSheetAsync(
				title: Resources["ReportsPagePickerListModeTitle"],
				cancel: Resources["ReportsPagePickerListModeCancel"],
				destructive: null,
				buttons: new string[]
				{
					all,
					active,
					nonActive
				}
			);

			// Cancelling returns text that matches none of the three buttons, so mode and caption
			// stay as they were. The caption is set before the mode, so it is already current when
			// the filter is rebuilt.
			if (selection == all)
			{
				SelectedModeName = all;
				SelectedMode = ReportsListMode.Default;
			}
			else if (selection == active)
			{
				SelectedModeName = active;
				SelectedMode = ReportsListMode.Active;
			}
			else if (selection == nonActive)
			{
				SelectedModeName = nonActive;
				SelectedMode = ReportsListMode.NonActive;
			}
		}

		private async Task RefreshAsync()
		{
			// The finally block clears the busy flag even if loading throws; the exception still
			// reaches the command.
			IsBusy = true;

			try
			{
				// Assigning Reports rebuilds the filter. OpenLastItem runs afterwards because it
				// searches the new list.
				Reports = await _reportsService.LoadReportsAsync();
				OpenLastItem();
			}
			finally
			{
				IsBusy = false;
			}
		}

		private void InvalidateFilterFunction()
		{
			// Copied into locals so each lambda keeps the criteria that were in force when it was
			// built.
			var filter = FilterText;
			var mode = SelectedMode;

			// No search text and all modes shown, so every row passes.
			if (string.IsNullOrEmpty(filter) && mode == ReportsListMode.Default)
			{
				FilterFunction = arg => true;
				return;
			}

			// All modes shown, so only the text match decides.
			if (mode == ReportsListMode.Default)
			{
				FilterFunction = arg => ((IFilterable)arg).Apply(filter);
				return;
			}

			if (string.IsNullOrEmpty(filter))
			{
				// Active keeps rows not yet transmitted; NonActive keeps transmitted ones.
				FilterFunction = arg => mode switch
				{
					ReportsListMode.Default => true,
					ReportsListMode.Active => !((ReportItemViewModel)arg).IsTransmitted,
					ReportsListMode.NonActive => ((ReportItemViewModel)arg).IsTransmitted,
					_ => false
				};

				return;
			}

			// Both criteria must hold; for example, mode Active with "pump" keeps untransmitted
			// rows whose activity or caption contains "pump".
			FilterFunction = arg => mode switch
			{
				ReportsListMode.Default => ((IFilterable)arg).Apply(filter),
				ReportsListMode.Active => !((ReportItemViewModel)arg).IsTransmitted && ((IFilterable)arg).Apply(filter),
				ReportsListMode.NonActive => ((ReportItemViewModel)arg).IsTransmitted && ((IFilterable)arg).Apply(filter),
				_ => false
			};
		}

		public void InsertNewItem(ReportItemViewModel listItem)
		{
			// Copying into a new list gives SetProperty a different instance, so change
			// notifications fire and the filter is rebuilt. Inserting into the existing list would
			// do neither.
			var listCopy = Reports != null ? new List<ReportItemViewModel>(Reports) : new List<ReportItemViewModel>();

			listCopy.Insert(0, listItem);

			Reports = listCopy;
		}

		#region Multiple Selection

		private void OnEnableMultipleSelection(ReportItemViewModel item)
		{
			// Transmitted reports cannot be selected for submission.
			if (item.IsTransmitted) return;

			if (!IsMultipleSelectionEnabled)
			{
				IsMultipleSelectionEnabled = true;
			}

			// The first item touched turns the mode on and becomes selected; later calls toggle
			// their item.
			item.IsSelected = !item.IsSelected;
		}

		private void OnDisableMultipleSelection()
		{
			if (Reports != null)
			{
				foreach (var next in Reports)
				{
					next.IsSelected = false;
				}
			}

			IsMultipleSelectionEnabled = false;
		}

		private async Task SubmitAllSelectedAsync()
		{
			// Only acts in selection mode with at least one row selected.
			if (!IsMultipleSelectionEnabled) return;

			var hasAtLeastOneSelected = Reports.Any(next => next.IsSelected);
			if (!hasAtLeastOneSelected) return;

			// first do small validation
			foreach (var next in Reports)
			{
				// Any invalid or overlapping selected report aborts the whole submission before
				// the user is asked or anything is sent.
				if (!next.IsSelected) continue;

				if (!await this.ValidateReportAsync(next.Model))
				{
					return;
				}

				if (!await this.ValidateOverlappingReportsAsync(next.Model, _reportsService))
				{
					return;
				}
			}

			// ask the user
			var confirmSubmit = await Dialogs.ConfirmAsync(
				message: Resources["ReportsPageButtonDialogSubmitAllMessage"],
				title: Resources["ReportsPageButtonDialogSubmitAllTitle"],
				okText: Resources["ReportsPageButtonSubmitAll"],
				cancelText: Resources["ReportsPageButtonCancelSubmitAll"]
				);

			if (!confirmSubmit) return;

			string error = null;

			// Disposing the result closes the loading indicator once the loop ends, including
			// after a break.
			using (Dialogs.Loading(Resources["ReportsPageButtonDialogSubmittingLoading"]))
			{
				foreach (var next in Reports)
				{
					if (!next.IsSelected) continue;

					error = await SubmitAsync(next.Model);
					// Stops at the first failure. That report and any later ones stay selected,
					// and selection mode stays on so the user can retry.
					if (error != null) break;

					next.IsSelected = false;

					// Reloads the row so its status and transmitted flag refresh in the list.
					next.Reload(next.Model);
					// Clears the detail selection when that report has just been submitted.
					if (SelectedItem == next) SelectedItem = null;
				}
			}

			if (error != null)
			{
				ShowError(string.Format(Resources["ReportsPageDialogSubmittingError"], error));
			}
			else
			{
				// Selection mode ends only when every selected report was submitted.
				IsMultipleSelectionEnabled = false;
			}
		}

		private void OpenLastItem()
		{
			// Guid.Empty means no report was remembered. If the stored report is not in the list,
			// the selection becomes null.
			var lastOpenedReportGuid = _settingsAdapter.LastOpenedReportItem;
			if (lastOpenedReportGuid != Guid.Empty)
			{
				SelectedItem = Reports?.FirstOrDefault(x => x.Model.Guid == lastOpenedReportGuid);
			}
		}

		private async Task<string> SubmitAsync(Models.Reports.ReportModel model)
		{
			// Returns the service's error text on failure and null on success, which is what the
			// submit loop checks.
			var response = await _reportSubmittingService.SubmitAsync(model);

			if (response.HasError)
			{
				return response.Error;
			}
			else
			{
				return null;
			}
		}
		#endregion
	}
}
