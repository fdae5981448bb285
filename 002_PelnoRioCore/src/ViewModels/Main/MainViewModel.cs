/*
 * On its first appearance only, opens the menu page and then a start page chosen from the settings
 * flags. The start page is Machines when either HasWerkstattApp or
 * HasWerkstattConstructionManagerApp is set, and Settings otherwise. _isFirstAppearing guards this
 * navigation so that later appearances of the view do not repeat it.
 */
using System;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.ViewModels.Machines;
using PelnoRio.Core.ViewModels.Settings;

namespace PelnoRio.Core.ViewModels.Main
{
    /// <summary>
    /// MainViewModel.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class MainViewModel : ViewModelBase
    {
        private readonly ISettingsAdapter _settingsAdapter;
        /// <summary>
        /// Starts true in the constructor and is cleared on the first ViewAppearing.
        /// </summary>
        private bool _isFirstAppearing;
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PelnoRio.Core.ViewModels.Main.MainViewModel"/> class.
        /// </summary>
        /// <param name="localeAdapter">Localize adapter.</param>
        /// <param name="dialogs">Dialogs.</param>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="loggerFactory">ILoggerFactory.</param>
        public MainViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ISettingsAdapter settingsAdapter,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _settingsAdapter = settingsAdapter;
            _isFirstAppearing = true;
        }

        #endregion

        #region ViewModelBase overrides

        /// <summary>
        /// Runs as a fire-and-forget MvxNotifyTask. The menu navigation is awaited first, so it
        /// completes before the start page navigation begins.
        /// </summary>
        private void RequestMasterDetail() => MvxNotifyTask.Create(async () =>
        {
            await this.NavigateAsync<MainMenuViewModel>();

            if (_settingsAdapter.HasWerkstattApp || _settingsAdapter.HasWerkstattConstructionManagerApp)
            {
                await this.NavigateAsync<MachinesViewModel>();
            }
            else
            {
                await this.NavigateAsync<SettingsViewModel>();
            }
        });

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            if (_isFirstAppearing)
            {
                // The flag is cleared before the call, so any later appearance, including one
                // during the navigation, skips it.
                _isFirstAppearing = false;
                RequestMasterDetail();
            }
        }

        #endregion
    }
}
