/*
 * Presents the project picker as a modal popup; all layout and behaviour come from the picker base
 * class.
 */
using MvvmCross;
using Seldenor.ModalPopup.MvvmCross.Attributes;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Pickers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPopupPagePresentation]
    [Preserve(AllMembers = true)]
    public class ProjectPickerPage : PickerPageBase
    {
    }
}
