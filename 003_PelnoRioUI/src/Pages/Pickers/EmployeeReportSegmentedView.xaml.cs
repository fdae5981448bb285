/*
 * Code-behind for a XAML-defined content view, with no logic beyond loading its compiled markup.
 */
using PelnoRio.UI.ValueConverters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Pickers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Preserve(AllMembers = true)]
    public partial class EmployeeReportSegmentedView : ContentView
    {
        public EmployeeReportSegmentedView()
        {
            // Builds the elements declared in the XAML; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
