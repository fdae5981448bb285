/*
 * A multi-select picker list where tapping a row flips that item's IsSelected flag, then clears
 * the CollectionView selection so rows act as toggles.
 */
using PelnoRio.UI.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Pickers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Preserve(AllMembers = true)]
    public partial class MultiPickerContentView : ContentView
    {
        /// <summary>
        /// Default width is 88, and the binding is one-way.
        /// </summary>
        public static readonly BindableProperty WidthColumnIdProperty = BindableProperty.Create(nameof(WidthColumnId), typeof(double), typeof(MultiPickerContentView), 88d, BindingMode.OneWay);

        public double WidthColumnId
        {
            get => (double)GetValue(WidthColumnIdProperty);
            set { SetValue(WidthColumnIdProperty, value); }
        }

        public MultiPickerContentView()
        {
            InitializeComponent();
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this handler again with no selection,
            // which returns here.
            if (collectionView.SelectedItem == null)
            {
                return;
            }

            var data = collectionView.SelectedItem as PelnoRio.Core.ViewModels.Pickers.IMultiPickerItemViewModelBase;
            ((CollectionView)sender).SelectedItem = null;

            if (data != null)
            {
                data.IsSelected = !data.IsSelected;
            }
        }

        public void ResetCollectionViewBindings()
        {
            // Rebinds ItemsSource to the "Data" path of the current BindingContext.
            collectionView.SetBinding(ItemsView.ItemsSourceProperty, "Data");
        }
    }
}
