/*
 * Backs a report activity picker by loading activities through the picker service, keeping the
 * full list, and exposing a narrowed copy to the view as Data. PostInitialize starts the first
 * load, and RefreshCommand reloads with forceRefresh set. Each change to FilterText re-runs
 * filtering over the last loaded list. Picking closes the view with the chosen item's model. The
 * favorite command asks the service to add or remove the favorite and changes the item's flag only
 * when the service reports success.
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
using PelnoRio.Core.Services.Pickers;

namespace PelnoRio.Core.ViewModels.Pickers
{
    [Preserve(AllMembers = true)]
    public class ReportActivityPickerViewModel : ViewModelResultBase<Models.API.Reports.ReportActivityModel>, IPickerViewModelBase
    {
        #region columns
        private readonly IPickerService _pickerService;
        #endregion

        #region variables
        /// <summary>
        /// Full list from the most recent successful load; Data is always derived from it. It stays
        /// null until a load succeeds, and a failed load leaves it unchanged.
        /// </summary>
        private IList<ReportActivityItemViewModel> _allData;
        private IList<ReportActivityItemViewModel> _data;
        private string _filterText;
        private ICommand _refreshCommand;
        private ICommand _pickCommand;
        private ICommand _cancelCommand;
        private ICommand _setFavoriteCommand;
        #endregion

        #region properties
        public string Title => Resources["ReportActivityPickerPageTitle"];

        public IVirtualKeyboardAdapter VirtualKeyboardAdapter { get; }

        public IList<ReportActivityItemViewModel> Data
        {
            get => _data;
            set => SetProperty(ref _data, value);
        }

        public string FilterText
        {
            get => _filterText;
            set
            {
                SetProperty(ref _filterText, value);
                // Each keystroke starts a new filter pass without awaiting it; an earlier pass
                // that finishes late leaves Data as it is.
                PerformFilterAsync().DiscardTask();
            }
        }

        /// <summary>
        /// Commands are created on first access and cached, so the view always binds to the same
        /// instance.
        /// </summary>
        public ICommand RefreshCommand =>
           _refreshCommand ?? (_refreshCommand = new ExtendedMvxAsyncCommand(() => ReloadAsync(true)));

        public ICommand PickCommand =>
            _pickCommand ?? (_pickCommand = new MvxCommand<ReportActivityItemViewModel>(Pick));

        public ICommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new ExtendedMvxAsyncCommand(CloseAsync));


        public ICommand SetFavoriteCommand =>
            _setFavoriteCommand ?? (_setFavoriteCommand = new ExtendedMvxAsyncCommand<ReportActivityItemViewModel>(SetFavoriteAsync));
        #endregion

        public ReportActivityPickerViewModel(
            IPickerService pickerService,
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory,
            IVirtualKeyboardAdapter virtualKeyboardAdapter)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _pickerService = pickerService;
            VirtualKeyboardAdapter = virtualKeyboardAdapter;
        }

        /// <summary>
        /// The first load passes false for forceRefresh, while RefreshCommand passes true.
        /// </summary>
        public override Task PostInitialize() =>
            ReloadAsync(false);

        private async Task ReloadAsync(bool forceRefresh)
        {
            IsBusy = true;
            var response = await _pickerService.GetReportActivitiesAsync(forceRefresh);
            IsBusy = false;

            // On failure the previous lists stay on screen and only an error is shown.
            if (response.IsOk)
            {
                _allData = response.Data;
                await PerformFilterAsync();
            }
            else
                ShowError(string.Format(Resources["ProjectPickerPageErrorLoading"], response.Error));
        }

        private async Task PerformFilterAsync()
        {
            // The list and filter are captured before any await, so the later check can tell
            // whether either changed while matching ran.
            var projects = _allData;
            var filter = FilterText;

            // A null list clears Data, and an empty filter shows the whole list itself rather than
            // a copy.
            if (projects == null)
                Data = null;
            else if (string.IsNullOrEmpty(filter))
                Data = projects;
            else
            {
                // Matching runs off the UI thread and builds a new list, leaving _allData
                // untouched.
                var result = await Task.Run(() => projects
                  .Where(next => next.Apply(filter))
                  .ToList());
                // For example, typing "ab" then "abc" starts two passes; if the "ab" pass ends
                // last it sees FilterText "abc" and drops its result. A reload that replaced
                // _allData in the meantime also drops the result.
                if (filter == FilterText && ReferenceEquals(projects, _allData))
                    Data = result;
            }
        }

        /// <summary>
        /// The flag flips only when the service call returns true; a false result leaves the item
        /// as it was.
        /// </summary>
        private async Task SetFavoriteAsync(ReportActivityItemViewModel item)
        {
            if (item.IsFavorite)
            {
                if (await _pickerService.RemoveFavoriteAsync(item.Model))
                    item.IsFavorite = false;
            }
            else
            {
                if (await _pickerService.SetFavoriteAsync(item.Model))
                    item.IsFavorite = true;
            }
        }

        /// <summary>
        /// The close task is not awaited; the item's model becomes the picker's result.
        /// </summary>
        private void Pick(ReportActivityItemViewModel item) =>
            CloseAsync(item.Model);
    }
}
