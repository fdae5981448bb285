/*
 * Backs a wage type picker that loads wage types through the picker service, keeps only those the
 * caller's Constraint accepts, and exposes a text-filtered copy as Data. Prepare stores the
 * constraint, and ReloadAsync invokes it, so Prepare has to run before the first load in
 * PostInitialize. RefreshCommand reloads with forceRefresh set, and each change to FilterText
 * re-runs filtering over the constrained list. Picking closes the view with the chosen model.
 * Favorite toggling updates the item's flag only after the service confirms the change.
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
using PelnoRio.Core.Models.API.TimeReporting;
using PelnoRio.Core.Services.Pickers;

namespace PelnoRio.Core.ViewModels.Pickers
{
    [Preserve(AllMembers = true)]
    public class WageTypePickerViewModel : ViewModelBase<WageTypePickerViewModel.Constraint, WageTypeResponseModel>, IPickerViewModelBase
    {
        #region columns
        private readonly IPickerService _pickerService;
        #endregion

        #region variables
        /// <summary>
        /// Predicate applied at load time; it is never null once Prepare has run.
        /// </summary>
        private Constraint _constraint;
        /// <summary>
        /// Constrained list from the most recent successful load; it is null until then.
        /// </summary>
        private IList<WageTypePickerItemViewModel> _allData;
        private IList<WageTypePickerItemViewModel> _data;
        private string _filterText;
        private ICommand _refreshCommand;
        private ICommand _pickCommand;
        private ICommand _cancelCommand;
        private ICommand _setFavoriteCommand;
        #endregion

        #region properties
        public string Title => Resources["WageTypePickerPageTitle"];

        public IVirtualKeyboardAdapter VirtualKeyboardAdapter { get; }

        public IList<WageTypePickerItemViewModel> Data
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
                // Starts a new filter pass on every change without awaiting it, so several passes
                // can overlap.
                PerformFilterAsync().DiscardTask();
            }
        }

        /// <summary>
        /// Commands are created on first access and cached for later bindings.
        /// </summary>
        public ICommand RefreshCommand =>
           _refreshCommand ?? (_refreshCommand = new ExtendedMvxAsyncCommand(() => ReloadAsync(true)));

        public ICommand PickCommand =>
            _pickCommand ?? (_pickCommand = new MvxCommand<WageTypePickerItemViewModel>(Pick));

        public ICommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new ExtendedMvxAsyncCommand(CloseAsync));


        public ICommand SetFavoriteCommand =>
            _setFavoriteCommand ?? (_setFavoriteCommand = new ExtendedMvxAsyncCommand<WageTypePickerItemViewModel>(SetFavoriteAsync));
        #endregion

        public WageTypePickerViewModel(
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

        public override void Prepare(Constraint constraint)
        {
            // A null constraint becomes an accept-all predicate, so ReloadAsync can call it
            // without a null check.
            _constraint = constraint ?? (_ => true);
        }

        public override Task PostInitialize() =>
            ReloadAsync(false);

        private async Task ReloadAsync(bool forceRefresh)
        {
            IsBusy = true;
            var response = await _pickerService.GetWageTypesAsync(forceRefresh);
            IsBusy = false;

            if (response.IsOk)
            {
                // The constraint runs once per load, before any text filter, and ToList produces a
                // new list each time, which lets PerformFilterAsync detect a reload by reference.
                _allData = response.Data
                    .Where(next => _constraint(next.Model))
                    .ToList();

                await PerformFilterAsync();
            }
            else
                ShowError(string.Format(Resources["WageTypePickerPageErrorLoading"], response.Error));
        }

        private async Task PerformFilterAsync()
        {
            var projects = _allData;
            var filter = FilterText;

            if (projects == null)
                Data = null;
            else if (string.IsNullOrEmpty(filter))
                Data = projects;
            else
            {
                // Matching runs off the UI thread. Overlapping passes started from FilterText are
                // not ordered, so only a pass whose list and filter are still current is shown.
                var result = await Task.Run(() => projects
                  .Where(next => next.Apply(filter))
                  .ToList());
                if (filter == FilterText && ReferenceEquals(projects, _allData))
                    Data = result;
            }
        }

        private async Task SetFavoriteAsync(WageTypePickerItemViewModel item)
        {
            // The flag changes only when the service returns true; otherwise the item keeps its
            // current state.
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
        /// The close task is not awaited; the wage type model becomes the picker's result.
        /// </summary>
        private void Pick(WageTypePickerItemViewModel item) =>
            CloseAsync(item.Model);

        /// <summary>
        /// Returns true for each wage type that the picker should offer.
        /// </summary>
        [Preserve(AllMembers = true)]
        public delegate bool Constraint(WageTypeResponseModel item);
    }
}
