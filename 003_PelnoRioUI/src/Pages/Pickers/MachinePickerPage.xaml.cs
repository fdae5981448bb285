using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Seldenor.ModalPopup.MvvmCross.Attributes;

namespace PelnoRio.UI.Pages.Pickers
{
    /// <summary>
    /// A modal popup page allowing the search for a machine.
    /// </summary>
    [MvxModalPopupPagePresentationAttribute]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Preserve(AllMembers = true)]
    public class MachinePickerPage : PickerPageBase
    {
        /// <summary>
        /// The page shows as a modal popup through its presentation attribute, and Preserve keeps
        /// members from being stripped by the linker.
        /// </summary>
        public MachinePickerPage()
        {
        }
    }
}
