/*
 * Lets the user request a password reset for a login name, which is prefilled from the navigation
 * parameter. The restore command checks that the login is not empty, then calls the auth service.
 * On success it shows any returned text as an information message and closes the screen. On
 * failure it shows the returned text inside an error message and the screen stays open.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Services.UserAuth;

namespace PelnoRio.Core.ViewModels.UserAuth
{
    [Preserve(AllMembers = true)]
    public class RestorePasswordViewModel : ViewModelBase<string>
    {
        //--------------------------------------------------------------------
        #region Constructors

        public RestorePasswordViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            IUserAuthService userAuthService,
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
        }

        #endregion
        //--------------------------------------------------------------------


        public ICommand RestoreCommand => _restoreCommand ?? (_restoreCommand = new MvxAsyncCommand(RestoreAsync));

        public string Login
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        // PUBLIC METHODS --------------------------------------------------------------

        public override void Prepare(string parameter)
        {
            // Written to the field before the view binds, so the setter and its notification are
            // skipped.
            _email = parameter;
        }

        // PRIVATE METHODS -------------------------------------------------------------

        private async Task RestoreAsync()
        {
            if (string.IsNullOrEmpty(Login))
            {
                ShowError(Resources["RestorePasswordPageErrorEmptyLogin"]);
                return;
            }

            IsBusy = true;

            // The same text slot carries an information message when the reset succeeds and the
            // error details when it fails.
            var (isOk, error) = await _userAuthService.ResetPasswordAsync(Login);

            if (isOk)
            {
                // On success, empty text means no message is shown.
                if (!string.IsNullOrEmpty(error))
                    ShowMessage(error);
                // IsBusy is left set because the screen closes.
                await CloseAsync();
            }
            else
            {
                // Cleared before the error is shown so the user can try again.
                IsBusy = false;
                ShowError(string.Format(Resources["RestorePasswordPageErrorFailed"], error));
            }
        }

        //--------------------------------------------------------------------
        #region Fields

        private readonly IUserAuthService _userAuthService;

        private ICommand _restoreCommand;

        private string _email;

        #endregion
        //--------------------------------------------------------------------
    }
}
