/*
 * Resource dictionary filled from its paired XAML, compiled at build time, with all members kept
 * from linker removal.
 */
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Resources {
    [MvvmCross.PreserveAttribute(AllMembers=true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Fonts : Xamarin.Forms.ResourceDictionary {
        
        public Fonts() {
            // Loads the XAML-defined resources into this dictionary; without this call it stays
            // empty.
            InitializeComponent();
        }
    }
}
