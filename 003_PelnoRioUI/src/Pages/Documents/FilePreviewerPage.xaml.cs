/*
 * Code-behind for a XAML page compiled ahead of time; MvvmCross shows it in the detail area of a
 * master-detail layout, wrapped in a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using PelnoRio.Core.ViewModels.Documents;
using PelnoRio.UI.Views;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Documents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    public partial class FilePreviewerPage
    {
        public FilePreviewerPage()
        {
            InitializeComponent();
        }
    }
}
