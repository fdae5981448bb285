using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Reports {
    [XamlFilePath("Pages/Reports/ServiceEditFormView.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class ServiceEditFormView : ContentView
    {
        /// <summary>
        /// Compiled layout; members are kept from linker trimming so bindings resolve.
        /// </summary>
        public ServiceEditFormView () {
            // Back button is hidden only when this view sits inside a NavigationPage.
            NavigationPage.SetHasBackButton (this, false);
            InitializeComponent ();
        }
    }
}
