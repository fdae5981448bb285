/*
 * Defines a Xamarin.Forms view whose content comes entirely from its compiled XAML; members are
 * kept from linker trimming.
 */
using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Pickers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class PickerEmptyView : ContentView
    {
        public PickerEmptyView()
        {
            // Builds the child elements declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
