using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class ServiceEditFormView : ContentView
    {}
}
