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
		/// InitializeComponent must run before any named element is used; the XAML sets iOS
		/// safe-area insets on this page.
		/// </summary>
		public DocumentsBrowserPage()
		{
			InitializeComponent ();
		}
	}
}
