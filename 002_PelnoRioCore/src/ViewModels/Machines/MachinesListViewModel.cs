/*
 * Loads the machine list from the machines service and exposes a filter predicate that the view
 * applies to each item. Changing either Machines or FilterText rebuilds FilterFunction. The
 * rebuilt function passes everything when the text is null or empty, and otherwise calls
 * IFilterable.Apply with the text captured at rebuild time. After a successful refresh, the item
 * whose Inr matches the one stored in settings is selected again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PelnoRio.Core.Services.Machines;
using PelnoRio.Core.Adapters;
using Microsoft.Extensions.Logging;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.API;
using MvvmCross.Commands;

namespace PelnoRio.Core.ViewModels.Machines
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class MachinesListViewModel : ViewModelBase
    {
        private readonly IMachinesService _machinesService;
        private readonly ISettingsAdapter _settingsAdapter;

        #region Properties

        private MachinesViewModelList _machines;
        /// <summary>
        /// List of available machines.
        /// </summary>
        public MachinesViewModelList Machines
        {
            get => _machines;
            set
            {
                // A new delegate is assigned even though the text has not changed, so its change
                // notification makes bound views re-filter the new list.
                if (SetProperty(ref _machines, value))
                    InvalidateFilterFunction();
            }
        }

        private MachineItemViewModel _selectedItem;
        /// <summary>
        /// Selected machine item.
        /// </summary>
        public MachineItemViewModel SelectedItem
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
                    InvalidateFilterFunction();
            }
        }

        private ICommand _refreshCommand;
        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new MvxAsyncCommand(RefreshAsync));

        private Func<object, bool> _filterFunction;
        public Func<object, bool> FilterFunction
        {
            get => _filterFunction;
            set => SetProperty(ref _filterFunction, value);
        }
        #endregion

        #region Constructor

        public MachinesListViewModel(
            ILocaleAdapter localeAdapter,
            ISettingsAdapter settingsAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IMachinesService machinesService,
            IExtendedUserDialogs dialogs,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, null, loggerFactory)
        {
            _machinesService = machinesService;
            _settingsAdapter = settingsAdapter;
        }

        #endregion

        #region Commands

        private async Task RefreshAsync()
        {
            IsBusy = true;

            var result = await _machinesService.GetMachinesAsync();
            // When the result is neither ok nor an error, the existing list and selection are kept
            // and no message is shown.
            if (result.IsOk)
            {
                Machines = result.Data;
                // The selection is restored only after Machines is replaced, because the lookup
                // searches the new list.
                OpenLastItem();
            }
            else if (result.HasError)
            {
                ShowError(string.Format(Resources["MachinesPageErrorLoading"], result.Error));
            }

            IsBusy = false;
        }

        #endregion

        #region Filtering

        private void InvalidateFilterFunction()
        {
            // The lambda captures this local copy, so each function filters by the text present
            // when it was built. Later text changes build a new function.
            var filter = FilterText;
            if (string.IsNullOrEmpty(filter))
                FilterFunction = (arg) => true;
            else
                FilterFunction = (arg) => ((IFilterable)arg).Apply(filter);
        }

        #endregion


        private void OpenLastItem()
        {
            var lastItem = _settingsAdapter.LastOpenedMachineItem;
            // When nothing is stored, the current selection is left alone. When no machine has the
            // stored Inr, SelectedItem becomes null.
            if (lastItem != null)
                SelectedItem = Machines?.FirstOrDefault(x => x.Model.Inr == lastItem);
        }
    }
}
