/*
 * Runs the time-reporting screen for one employee. Prepare stores the employee model, and
 * Initialize loads the read-only status, then the foreign entries, then the local entries, or a
 * new blank entry if there are none. It then computes the total and the overlaps. Each edit
 * command first asks the service, and the list changes and the total and overlaps are recomputed
 * only when the service reports success. Changes to From, To and wage type go through
 * TryCompleteItemAsync, which appends a fresh entry once the last entry becomes complete.
 * Read-only mode blocks adding and all edits, and foreign entries cannot be edited or deleted.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;

using Microsoft.Extensions.Logging;

using MvvmCross.Commands;
using MvvmCross.Navigation;

using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models.API.TimeReporting;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Services.Reports;
using PelnoRio.Core.ViewModels.Pickers;

namespace PelnoRio.Core.ViewModels.Reports
{
    [global::MvvmCross.Preserve(AllMembers = true)]
    public class TimeReportingViewModel : ViewModelBase<ReportEmployeeDetailModel>
    {
        readonly ITimeReportingService _timeReportingService;

        /// <summary>
        /// Set by Prepare, which must run before Initialize or any command, because they all pass
        /// it to the service.
        /// </summary>
        ReportEmployeeDetailModel EmployeeModel { get; set; }

        ICommand _closeCommand;
        /// <summary>
        /// Each command is created on first access and cached in its backing field.
        /// </summary>
        public ICommand CloseCommand => _closeCommand
            ?? (_closeCommand = new ExtendedMvxAsyncCommand(async () => await CloseAsync()));

        ICommand _deleteAllCommand;
        public ICommand DeleteAllCommand => _deleteAllCommand
            ?? (_deleteAllCommand = new ExtendedMvxAsyncCommand(DeleteAllAsync));

        ICommand _addNewCommand;
        public ICommand AddNewCommand => _addNewCommand
            ?? (_addNewCommand = new ExtendedMvxAsyncCommand(AddNewAsync));

        ICommand _deleteItemCommand;
        public ICommand DeleteItemCommand => _deleteItemCommand
            ?? (_deleteItemCommand = new ExtendedMvxAsyncCommand<TimeReportingItemViewModel>(DeleteItemAsync));

        ICommand _selectTimeFromCommand;
        public ICommand SelectTimeFromCommand => _selectTimeFromCommand
            ?? (_selectTimeFromCommand = new ExtendedMvxAsyncCommand<TimeReportingItemViewModel>(SelectTimeFromAsync));

        ICommand _selectTimeToCommand;
        public ICommand SelectTimeToCommand => _selectTimeToCommand
            ?? (_selectTimeToCommand = new ExtendedMvxAsyncCommand<TimeReportingItemViewModel>(SelectTimeToAsync));

        ICommand _selectWageTypeCommand;
        public ICommand SelectWageTypeCommand => _selectWageTypeCommand
            ?? (_selectWageTypeCommand = new ExtendedMvxAsyncCommand<TimeReportingItemViewModel>(SelectWageTypeAsync));

        ICommand _showEntryErrorCommand;
        /// <summary>
        /// This is a synchronous command because it only shows an alert and awaits nothing.
        /// </summary>
        public ICommand ShowEntryErrorCommand => _showEntryErrorCommand
            ?? (_showEntryErrorCommand = new MvxCommand<TimeReportingItemViewModel>(ShowEntryError));

        string _totalStr;
        public string TotalStr
        {
            get => _totalStr;
            set => SetProperty(ref _totalStr, value);
        }

        bool _isReadOnly;
        public bool IsReadOnly
        {
            get => _isReadOnly;
            private set => SetProperty(ref _isReadOnly, value);
        }

        public ObservableCollection<TimeReportingItemViewModel> Items { get; }

        #region Constructors

        public TimeReportingViewModel(ITimeReportingService timeReportingService,
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _timeReportingService = timeReportingService;

            Items = new ObservableCollection<TimeReportingItemViewModel>();
        }

        #endregion

        public override void Prepare(ReportEmployeeDetailModel parameter)
        {
            EmployeeModel = parameter
                ?? throw new System.ArgumentNullException(nameof(parameter));
        }

        public override async Task Initialize()
        {
            IsBusy = true;

            await base.Initialize();
            // Read before any items are added, because AddInitialItemAsync skips creation when the
            // screen is read-only.
            IsReadOnly = await _timeReportingService.GetReadOnlyStatusAsync(EmployeeModel);

            // Foreign entries go first. InvalidateOverlaps only marks later items, so a local
            // entry that collides with a foreign one gets the foreign one as its OverlappingItem.
            foreach (var next in await _timeReportingService.GetForeignTimeReportingDataAsync(EmployeeModel))
            {
                Items.Add(next);
            }

            var localItems = await _timeReportingService.GetTimeReportingDataAsync(EmployeeModel);

            if (localItems.Any())
            {
                foreach (var next in localItems)
                {
                    Items.Add(next);
                }
            }
            else
            {
                // With no stored local entries, the list starts with one blank entry unless the
                // screen is read-only.
                await AddInitialItemAsync();
            }

            InvalidateTotalDuration();
            InvalidateOverlaps();

            IsBusy = false;
        }

        async Task AddInitialItemAsync()
        {
            if (IsReadOnly)
            {
                return;
            }

            var item = await _timeReportingService.CreateNewTimeReportingItemAsync(EmployeeModel);
            Items.Add(item);
        }

        async Task DeleteAllAsync()
        {
            if (IsReadOnly)
            {
                return;
            }

            if (false == await Dialogs.ConfirmAsync(Resources["WageTypePickerPageDialogDeleteAllMessage"], Resources["WageTypePickerPageDialogDeleteAllTitle"], Resources["WageTypePickerPageDialogDeleteAllButtonOk"], Resources["WageTypePickerPageDialogDeleteAllButtonCancel"]))
            {
                return;
            }

            // Items are removed only after the service confirms the deletion, and foreign entries
            // stay. ToList copies the matches first so that Remove does not change the collection
            // while it is being enumerated.
            if (await _timeReportingService.DeleteTimeReportingDataAsync(EmployeeModel))
            {
                foreach (var next in Items.Where(next => false == next.IsForeign).ToList())
                {
                    Items.Remove(next);
                }

                InvalidateTotalDuration();
                InvalidateOverlaps();
            }
        }

        async Task AddNewAsync()
        {
            if (IsReadOnly)
            {
                return;
            }

            var item = await _timeReportingService.CreateNewTimeReportingItemAsync(EmployeeModel);
            Items.Add(item);
            InvalidateTotalDuration();
            InvalidateOverlaps();
        }

        async Task DeleteItemAsync(TimeReportingItemViewModel item)
        {
            // Foreign entries belong to another source and are never deleted here.
            if (IsReadOnly || item.IsForeign)
            {
                return;
            }

            if (await _timeReportingService.DeleteTimeReportingItemAsync(item))
            {
                Items.Remove(item);
                InvalidateTotalDuration();
                InvalidateOverlaps();
            }
        }

        /// <summary>
        /// Records whether the item is last and whether it was incomplete before the edit runs. If
        /// the edit succeeds and that last item is now complete, a new blank entry is appended. For
        /// example, completing the third of three entries adds a fourth. AddNewAsync repeats the
        /// read-only check.
        /// </summary>
        async Task TryCompleteItemAsync(TimeReportingItemViewModel item, System.Func<Task<bool>> action)
        {
            var isLast = Items.IndexOf(item) == Items.Count - 1;
            var wasCompleted = item.IsCompleted;

            if (await action())
            {
                if (isLast && !wasCompleted && item.IsCompleted)
                {
                    await AddNewAsync();
                }
            }
        }

        Task SelectTimeFromAsync(TimeReportingItemViewModel item)
        {
            return TryCompleteItemAsync(item, async () =>
            {
                if (IsReadOnly || item.IsForeign)
                {
                    return false;
                }

                // The picker starts at the entry's current From, which may be null.
                var result = await Dialogs.TimePromptAsync(new TimePromptConfig
                {
                    Title = Resources["WageTypePickerPageDialogSelectTimeTitle"],
                    SelectedTime = item.From,
                    iOSPickerStyle = iOSPickerStyle.Wheels
                });

                if (result.Ok)
                {
                    if (await _timeReportingService.SetNewTimeFromAsync(item, result.Value))
                    {
                        InvalidateTotalDuration();
                        InvalidateOverlaps();
                        return true;
                    }
                }

                return false;
            });
        }

        Task SelectTimeToAsync(TimeReportingItemViewModel item)
        {
            return TryCompleteItemAsync(item, async () =>
            {
                if (IsReadOnly || item.IsForeign)
                {
                    return false;
                }

                var result = await Dialogs.TimePromptAsync(new TimePromptConfig
                {
                    Title = Resources["TimeReportingPageDialogSelectTime"],
                    SelectedTime = item.To ?? System.DateTime.Now.GetTimeOfDayWithoutSecond(),
                    iOSPickerStyle = iOSPickerStyle.Wheels
                });

                if (result.Ok)
                {
                    if (await _timeReportingService.SetNewTimeToAsync(item, result.Value))
                    {
                        InvalidateTotalDuration();
                        InvalidateOverlaps();
                        return true;
                    }
                }

                return false;
            });
        }

        Task SelectWageTypeAsync(TimeReportingItemViewModel item)
        {
            return TryCompleteItemAsync(item, async () =>
            {
                if (IsReadOnly || item.IsForeign)
                {
                    return false;
                }

                // The picker offers only pause wage types and types whose Lsta equals the
                // employee's LstaPers.
                WageTypePickerViewModel.Constraint constraint = next => next.IsPause() || next.Lsta == EmployeeModel.LstaPers;
                // A null result means the picker was left without a choice, and then nothing
                // changes.
                var wageType = await NavigateAsync<WageTypePickerViewModel, WageTypePickerViewModel.Constraint, WageTypeResponseModel>(constraint);

                if (wageType != null)
                {
                    if (await _timeReportingService.SetNewWageTypeAsync(item, wageType))
                    {
                        InvalidateTotalDuration();
                        InvalidateOverlaps();
                        return true;
                    }
                }

                return false;
            });
        }

        void ShowEntryError(TimeReportingItemViewModel item)
        {
            var errorStr = item.GetDisplayedError();

            // Empty text means the entry has no reportable error, so no dialog appears.
            if (string.IsNullOrEmpty(errorStr))
            {
                return;
            }

            Dialogs.Alert(errorStr, Resources["TimeReportingPageDialogEntryErrorTitle"], Resources["TimeReportingPageDialogEntryErrorButtonDismiss"]);
        }

        void InvalidateTotalDuration()
        {
            // Pause entries are left out and foreign entries are counted. For example, 2h of work,
            // a 30m pause and 1h of work total 3h.
            TotalStr = Items
                .Where(next => false == next.Model.IsPause())
                .Sum(next => next.Model.GetWorkingDuration())
                .ToShorterHumanizedString();
        }

        void InvalidateOverlaps()
        {
            // Every link is cleared first, so entries that no longer overlap lose their error.
            // Each setter call that changes a value also refreshes that entry's HasError.
            foreach (var item in Items)
            {
                item.OverlappingItem = null;
            }

            for (int i = 0; i < Items.Count; ++i)
            {
                var item = Items[i];

                // Only entries with both times set serve as the reference for later entries.
                if (item.From.HasValue && item.To.HasValue)
                {
                    for (int j = i + 1; j < Items.Count; ++j)
                    {
                        var other = Items[j];

                        // Foreign entries are never flagged, but they can be the reference. A
                        // later match overwrites an earlier one. For example, if C overlaps both A
                        // and B, C ends up pointing to B.
                        if (false == other.IsForeign && other.Model.IsOverlapping(item.Model))
                        {
                            other.OverlappingItem = item;
                        }
                    }
                }
            }
        }
    }
}
