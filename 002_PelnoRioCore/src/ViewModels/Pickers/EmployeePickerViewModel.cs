/*
 * Loads employee rows through the picker service, filters them by the typed text and closes with
 * the models the user ticked. PostInitialize and the refresh command both go through ReloadAsync.
 * ReloadAsync stores the full list in _allData and then runs PerformFilterAsync to fill Data, and
 * changes to FilterText run that same filter. _allData is the source for every filter pass and for
 * Select, while Data holds only the visible subset, so ticked rows hidden by a filter are still
 * returned. Toggling a favorite calls the service and changes the row's flag only when the service
 * reports success.
 */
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
using PelnoRio.Core.ViewModels;
using PelnoRio.Core.Models.API.Employees;
using PelnoRio.Core.Services.Pickers;

namespace PelnoRio.Core.ViewModels.Pickers
{
    /// <summary>
    /// Zobrazeni seznamu employees pro selekci.
    /// <see cref="EmployeeModel" />
    /// </summary>
    [Preserve(AllMembers = true)]
    public class EmployeePickerViewModel : ViewModelResultBase<IList<EmployeeModel>>, IMultiPickerViewModelBase
    {
        private readonly IPickerService _pickerService;
        /// <summary>
        /// Holds the full unfiltered list from the last successful load. While it is null, Data is
        /// set to null and Select does nothing.
        /// </summary>
        private IList<EmployeeItemViewModel> _allData;
        private IList<EmployeeItemViewModel> _data;
        private string _filterText;
        private ICommand _refreshCommand;
        private ICommand _selectCommand;
        private ICommand _cancelCommand;
        private ICommand _setFavoriteCommand;

        public string Title => Resources["EmployeePickerPageTitle"];

        public IVirtualKeyboardAdapter VirtualKeyboardAdapter { get; }

        public IList<EmployeeItemViewModel> Data
        {
            get => _data;
            set => SetProperty(ref _data, value);
        }

        /// <summary>
        /// Every keystroke starts a new filter run that nobody awaits; a run that finishes after the
        /// filter or list has changed leaves Data as it is.
        /// </summary>
        public string FilterText
        {
            get => _filterText;
            set
            {
                SetProperty(ref _filterText, value);
                PerformFilterAsync().DiscardTask();
            }
        }

        #region Commands

        /// <summary>
        /// Refresh passes forceRefresh true, while the initial load in PostInitialize passes false.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ??= new ExtendedMvxAsyncCommand(() => ReloadAsync(true));

        public ICommand SelectCommand => _selectCommand ??= new MvvmCross.Commands.MvxCommand(Select);

        public ICommand CancelCommand => _cancelCommand ??= new ExtendedMvxAsyncCommand(CloseAsync);

        public ICommand SetFavoriteCommand => _setFavoriteCommand ??= new ExtendedMvxAsyncCommand<EmployeeItemViewModel>(SetFavoriteAsync);

        #endregion

        public EmployeePickerViewModel(IPickerService pickerService, ILocaleAdapter localeAdapter,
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
            IsBusy = true;

            var response = await _pickerService.GetEmployeesAsync(forceRefresh);

            IsBusy = false;

            // On a failed response the previous _allData and Data are kept, and only a localized
            // error built from the response error is shown.
            if (response.IsOk)
            {
                _allData = response.Data;

                await PerformFilterAsync(); 
            }
            else
            {
                ShowError(string.Format(Resources["EmployeePickerPageErrorLoading"], response.Error));
            }
        }

        private async Task PerformFilterAsync()
        {
            // The list and the filter are captured first, so that the check after the background
            // run can compare them with the current values.
            var all = _allData;
            var filter = FilterText;

            if (all == null)
            {
                Data = null;
            }
            else if (string.IsNullOrEmpty(filter))
            {
                // With no filter, the full list itself becomes Data; no copy is made.
                Data = all;
            }
            else
            {
                // Matching runs on a thread-pool thread, and each row's Apply does a
                // case-insensitive substring test.
                var result = await Task.Run(() =>
                    all
                        .Where(next => next.Apply(filter))
                        .ToList());

                // The reference comparison on all detects a reload that replaced _allData while
                // the run was in progress.
                if (filter == FilterText && all == _allData)
                {
                    Data = result;
                }
            }
        }

        private async Task SetFavoriteAsync(EmployeeItemViewModel item)
        {
            // The current flag decides between removal and addition, and the flag flips only when
            // the service returns true, so a failed call leaves the star unchanged.
            if (item.IsFavorite)
            {
                if (await _pickerService.RemoveFavoriteAsync(item.Model))
                {
                    item.IsFavorite = false;
                }
            }
            else
            {
                if (await _pickerService.SetFavoriteAsync(item.Model))
                {
                    item.IsFavorite = true;
                }
            }
        }

        private void Select()
        {
            if (_allData == null)
            {
                return;
            }

            // Reads _allData rather than Data, so rows ticked earlier but now filtered out are
            // still returned.
            var models = _allData
                .Where(next => next.IsSelected)
                .Select(next => next.Model)
                .ToList();
            
            // The task from CloseAsync is not awaited, so Select returns before closing completes.
            CloseAsync(models);
        }
    }
}
