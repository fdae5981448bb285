using MvvmCross;
using PelnoRio.UI.Converters;
using PelnoRio.UI.Pages.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataGrid;
namespace PelnoRio.UI.Pages.Machines
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[Preserve(AllMembers = true)]
	public partial class MachinesListView : ContentView
	{
		/// <summary>
		/// Binds the panel's selection, list and row commands to whatever binding context it
		/// inherits, so the host screen's model must expose SelectedMachine, Machines,
		/// DetailCommand and DeleteCommand.
		/// </summary>
		public MachinesListView()
		{
			// Two-way, so picking a row writes back to the screen model's SelectedMachine.
			this.SetBinding(MachinesListView.SelectedItemProperty, "SelectedMachine", Xamarin.Forms.BindingMode.TwoWay);
			this.SetBinding(MachinesListView.MachineListProperty, "Machines");
			// Searches up for the nearest ContentView ancestor and reads its
			// DataContext.DetailCommand.
			this.SetBinding(MachinesListView.EditMachineCommandProperty, new Binding("DataContext.DetailCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentView))));
			this.SetBinding(MachinesListView.DeleteMachineCommandProperty, new Binding("DataContext.DeleteCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentView))));

			InitializeComponent();
		}
	}
}
