/*
 * Phone page for MachineDetailsViewModel, presented in the master-detail layout's detail area
 * inside a navigation page, as its presentation attribute declares.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using PelnoRio.Core.ViewModels.Machines;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Machines
{
	[MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[Preserve(AllMembers = true)]
	public partial class MachineDetailsPhonePage : MvxContentPage<MachineDetailsViewModel>
	{
		public MachineDetailsPhonePage()
		{
			// Builds the controls declared in the page's XAML, which is compiled ahead of time.
			InitializeComponent();
		}
	}
}
