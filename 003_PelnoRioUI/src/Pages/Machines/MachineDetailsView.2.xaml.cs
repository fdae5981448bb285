using Xamarin.Forms;

namespace PelnoRio.UI.Pages.Machines
{
	public partial class MachineDetailsView : ContentView
	{
		private DataTemplate MachineDetailItemTemplate
		{
			// Each entry gets a fresh MachineDetailItemView; every read builds a new template.
			get { return new DataTemplate(() => new MachineDetailItemView()); }
		}
	}
}
