/*
 * Shows a modal picker list whose items are bound only once the popup's appearing animation ends,
 * and passes each tapped item to the view model's pick command.
 */
using MvvmCross;
using Seldenor.FormsKit;
using Seldenor.ModalPopup.Views;
using PelnoRio.Core.ViewModels.Pickers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Pickers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class PickerPageBase : MvxModalPopupPage<IPickerViewModelBase>
    {
        public virtual double WidthColumnId { get; } = 88;

        public PickerPageBase()
        {
            InitializeComponent();

            if (this.IsiPhone())
            {
                HasSystemPadding = false;
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with nothing selected, and this
            // check ends that second call; clearing also lets the same item be picked twice in a
            // row.
            if (collectionView.SelectedItem == null) { return; }

            var item = collectionView.SelectedItem as IPickerItemViewModelBase;

            ((CollectionView)sender).SelectedItem = null;

            if (item != null)
            {
                ViewModel.PickCommand.Execute(item);
            }
        }

        protected override void OnAppearingAnimationEnd()
        {
            // Resolves "Data" against the page's binding context.
            collectionView.SetBinding(ItemsView.ItemsSourceProperty, "Data");
        }
    }
}
