/*
 * Drives the side menu: it holds the menu items, maps each item type to the view model it opens,
 * and keeps a single item selected. The menu starts with only Settings. Initialize selects it, and
 * RefreshMenuItems then inserts Machines, Maintenance and Reports ahead of it according to the
 * settings flags. ActivateMenuItem changes the selection and can also navigate, while
 * UpdateSelectedPage matches the selection to a page shown by other means. User name, id and
 * domain are read live from the settings adapter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.ViewModels.Machines;
using PelnoRio.Core.ViewModels.Maintenance;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.Core.ViewModels.Settings;

namespace PelnoRio.Core.ViewModels.Main
{
    /// <summary>
    /// MainMenuViewModel.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class MainMenuViewModel : ViewModelBase
    {
        #region Fields

        private readonly ISettingsAdapter _settingsAdapter;
        public readonly ObservableCollection<MainMenuItemViewModel> _menuItems;
        /// <summary>
        /// Maps each menu type to the view model type that ActivateMenuItem navigates to.
        /// UpdateSelectedPage searches it in the reverse direction.
        /// </summary>
        private readonly IDictionary<MainMenuItemViewModel.Types, Type> _menuViewModels;

        #endregion

        #region Observables
        public ObservableCollection<MainMenuItemViewModel> MenuItems => _menuItems;
        public string Username => _settingsAdapter.UserFullName;
        public string Email => _settingsAdapter.UserId;
        public string Domain => _settingsAdapter.SeldenorDomain;
        #endregion

        #region Commands
        private IMvxCommand _refreshMenuCommand;
        public IMvxCommand RefreshMenuCommand => _refreshMenuCommand ?? (_refreshMenuCommand = new ExtendedMvxCommand(RefreshMenuItems));
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PelnoRio.Core.ViewModels.Main.MainMenuViewModel"/> class.
        /// </summary>
        /// <param name="localizeAdapter">Localize adapter.</param>
        /// <param name="dialogs">Dialogs.</param>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="loggerFactory">ILoggerFactory.</param>
        public MainMenuViewModel(ILocaleAdapter localizeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory,
            ISettingsAdapter settingsAdapter)
            : base(localizeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _settingsAdapter = settingsAdapter;
            _menuItems = new ObservableCollection<MainMenuItemViewModel>
            {
                new MainMenuItemViewModel(LocaleAdapter, DeviceInfoAdapter, MainMenuItemViewModel.Types.Settings)
            };
            _menuViewModels = new Dictionary<MainMenuItemViewModel.Types, Type>
            {
                {MainMenuItemViewModel.Types.Settings, typeof (SettingsViewModel)},
                {MainMenuItemViewModel.Types.Machines, typeof (MachinesViewModel)},
                {MainMenuItemViewModel.Types.Maintenance, typeof (MaintenanceViewModel)},
                {MainMenuItemViewModel.Types.Reports, typeof (ReportsViewModel)}
            };
        }

        #endregion

        #region ViewModelBase overrides

        public override void ViewAppearing()
        {
            // Domain has no backing field of its own, so it is re-announced here to make bindings
            // re-read it from the settings adapter each time the view appears.
            RaisePropertyChanged(nameof(Domain));
            base.ViewAppearing();
        }

        public void OnPresented()
        {
            // Performs the same re-read as ViewAppearing, for when the menu is presented.
            RaisePropertyChanged(nameof(Domain));
        }

        #endregion

        #region Functions

        private MainMenuItemViewModel GetMenuItem(MainMenuItemViewModel.Types type)
            => _menuItems.FirstOrDefault(mi => mi.Type == type);

        /// <summary>
        /// Runs as a fire-and-forget MvxNotifyTask, so callers return before any navigation
        /// finishes.
        /// </summary>
        public void ActivateMenuItem(MainMenuItemViewModel.Types type, bool andNavigate) => MvxNotifyTask.Create(async () =>
        {
            var menuItem = GetMenuItem(type);
            if (menuItem == null)
            {
                return;
            }

            // Returning when the item is already selected also skips navigation, so activating the
            // current item again does not navigate a second time.
            if (menuItem.IsSelected)
            {
                return;
            }

            // Clears every other selection first, so at most one item is selected after this call.
            foreach (var next in _menuItems)
            {
                if (next.IsSelected)
                {
                    next.IsSelected = false;
                }
            }

            menuItem.IsSelected = true;

            if (andNavigate)
            {
                // The indexer throws KeyNotFoundException for a type missing from _menuViewModels.
                // The four item types used in this class are all mapped.
                await NavigationService.Navigate(_menuViewModels[type]);
            }
        });

        public override Task Initialize()
        {
            // Settings is the only item at this point, so it becomes selected and stays selected
            // after the other items are inserted before it.
            _menuItems.First().IsSelected = true;
            RefreshMenuItems();
            return base.Initialize();
        }

        private void RefreshMenuItems()
        {
            // Any of these three items means the menu has already been filled. The method
            // therefore adds items only once and never removes them if the settings flags change
            // later.
            if (_menuItems.Any(next => next.Type == MainMenuItemViewModel.Types.Machines ||
                                        next.Type == MainMenuItemViewModel.Types.Maintenance ||
                                        next.Type == MainMenuItemViewModel.Types.Reports))
            {
                return;
            }

            var settingsItem = _menuItems.First(next => next.Type == MainMenuItemViewModel.Types.Settings);
            if (_settingsAdapter.HasWerkstattApp || _settingsAdapter.HasWerkstattConstructionManagerApp)
            {
                // Each insert goes at Settings' current index, which pushes it down. With
                // HasWerkstattApp set the order becomes Machines, Maintenance, Reports, Settings.
                // With only HasWerkstattConstructionManagerApp set it is Machines, Settings.
                _menuItems.Insert(_menuItems.IndexOf(settingsItem), new MainMenuItemViewModel(LocaleAdapter, DeviceInfoAdapter, MainMenuItemViewModel.Types.Machines));
            }

            if (_settingsAdapter.HasWerkstattApp)
            {
                _menuItems.Insert(_menuItems.IndexOf(settingsItem), new MainMenuItemViewModel(LocaleAdapter, DeviceInfoAdapter, MainMenuItemViewModel.Types.Maintenance));
            }

            if (_settingsAdapter.HasWerkstattApp)
            {
                _menuItems.Insert(_menuItems.IndexOf(settingsItem), new MainMenuItemViewModel(LocaleAdapter, DeviceInfoAdapter, MainMenuItemViewModel.Types.Reports));
            }
        }

        public void UpdateSelectedPage(IMvxViewModel vm)
        {
            // vm must be an instance of one of the mapped types, otherwise First throws
            // InvalidOperationException. Navigation is suppressed because the page is already
            // showing.
            var menuKey = _menuViewModels
                            .First(next => next.Value == vm.GetType())
                            .Key;

            ActivateMenuItem(menuKey, andNavigate: false);
        }

        #endregion
    }
}
