using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
            // Loads the sizes, styles and shared converters of the paired XAML; keys there are
            // referenced by name elsewhere, so renaming one breaks lookups.
            InitializeComponent();
        }
    }
}
