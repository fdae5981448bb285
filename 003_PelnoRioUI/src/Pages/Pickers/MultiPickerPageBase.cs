/*
 * Modal popup page for an IMultiPickerViewModelBase that turns off system padding on iPhone and
 * resets its content view's collection bindings after the appearing animation.
 */
using MvvmCross;
using MvvmCross.Forms.Views;
using MvvmCross.Presenters.Attributes;
using Seldenor.FormsKit;
using Seldenor.ModalPopup.MvvmCross.Attributes;
using Seldenor.ModalPopup.Views;
using PelnoRio.Core.ViewModels.Pickers;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Pickers
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    [MvxModalPopupPagePresentation]
    [Preserve (AllMembers = true)]
    public partial class MultiPickerPageBase : MvxModalPopupPage<IMultiPickerViewModelBase>
    {
        /// <summary>
        /// Returns 88 here; virtual so a derived page can supply its own width.
        /// </summary>
        public virtual double WidthColumnId => 88;

        public MultiPickerPageBase()
        {
            InitializeComponent ();

            // Only iPhone turns off system padding; other devices keep the popup's own setting.
            if (this.IsiPhone ())
            {
                this.HasSystemPadding = false;
            }
        }

        protected override void OnAppearingAnimationEnd ()
        {
            // Runs after the appearing animation has finished.
            contentView.ResetCollectionViewBindings ();
        }
    }
}
