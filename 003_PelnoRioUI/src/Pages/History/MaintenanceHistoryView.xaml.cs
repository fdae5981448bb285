/*
 * Code-behind for the maintenance history view, whose constructor only loads its compiled XAML.
 */
using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.History
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaintenanceHistoryView : ContentView
    {
        public MaintenanceHistoryView()
        {
            InitializeComponent();
        }
    }
}
