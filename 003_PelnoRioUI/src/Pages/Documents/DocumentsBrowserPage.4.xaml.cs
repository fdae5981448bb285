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
		/// Building the layout here applies tablet-only side padding of 16 on the navigation chain;
		/// phones get none.
		/// </summary>
		public DocumentsBrowserPage()
		{
			InitializeComponent ();
		}
	}
}
