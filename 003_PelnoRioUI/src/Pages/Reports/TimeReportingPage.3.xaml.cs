using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using PelnoRio.Core.ViewModels.Reports;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Reports
{
	[XamlCompilation( XamlCompilationOptions.Compile )]
	[MvxMasterDetailPagePresentation( MasterDetailPosition.Detail, WrapInNavigationPage = true )]
	[Preserve( AllMembers = true )]
	public partial class TimeReportingPage : MvxContentPage<TimeReportingViewModel>
	{
		/// <summary>
		/// Detail-pane presentation with WrapInNavigationPage gives this page a navigation bar and
		/// stack inside the master-detail shell.
		/// </summary>
		public TimeReportingPage()
		{
			// Builds the list and totals from XAML; bindings resolve once MvvmCross assigns the
			// view model.
			InitializeComponent();

		}
		

	}
}
