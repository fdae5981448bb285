/*
 * Presents the report activity picker as a modal popup; the shared picker base class supplies all
 * layout and behaviour.
 */
using MvvmCross;
using Seldenor.ModalPopup.MvvmCross.Attributes;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Pickers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPopupPagePresentation]
    [Preserve(AllMembers = true)]
    public class ReportActivityPickerPage : PickerPageBase
    {
    }
}
