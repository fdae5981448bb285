/*
 * Shows the service edit form as a navigation-wrapped detail page, and while it is on screen
 * forwards the view model keyboard adapter's Appearing event to the details view.
 */
namespace PelnoRio.UI.Pages.Reports
{
	using PelnoRio.Core;
	using PelnoRio.Core.ViewModels.Reports;
	using MvvmCross;
	using MvvmCross.Forms.Presenters.Attributes;
	using MvvmCross.Forms.Views;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[MvxMasterDetailPagePresentation(WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    [XamlCompilation (XamlCompilationOptions.Compile)]
	[Preserve(AllMembers = true)]
	public partial class ServiceEditFormPage : MvxContentPage<ServiceEditFormViewModel>
    {
		public ServiceEditFormPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed on each appearance and removed on disappearance, so repeated visits
            // attach only one handler.
            ViewModel.VirtualKeyboardAdapter.Appearing += detailsView.OnVirtualKeyboardAdapterAppearing;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Detaching stops the adapter from calling detailsView after the page leaves the
            // screen.
            ViewModel.VirtualKeyboardAdapter.Appearing -= detailsView.OnVirtualKeyboardAdapterAppearing;
        }
    }
}
