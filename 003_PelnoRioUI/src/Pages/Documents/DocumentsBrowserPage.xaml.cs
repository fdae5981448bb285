using Xamarin.Forms.Xaml;

using PelnoRio.Core.ViewModels.Documents;

using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace PelnoRio.UI.Pages.Documents
{
	[MvxMasterDetailPagePresentation(WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentsBrowserPage : MvxContentPage<DocumentsBrowserViewModel>
	{
		/// <summary>
		/// InitializeComponent builds the compiled XAML tree: navigation chain, one-unit separator,
		/// then the scrolling browser. The page title binds to the view model's Title, so it stays
		/// empty until MvvmCross sets the binding context.
		/// </summary>
		public DocumentsBrowserPage()
		{
			InitializeComponent ();
		}
	}
}
