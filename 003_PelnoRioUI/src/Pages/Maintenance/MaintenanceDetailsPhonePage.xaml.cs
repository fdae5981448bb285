/*
 * Shows the maintenance details view model as a page that MvvmCross places in the detail area of a
 * master-detail layout, wrapped in a navigation page.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using PelnoRio.Core.ViewModels.Maintenance;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Maintenance
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [Preserve(AllMembers = true)]
    public partial class MaintenanceDetailsPhonePage : MvxContentPage<MaintenanceDetailsViewModel>
    {
        public MaintenanceDetailsPhonePage()
        {
            // Builds the layout from the XAML compiled at build time.
            InitializeComponent();
        }
    }
}
