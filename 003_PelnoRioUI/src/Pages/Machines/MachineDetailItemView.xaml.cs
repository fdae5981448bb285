/*
 * Grid-based XAML view whose code-behind only loads its compiled markup, with members kept for the
 * linker.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Machines
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvvmCross.Preserve(AllMembers = true)]
	public partial class MachineDetailItemView : Grid
	{
		public MachineDetailItemView()
		{
			InitializeComponent();
		}
	}
}
