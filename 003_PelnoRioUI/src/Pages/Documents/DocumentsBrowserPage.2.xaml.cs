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
		/// Built from the compiled XAML; MvvmCross wraps this page in a navigation page in the
		/// detail slot, so a toolbar holds the bound Title.
		/// </summary>
		public DocumentsBrowserPage()
		{
			InitializeComponent ();
		}
	}
}
