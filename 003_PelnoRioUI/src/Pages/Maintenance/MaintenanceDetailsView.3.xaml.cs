using MvvmCross;
using PelnoRio.UI.Pages.Machines;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Maintenance
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class MaintenanceDetailsView : ContentView
    {
        public MaintenanceDetailsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Each access builds a new DataTemplate; every MachineDetailItemView it creates comes from
        /// its factory lambda, so items never share a view instance.
        /// </summary>
        private static DataTemplate MachineDetailItemTemplate => new DataTemplate(() => new MachineDetailItemView());
    }
}
