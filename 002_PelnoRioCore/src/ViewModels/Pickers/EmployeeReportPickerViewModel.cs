/*
 * Lets the user pick professions, absence wage types and expense wage types on one screen,
 * switching between them with a segment selector, and closes with all three selections together.
 * Each segment keeps its own cached row list. ReloadAsync loads that list through LoadData the
 * first time the segment is shown or on refresh. Absences and expenses come from the same
 * wage-type call and are split by predicates on the model. PerformFilterAsync then fills Data with
 * the current segment's list, filtered by FilterText. Select gathers ticked rows from all three
 * caches, so choices survive segment switches and filtering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Professions;
using PelnoRio.Core.Models.API.TimeReporting;
using PelnoRio.Core.Models.Favorites;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Services.Pickers;

namespace PelnoRio.Core.ViewModels.Pickers
{
    /// <summary>
    /// Zobrazeni seznamu funkci pro selekci.
    /// <see cref="FunctionModel" />
    /// </summary>
    [Preserve(AllMembers = true)]
    public class EmployeeReportPickerViewModel : ViewModelResultBase<EmployeeReportPickerViewModel.OutData>, IMultiPickerViewModelBase
    {
        #region OutData

        /// <summary>
        /// Carries the selected models for each category; a list is null when its segment was never
        /// loaded successfully.
        /// </summary>
        [Preserve(AllMembers = true)]
        public sealed class OutData
        {
            public IReadOnlyList<FunctionModel> Functions { get; }
            public IReadOnlyList<WageTypeResponseModel> Absences { get; }
            public IReadOnlyList<WageTypeResponseModel> Expenses { get; }

            public OutData(IReadOnlyList<FunctionModel> functions, IReadOnlyList<WageTypeResponseModel> absences, IReadOnlyList<WageTypeResponseModel> expenses)
            {
                Functions = functions;
                Absences = absences;
                Expenses = expenses;
            }

            /// <summary>
            /// Returns true when at least one list is non-null and non-empty; for example,
            /// Functions null, Absences empty and Expenses with one item gives true.
            /// </summary>
            public bool Any()
            {
                return (Functions != null && Functions.Any()) ||
                       (Absences != null && Absences.Any()) ||
                       (Expenses != null && Expenses.Any());
            }
        }

        #endregion
        
        private readonly IPickerService _pickerService;
        /// <summary>
        /// Caches for each segment. Null means not loaded yet or the last load failed, and either
        /// case makes the next ReloadAsync on that segment request the data again.
        /// </summary>
        private IList<FunctionItemViewModel> _functionData;
        private IList<WageTypePickerItemViewModel> _expensesData;
        private IList<WageTypePickerItemViewModel> _absencesData;
        /// <summary>
        /// Typed as the shared row interface so that one bound list can hold function rows and
        /// wage-type rows; each filter pass assigns a new list.
        /// </summary>
        private IList<IMultiPickerItemViewModelBase> _data;
        private ReportEmployeeDetailDataType _selectedSegment;
        private string _filterText;
        private ICommand _segmentChangedCommand;
        private ICommand _refreshCommand;
        private ICommand _selectCommand;
        private ICommand _cancelCommand;
        private ICommand _setFavoriteCommand;

        public string Title { get; }

        public IVirtualKeyboardAdapter VirtualKeyboardAdapter { get; }
        
        public IList<IMultiPickerItemViewModelBase> Data 
        {
            get => _data;
            set => SetProperty(ref _data, value);
        }

        /// <summary>
        /// Setting this only raises change notification and does not reload or refilter by itself.
        /// </summary>
        public ReportEmployeeDetailDataType SelectedSegment
        {
            get => _selectedSegment;
            set => SetProperty(ref _selectedSegment, value);
        }

        public string FilterText
        {
            get => _filterText;
            set
            {
                SetProperty(ref _filterText, value);
                // Each change starts an unawaited filter pass over the currently selected segment.
                PerformFilterAsync().DiscardTask();
            }
        }

        #region Commands

        /// <summary>
        /// A segment switch calls ReloadAsync(false), which reuses the segment's cache when present
        /// and only refilters.
        /// </summary>
        public ICommand SegmentChangedCommand => _segmentChangedCommand ??= new ExtendedMvxAsyncCommand(() => ReloadAsync(false));

        public ICommand RefreshCommand => _refreshCommand ??= new ExtendedMvxAsyncCommand(() => ReloadAsync(true));

        public ICommand SelectCommand => _selectCommand ??= new MvvmCross.Commands.MvxCommand(Select);

        public ICommand CancelCommand => _cancelCommand ??= new ExtendedMvxAsyncCommand(CloseAsync);

        public ICommand SetFavoriteCommand => _setFavoriteCommand ??= new ExtendedMvxAsyncCommand<IMultiPickerItemViewModelBase>(SetFavoriteAsync);

        #endregion

        public EmployeeReportPickerViewModel(IPickerService pickerService, ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter, IExtendedUserDialogs dialogs, IMvxNavigationService navigationService, ILoggerFactory loggerFactory, IVirtualKeyboardAdapter virtualKeyboardAdapter) :
            base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _pickerService = pickerService;
            VirtualKeyboardAdapter = virtualKeyboardAdapter;
        }

        public override Task PostInitialize()
        {
            return ReloadAsync(false);
        }

        private async Task ReloadAsync(bool forceRefresh)
        {
            // Only the selected segment is loaded, and the other caches keep whatever they hold. A
            // segment value outside these cases loads nothing, and the following
            // PerformFilterAsync throws ArgumentOutOfRangeException.
            switch (SelectedSegment)
            {
                case ReportEmployeeDetailDataType.ProfessionData:
                    if (forceRefresh || _functionData == null)
                    {
                        _functionData = await LoadData<FunctionItemViewModel>(_pickerService.GetProfessionsAsync(forceRefresh), "FunctionPickerPageErrorLoading");
                    }
                    break;
                
                case ReportEmployeeDetailDataType.Absences:
                    if (forceRefresh || _absencesData == null)
                    {
                        // Absences and Expenses each make their own GetWageTypesAsync call and
                        // keep only the rows whose model passes IsAbsences or IsExpenses. When the
                        // load fails, data is null and the cache stays null.
                        var data = await LoadData<WageTypePickerItemViewModel>(_pickerService.GetWageTypesAsync(forceRefresh), "AbsencesPickerPageErrorLoading");
                        _absencesData = data?.Where(x => x.Model.IsAbsences()).ToList();
                    }
                    break;
                
                case ReportEmployeeDetailDataType.Expenses:
                    if (forceRefresh || _expensesData == null)
                    {
                        var data = await LoadData<WageTypePickerItemViewModel>(_pickerService.GetWageTypesAsync(forceRefresh), "ExpensesPickerPageErrorLoading");
                        _expensesData = data?.Where(x => x.Model.IsExpenses()).ToList();
                    }
                    break;
            }

            // Refiltering runs even when nothing was loaded, so a segment switch shows the new
            // segment's cached rows.
            await PerformFilterAsync(); 
        }

        private async Task PerformFilterAsync()
        {
            var segment = SelectedSegment;
            // The cast on the first arm gives the switch expression the common type IEnumerable of
            // the row interface, which the other two lists convert to.
            var all = segment switch
            {
                ReportEmployeeDetailDataType.ProfessionData => (IEnumerable<IMultiPickerItemViewModelBase>)_functionData,
                ReportEmployeeDetailDataType.Absences => _absencesData,
                ReportEmployeeDetailDataType.Expenses => _expensesData,
                _ => throw new ArgumentOutOfRangeException(nameof(SelectedSegment))
            };

            var filter = FilterText;

            if (all == null)
            {
                Data = null;
            }
            else if (string.IsNullOrEmpty(filter))
            {
                // With an empty filter the segment's rows are still copied into a new list.
                Data = all.ToList();
            }
            else
            {
                var result = await Task.Run(() =>
                    all
                        .Where(next => (next as IFilterable).Apply(filter))
                        .ToList());

                // A pass whose segment or filter changed meanwhile leaves Data as it is.
                if (filter == FilterText && segment == SelectedSegment)
                {
                    Data = result;
                }
            }
        }

        /// <summary>
        /// Both wage-type segments use the WageType favorite record type, and favorites are
        /// identified by the row Id together with this type; the flag flips only when the service
        /// returns true.
        /// </summary>
        private async Task SetFavoriteAsync(IMultiPickerItemViewModelBase item)
        {
            var type = SelectedSegment switch
            {
                ReportEmployeeDetailDataType.ProfessionData => FavoriteRecordType.Profession,
                ReportEmployeeDetailDataType.Absences => FavoriteRecordType.WageType,
                ReportEmployeeDetailDataType.Expenses => FavoriteRecordType.WageType,
                _ => throw new ArgumentOutOfRangeException(nameof(SelectedSegment))
            };
            
            if (item.IsFavorite)
            {
                if (await _pickerService.RemoveFavoriteAsync(item.Id, type))
                {
                    item.IsFavorite = false;
                }
            }
            else
            {
                if (await _pickerService.SetFavoriteAsync(item.Id, type))
                {
                    item.IsFavorite = true;
                }
            }
        }

        private void Select()
        {
            // Because of the null-conditional operator, a segment that was never loaded yields
            // null in OutData rather than an empty list.
            var functions = _functionData?
                .Where(next => next.IsSelected)
                .Select(next => next.Model)
                .ToList();

            var absences = _absencesData?
                .Where(next => next.IsSelected)
                .Select(next => next.Model)
                .ToList();
            
            var expenses = _expensesData?
                .Where(next => next.IsSelected)
                .Select(next => next.Model)
                .ToList();
            
            // Selections from all segments are returned, whichever segment is showing; the close
            // task is not awaited.
            CloseAsync(new OutData(functions, absences, expenses));
        }

        /// <summary>
        /// Awaits a request that the caller has already started and sets IsBusy around it. Returns
        /// the response data, or shows the localized error for errorKey formatted with the response
        /// error and returns null.
        /// </summary>
        private async Task<IList<T>> LoadData<T>(Task<ApiClientResponse<IList<T>, string>> response, string errorKey) where T : IMultiPickerItemViewModelBase
        {
            IsBusy = true;

            var apiResponse = await response;

            IsBusy = false;

            if (apiResponse.IsOk)
            {
                return apiResponse.Data;
            }

            ShowError(string.Format(Resources[errorKey], apiResponse.Error));
            return null;
        }
    }
}
