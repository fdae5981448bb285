using Xamarin.Forms.Xaml;
using Xamarin.Forms;

using MvvmCross;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Presenters.Attributes;

using Sorba.ModalPopup.MvvmCross.Views;

using PelnoRio.Core.ViewModels;
using PelnoRio.UI.Components;
using PelnoRio.Core.ViewModels.Reports;

namespace PelnoRio.UI.Pages.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    [Preserve(AllMembers = true)]
    public partial class TimeReportingPage : MvxContentPage<TimeReportingViewModel>
    {
    }
}
