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
		/// Built from the compiled XAML; MvvmCross wraps this page in a navigation page in the
		/// detail slot, so a toolbar holds the bound Title.
		/// InitializeComponent must run before any named element is used; the XAML sets iOS
		/// safe-area insets on this page.
		/// Building the layout here applies tablet-only side padding of 16 on the navigation chain;
		/// phones get none.
		/// </summary>
		public DocumentsBrowserPage()
		{
			InitializeComponent ();
		}
	}
}
