// Stand-in for Seldenor.ModalPopup.MvvmCross (the maker's library, not served here): the Forms page
// presenter that also shows popup pages ([MvxModalPopupPagePresentation], or any PopupPage) on top
// of the shown page, as modal pages; everything else it leaves to the MvvmCross.Forms presenter.
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters;
using MvvmCross.Forms.Presenters.Attributes;
using Rg.Plugins.Popup.Pages;
using Seldenor.ModalPopup.MvvmCross.Attributes;
using Xamarin.Forms;

namespace Seldenor.ModalPopup.Presenters
{
    public class MvxRgPopupFormsPagePresenter : MvxFormsPagePresenter
    {
        public MvxRgPopupFormsPagePresenter(IMvxFormsViewPresenter platformPresenter) : base(platformPresenter)
        {
        }

        protected override async Task<bool> ShowPage(Page page, MvxPagePresentationAttribute attribute)
        {
            if (!(attribute is MvxModalPopupPagePresentationAttribute) && !(page is PopupPage))
                return await base.ShowPage(page, attribute);

            await FormsApplication.MainPage.Navigation.PushModalAsync(page);
            return true;
        }
    }
}
