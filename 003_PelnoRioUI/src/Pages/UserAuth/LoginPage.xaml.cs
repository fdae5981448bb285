/*
 * Code-behind for the login page bound to LoginViewModel: it limits the form grid's width to fit
 * the page, moves focus from the login entry to the password entry, and runs the view model's
 * login command when the password entry is completed.
 */
using System;
using MvvmCross.Forms.Presenters.Attributes;
using PelnoRio.Core.ViewModels.UserAuth;
using PelnoRio.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Views;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace PelnoRio.UI.Pages.UserAuth
{
    [MvxContentPagePresentation(NoHistory = true, WrapInNavigationPage = true)]
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [MvvmCross.Preserve(AllMembers = true)]
    public partial class LoginPage : MvxContentPage<LoginViewModel>
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Leaves 12 units of margin per side and caps at 320, so width 300 gives 276 and width
            // 400 gives 320.
            gridLoginForm.WidthRequest = Math.Min(width - (2 * 12), 320);
            base.OnSizeAllocated(width, height);
        }

        public void Handle_LoginCompleted(object sender, EventArgs e)
        {
            entryPassword.Focus();   
        }

        void Handle_PasswordCompleted(object sender, EventArgs e)
        {
            // The login command takes no parameter, so null is passed.
            ViewModel.LogInCommand.Execute(null);
        }
    }
}
