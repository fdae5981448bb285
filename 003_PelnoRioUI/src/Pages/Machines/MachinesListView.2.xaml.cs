using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Machines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class MachinesListView : ContentView
    {
        /// <summary>
        /// Depth defaults to 0 and binds two-way, so a depth set inside the view flows back to the
        /// bound source; every change runs OnLevelDepthChanged.
        /// </summary>
        public static readonly BindableProperty LevelDepthProperty = BindableProperty.Create(
            nameof(LevelDepth),
            typeof(int),
            typeof(MachinesListView),
            0,
            BindingMode.TwoWay,
            propertyChanged: OnLevelDepthChanged
            );

        public MachinesListView()
        {
            // Builds the compiled XAML tree; named child elements are null until this runs.
            InitializeComponent();
        }
    }
}
