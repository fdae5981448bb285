using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using PelnoRio.Core.ViewModels.UserAuth;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.UserAuth
{
    /// <summary>
    /// Asks for the login's e-mail address and sends the request to restore its password; pushed
    /// from the login page, so it is shown in the login page's navigation page.
    /// </summary>
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Preserve(AllMembers = true)]
    public partial class RestorePasswordPage : MvxContentPage<RestorePasswordViewModel>
    {
        public RestorePasswordPage()
        {
            InitializeComponent();
        }
    }
}
