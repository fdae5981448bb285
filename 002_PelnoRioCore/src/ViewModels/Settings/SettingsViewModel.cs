/*
 * Backs the settings screen. It shows the app version, the selected domain and the default
 * construction site, and offers commands to change the domain, pick a construction site or log
 * out. The domain and the construction site are read from the settings adapter at construction and
 * in Initialize. Changes are written back through the auth service or the adapter before the
 * displayed text is refreshed. Choosing a new domain also re-reads the default construction site
 * from the adapter.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Services.UserAuth;
using PelnoRio.Core.ViewModels.Pickers;
using PelnoRio.Core.ViewModels.UserAuth;

namespace PelnoRio.Core.ViewModels.Settings
{
    [Preserve(AllMembers = true)]
    public class SettingsViewModel : ViewModelBase
    {
        //--------------------------------------------------------------------
        #region Constructors

        public SettingsViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IAppInfoAdapter appInfoAdapter,
            ISettingsAdapter settingsAdapter,
            IUserAuthService userAuthService,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory
        ) : base(
            localeAdapter,
            deviceInfoAdapter,
            dialogs,
            navigationService,
            loggerFactory
        )
        {
            _userAuthService = userAuthService;
            _settingsAdapter = settingsAdapter;

            // Set through the field, so construction raises no change notification.
            _selectedDomain = settingsAdapter.SeldenorDomain;

            AppVersion = appInfoAdapter.AppVersion;
        }

        public override async Task Initialize()
        {
            // Re-reads the stored site each time the screen initializes, so the shown number
            // matches the adapter.
            SetDefaultConstructionSite();

            await base.Initialize();
        }
        #endregion
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        #region Commands

        public ICommand SelectDomainCommand =>
            _selectDomainCommand ?? (_selectDomainCommand = new MvxAsyncCommand(SelectDomainAsync));

        public ICommand LogOutCommand => _logOutCommand ?? (_logOutCommand = new MvxAsyncCommand(LogOutAsync));

        public ICommand SelectConstructionSiteCommand =>
            _selectConstructionSiteCommand ??
            (_selectConstructionSiteCommand = new MvxAsyncCommand(SelectConstructionSiteAsync));
        #endregion
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        #region Properties

        public string AppVersion { get; }

        public string SelectedDomain
        {
            get => _selectedDomain;
            set => SetProperty(ref _selectedDomain, value);
        }

        public string ConstructionSite
        {
            get => _constructionSite;
            private set => SetProperty(ref _constructionSite, value);
        }
        #endregion
        //--------------------------------------------------------------------

        private async Task SelectDomainAsync()
        {
            IsBusy = true;

            // The auth service performs the domain update and calls back with the available
            // domains. The callback shows them in an action sheet and returns null when the cancel
            // label is picked.
            var (domain, error) = await _userAuthService.UpdateDomainAsync(async domains =>
            {
                var action = await Dialogs.ActionSheetAsync(
                    Resources["SettingsPageTitlePickDomain"],
                    Resources["SettingsPageButtonCancel"],
                    null,
                    buttons: domains.ToArray()
                );

                if (action == Resources["SettingsPageButtonCancel"])
                {
                    return null;
                }

                return action;
            });

            // A non-empty domain replaces the displayed one. Otherwise an error is shown only if
            // error text came back, and when both are empty the method ends without a message.
            if (!string.IsNullOrEmpty(domain))
            {
                SelectedDomain = domain;

                SetDefaultConstructionSite();
            }
            else if (!string.IsNullOrEmpty(error))
            {
                ShowError(string.Format(Resources["SettingsPageErrorCannotUpdateDomain"], error));
            }

            // Cleared on every path that returns normally.
            IsBusy = false;
        }

        private async Task SelectIntervalAsync()
        {
            IsBusy = true;

            // Each option is formatted with the custom h\:mm pattern, so the buttons read 1:00,
            // 2:00 and 4:00. The comparison is true when the cancel label is picked.
            var cancel = await Dialogs.ActionSheetAsync(
                Resources["SettingsPageTitlePickInterval"],
                Resources["SettingsPageButtonCancel"],
                null,
                buttons: new[]
                {
                    TimeSpan.FromHours(1),
                    TimeSpan.FromHours(2),
                    TimeSpan.FromHours(4)
                }.Select(i => i.ToString(@"h\:mm")).ToArray()
            ) == Resources["SettingsPageButtonCancel"];

            IsBusy = false;
        }

        private async Task LogOutAsync()
        {
            Log.LogDebug("Logging out...");
            Dialogs.ShowLoading(Resources["SettingsPageDialogLoggingOut"]);

            // The logout runs through Task.Run while the loading dialog stays up. The dialog is
            // hidden before navigating to the login screen.
            await Task.Run(() => _userAuthService.LogOutAsync());
            Dialogs.HideLoading();

            await NavigateAsync<LoginViewModel>();
        }

        private async Task SelectConstructionSiteAsync()
        {
            // A null result leaves the current site and the stored default unchanged.
            var model = await this.NavigateResultAsync<ProjectPickerViewModel, Models.API.Projects.ProjectModel>();
            if (model != null)
            {
                ConstructionSite = $"{model.OrderNo}";
                // The adapter keeps the order number and the description as a pair, but only the
                // number is shown here.
                _settingsAdapter.DefaultConstructionSite = (model.OrderNo, model.Description);
            }
        }

        private void SetDefaultConstructionSite()
        {
            var id = _settingsAdapter.DefaultConstructionSite.Item1;
            // An id of 0 counts as no default and is displayed as "..."; for example, id 4711 is
            // shown as "4711".
            ConstructionSite = id == 0 ? "..." : $"{id}";
        }

        //--------------------------------------------------------------------
        #region Fields

        private readonly IUserAuthService _userAuthService;
        private readonly ISettingsAdapter _settingsAdapter;

        private string _selectedDomain;

        private ICommand _selectDomainCommand;
        private ICommand _logOutCommand;
        private ICommand _selectConstructionSiteCommand;

        private string _constructionSite;

        #endregion
        //--------------------------------------------------------------------
    }
}
