/*
 * Presents the function multi-select picker as a modal popup through MvvmCross.
 */
using MvvmCross;
using Seldenor.ModalPopup.MvvmCross.Attributes;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Pickers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPopupPagePresentation]
    [Preserve(AllMembers = true)]
    public class FunctionPickerPage : MultiPickerPageBase
    {
        /// <summary>
        /// Sets the id column width for this picker to 140, replacing the base class value.
        /// </summary>
        public override double WidthColumnId => 140;
    }
}
