/*
 * Code-behind for a form view whose state lives in a ServiceEditFormViewModel taken from
 * BindingContext. The constructor builds the item templates for the employee and material lists
 * and routes file drops to the view model's documents browser. The Entry handlers clear a number's
 * text on focus and rebuild it from the numeric value on unfocus. On tablets the root width is
 * capped, and on iOS the bottom margin grows while the virtual keyboard is shown.
 */
using System;
using Seldenor.FormsKit;
using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.Core.ViewModels;
using PelnoRio.Core.Helpers;

namespace PelnoRio.UI.Pages.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class ServiceEditFormView : ContentView
    {
        #region Properties

        /// <summary>
        /// Null until a BindingContext is set; a context of any other type makes this cast throw.
        /// </summary>
        private ServiceEditFormViewModel ViewModel => (ServiceEditFormViewModel)BindingContext;

        #endregion

        #region Constructors

        public ServiceEditFormView()
        {
            InitializeComponent();

            // The row templates are built in code: employees with their report items (a profession
            // or a wage type row each), and materials.
            Resources["EmployeeReportItemDataTemplateSelector"] = new EmployeeReportItemDataTemplateSelector
            {
                Profession = new DataTemplate(new ReportItemTemplate { root = this }.LoadDataTemplate),
                WageType = new DataTemplate(LoadReportItemTemplate)
            };
            BindableLayout.SetItemTemplate(stackLayoutEmployees, new DataTemplate(LoadDataTemplate));
            BindableLayout.SetItemTemplate(stackLayoutMaterial, new DataTemplate(CreateMaterialItemView));

            // A true argument shows the loading overlay and false hides it; this handler does not
            // check ViewModel for null.
            dropEffect.Working += (sender, e) =>
            {
                if (e)
                    ViewModel.Dialogs.ShowLoading();
                else
                    ViewModel.Dialogs.HideLoading();
            };

            dropEffect.Drop += (sender, e) =>
            {
                // The drop event argument is passed unchanged to the documents browser's command.
                ViewModel.DocumentsBrowserViewModel.HandleDropCommand.Execute(e);
            };
        }

        #endregion

        #region Event Handlers

        protected override void OnSizeAllocated(double width, double height)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // Keeps the root at least 24 units narrower than the allocation, capped at 698; an
                // 800 width gives 698, and a 600 width gives 576.
                stackLayoutRoot.WidthRequest = Math.Min(width - 24, 698);
            }

            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Clears the shown text so the user types a fresh number. Report and material item
        /// contexts are checked first; the two counter entries are matched by reference because
        /// their context is the form's view model.
        /// </summary>
        private void Handle_EntryFocused(object sender, FocusEventArgs e)
        {
            if (!(sender is BindableObject bindable))
                return;

            if (bindable.BindingContext is IReportItemViewModel reportVm)
            {
                reportVm.ValueStr = string.Empty;
            }
            else if (bindable.BindingContext is MaterialReportItemViewModel materialVm)
            {
                materialVm.ValueStr = string.Empty;
            }
            else if (bindable == entryConterReadingH)
            {
                if (ViewModel != null)
                    ViewModel.ConterReadingHStr = string.Empty;
            }
            else if (bindable == entryConterReadingKm)
            {
                if (ViewModel != null)
                    ViewModel.ConterReadingKmStr = string.Empty;
            }
        }

        /// <summary>
        /// The inverse of Handle_EntryFocused: whatever was typed is replaced by the formatted
        /// numeric Value of the same source.
        /// </summary>
        private void Handle_EntryUnfocused(object sender, FocusEventArgs e)
        {
            if (!(sender is BindableObject bindable))
                return;

            if (bindable.BindingContext is IReportItemViewModel reportVm)
            {
                reportVm.ValueStr = reportVm.Value.ToShorterHumanizedString();
            }
            else if (bindable.BindingContext is MaterialReportItemViewModel materialVm)
            {
                materialVm.ValueStr = materialVm.Value.ToShorterHumanizedString();
            }
            else if (bindable == entryConterReadingH)
            {
                if (ViewModel != null)
                    ViewModel.ConterReadingHStr = ViewModel.ConterReadingH.ToShorterHumanizedString();
            }
            else if (bindable == entryConterReadingKm)
            {
                if (ViewModel != null)
                    ViewModel.ConterReadingKmStr = ViewModel.ConterReadingKm.ToShorterHumanizedString();
            }
        }

        private void Handle_EntryCompleted(object sender, EventArgs e)
        {
            if (sender is ExtendedEntry extendedEntry)
            {
                // Ends editing when the entry is completed, such as by the return key.
                extendedEntry.ForceUnfocus();
            }
        }

        public void OnVirtualKeyboardAdapterAppearing(object e, bool isVisible)
        {
            // The keyboard margin is only adjusted on iOS, and only once a view model is bound.
            if (Device.RuntimePlatform != Device.iOS || ViewModel == null)
                return;

            if (isVisible)
            {
                var safeSides = ViewModel.DeviceInfoAdapter.SafeAreaInsets.Top + ViewModel.DeviceInfoAdapter.SafeAreaInsets.Bottom;
                // Subtracts the safe-area insets from the keyboard height: a 336 keyboard with
                // insets of 44 and 34 gives a margin of 258.
                var newMargin = ViewModel.VirtualKeyboardAdapter.Height - safeSides;

                // Requests a non-animated scroll to the current offset before the bottom margin is
                // enlarged.
                scrollView.ScrollToAsync(scrollView.ScrollX, scrollView.ScrollY, false);
                rootView.Margin = new Thickness(0, 0, 0, newMargin);
            }
            else
            {
                // Removes the keyboard margin once the keyboard hides.
                rootView.Margin = new Thickness(0);
            }
        }

        #endregion
    }
}
