/*
 * Drives the login screen. It prefills the credentials and the remember flag from the settings
 * adapter, checks that both fields are filled, and hands them to the auth service, which can call
 * back so the user picks a domain. A successful login commits the password autofill entry and
 * navigates to the main view model. The navigation parameter is a credentials validation result.
 * When it reports invalid credentials or an invalid license, it is shown once as an alert the next
 * time the view appears. IsLoginEnabled is recomputed whenever the login, the password or the busy
 * state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API.Credentials;
using PelnoRio.Core.Resources;
using PelnoRio.Core.Services.UserAuth;
using PelnoRio.Core.ViewModels.Main;
using Seldenor.PasswordAutofill.Core;

namespace PelnoRio.Core.ViewModels.UserAuth
{
    [Preserve(AllMembers = true)]
    public class LoginViewModel : ViewModelBase<CredentialsValidationResult>
    {
        //--------------------------------------------------------------------
        #region Constructors

        public LoginViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IUserAuthService userAuthService,
            ISettingsAdapter settingsAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory,
            IPasswordAutofillAdapter passwordAutofillAdapter)
            : base(localeAdapter,
                deviceInfoAdapter,
                dialogs,
                navigationService,
                loggerFactory)
        {
            _userAuthService = userAuthService;
            _settingsAdapter = settingsAdapter;
            _passwordAutofillAdapter = passwordAutofillAdapter;
            // Saving the login is on by default until Initialize replaces it with the stored
            // preference.
            _shoudSaveLogin = true;
        }

        #endregion
        // PROPERTIES ------------------------------------------------------------------


        public ICommand LogInCommand => _logInCommand ?? (_logInCommand = new MvxAsyncCommand(LogInAsync));
        /// <summary>
        /// The async lambda is wrapped in a synchronous MvxCommand, so executing the command does
        /// not wait for the navigation to finish.
        /// </summary>
        public ICommand ForgotCommand => _forgotCommand ?? (_forgotCommand = new MvxCommand(async () => await RestorePassordAsync()));

        public string Login
        {
            get => _email;
            set
            {
                // IsLoginEnabled is raised after every assignment, even when SetProperty found no
                // change, so the button state follows the fields. Password does the same.
                SetProperty(ref _email, value);
                RaisePropertyChanged(nameof(IsLoginEnabled));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                SetProperty(ref _password, value);
                RaisePropertyChanged(nameof(IsLoginEnabled));
            }
        }

        public bool ShoudSaveLogin
        {
            get => _shoudSaveLogin;
            set => SetProperty(ref _shoudSaveLogin, value);
        }

        /// <summary>
        /// Overridden so every busy change also re-evaluates IsLoginEnabled, which disables the
        /// button during a login attempt.
        /// </summary>
        public override bool IsBusy
        {
            get => base.IsBusy;
            set
            {
                base.IsBusy = value;
                RaisePropertyChanged(nameof(IsLoginEnabled));
            }
        }

        /// <summary>
        /// Example: login "a", password "b" and not busy gives true, while an empty password or
        /// IsBusy true gives false.
        /// </summary>
        public bool IsLoginEnabled => !IsBusy && !string.IsNullOrEmpty(Login) && !string.IsNullOrEmpty(Password);

        // PUBLIC METHODS --------------------------------------------------------------

        public override Task Initialize()
        {
            // Assigning through the properties raises IsLoginEnabled, so stored credentials enable
            // the button at once.
            Login = _settingsAdapter.Login;
            Password = _settingsAdapter.Password;
            ShoudSaveLogin = _settingsAdapter.UsePermanentSettings;

            return base.Initialize();
        }

        public override void Prepare(CredentialsValidationResult parameter)
        {
            _reason = parameter;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            if (_reason == CredentialsValidationResult.InvalidUsernamePassword)
            {
                // The alert is started without awaiting it, so ViewAppearing returns immediately.
                Dialogs.AlertAsync(new AlertConfig
                    {
                        Title = Resources["LoginPageDialogInvalidCredentialsTitle"],
                        Message = Resources["LoginPageDialogInvalidCredentialsMessage"],
                        OkText = Resources["LoginPageDialogInvalidCredentialsButton"]
                    }
                );
            }

            if (_reason == CredentialsValidationResult.InvalidLicense)
            {
                Dialogs.AlertAsync(new AlertConfig
                    {
                        Title = Resources["LoginPageDialogInvalidLicenseTitle"],
                        Message = Resources["LoginPageDialogInvalidLicenseMessage"],
                        OkText = Resources["LoginPageDialogInvalidLicenseButton"]
                    }
                );
            }

            // Reset after both checks so the same alert is not shown again when the view
            // reappears.
            _reason = CredentialsValidationResult.Unknown;
        }

        // PRIVATE METHODS -------------------------------------------------------------

        private async Task LogInAsync()
        {
            // These checks repeat the IsLoginEnabled rule, so executing the command with an empty
            // field still gives a specific message.
            if (string.IsNullOrEmpty(Login))
            {
                ShowError(Resources["LoginPageErrorEmptyLogin"]);
                return;
            }

            if (string.IsNullOrEmpty(Password))
            {
                ShowError(Resources["LoginPageErrorEmptyPassword"]);
                return;
            }

            IsBusy = true;

            // The auth service receives the remember flag and Handle_PickDomain as its callback
            // for choosing a domain.
            var (isOk, error) = await _userAuthService.LogInAsync(Login, Password, ShoudSaveLogin, Handle_PickDomain);

            if (isOk)
            {
                // The autofill entry is committed only after a successful login and before leaving
                // the screen.
                _passwordAutofillAdapter.Commit();
                await NavigateAsync<MainViewModel>();
            }
            else
            {
                // A failure without error text ends without a message.
                if (!string.IsNullOrEmpty(error))
                {
                    ShowError(string.Format(Resources["LoginPageErrorCannotLogIn"], error));
                }
            }

            // Also runs after navigating away, so the login button is enabled again if this view
            // is shown later.
            IsBusy = false;
        }

        /// <summary>
        /// The returned text is whatever the action sheet yields; choosing the cancel label
        /// returns null.
        /// </summary>
        public async Task<string> Handle_PickDomain(IEnumerable<string> items)
        {
            var action = await Dialogs.ActionSheetAsync(
                Resources["LoginPageTitlePickDomain"],
                Resources["LoginPageButtonCancel"],
                null,
                buttons: items.ToArray()
            );

            return action == Resources["LoginPageButtonCancel"] ? null : action;
        }

        private Task RestorePassordAsync()
        {
            // The link does nothing while a login runs. Otherwise the current login text becomes
            // the restore screen's navigation parameter.
            if (IsBusy)
                return Task.CompletedTask;

            return NavigationService.Navigate<RestorePasswordViewModel, string>(Login);
        }

        //--------------------------------------------------------------------
        #region Fields

        private readonly IUserAuthService _userAuthService;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly IPasswordAutofillAdapter _passwordAutofillAdapter;
        private CredentialsValidationResult _reason;

        private ICommand _logInCommand;
        private ICommand _forgotCommand;

        private string _email;
        private string _password;
        private bool _shoudSaveLogin;

        #endregion
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        #region InData

        [Preserve(AllMembers = true)]
        public class InData
        {
            //--------------------------------------------------------------------
            #region Constructors

            public InData(CredentialsValidationResult reason)
            {
                // Stores the reason as given, without checking it.
                Reason = reason;
            }

            #endregion
            //--------------------------------------------------------------------

            //--------------------------------------------------------------------
            #region Properties

            public CredentialsValidationResult Reason { get; }

            #endregion
            //--------------------------------------------------------------------
        }
        #endregion
        //--------------------------------------------------------------------


    }
}
