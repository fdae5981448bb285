/*
 * Modal popup page for picking employees for a report, bound to a multi-picker view model. It
 * loads its XAML, turns off system padding on iPhone, and resets the collection view bindings once
 * the appearing animation finishes.
 */
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using Seldenor.ModalPopup.MvvmCross.Attributes;
using PelnoRio.Core.ViewModels.Pickers;
using MvvmCross;
using Xamarin.Forms;
using Seldenor.FormsKit;
using MvvmCross.ViewModels;

namespace PelnoRio.UI.Pages.Pickers
{
    [PreserveAttribute(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxModalPopupPagePresentation]
    public partial class EmployeeReportPickerPage : Seldenor.ModalPopup.Views.MvxModalPopupPage<IMultiPickerViewModelBase>
    {   
        #region public props
        /// <summary>
        /// Id column width, 88 by default; subclasses may override it.
        /// </summary>
        public virtual double WidthColumnId { get; } = 88d;
        #endregion

        public EmployeeReportPickerPage()
        {
            InitializeComponent();

            if (this.IsiPhone())
                HasSystemPadding = false;
        }

        /// <summary>
        /// Runs after the popup's appearing animation.
        /// </summary>
        protected override void OnAppearingAnimationEnd()
        {
            contentView.ResetCollectionViewBindings();
        }
    }
}
