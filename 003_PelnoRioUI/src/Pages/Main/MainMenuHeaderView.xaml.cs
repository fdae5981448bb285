using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class MainMenuHeaderView : ContentView
    {
        /// <summary>
        /// The menu's header: the signed-in user's name, e-mail and domain, bound to the menu's
        /// view model.
        /// </summary>
        public MainMenuHeaderView()
        {
            InitializeComponent();
        }
    }
}
