/*
 * Employee picker page that MvvmCross shows as a modal popup; all picker behaviour comes from
 * MultiPickerPageBase.
 */
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using Seldenor.ModalPopup.MvvmCross.Attributes;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Pickers
{
    /// <summary>
    /// AllMembers keeps every member from being removed by the linker.
    /// </summary>
    [PreserveAttribute(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPopupPagePresentation]
    public class EmployeePickerPage : MultiPickerPageBase
    {
        public EmployeePickerPage()
        {
		}
    }
}
