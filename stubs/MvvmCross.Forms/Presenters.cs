// Stand-in for MvvmCross.Forms (8.x API shape); the library is not served here.
// This file: the presenter contracts. The platform's view presenter (IMvxFormsViewPresenter) holds
// the Forms application and hands requests to its Forms page presenter, which shows the pages.
using MvvmCross.Presenters;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters
{
    public interface IMvxFormsViewPresenter : IMvxViewPresenter
    {
        Application FormsApplication { get; set; }
        IMvxFormsPagePresenter FormsPagePresenter { get; set; }
    }

    public interface IMvxFormsPagePresenter : IMvxViewPresenter
    {
        IMvxFormsViewPresenter PlatformPresenter { get; set; }
    }
}
