using MvvmCross;
using PelnoRio.Core.ViewModels.Reports;
using Seldenor.FormsKit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class ServiceEditFormView : ContentView
    {
        public ServiceEditFormView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Looks in this view's own resources first, then falls back to the application dictionary;
        /// the fallback indexer throws if the key is in neither, and the cast throws if the stored
        /// value is not a T.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Finds the nearest ancestor whose BindingContext is a ServiceEditFormViewModel, so a row
        /// can reach report-level state and commands while its own context stays the material item.
        /// </summary>
        private static RelativeBindingSource ViewModelSource()
        {
            return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ServiceEditFormViewModel));
        }

        private View CreateMaterialItemView()
        {
            var swipeView = new SwipeView();
            // Disabling the swipe view while the report is read-only stops the row from being
            // swiped open.
            swipeView.SetBinding(IsEnabledProperty, new Binding("IsReadOnly", converter: GetResource<IValueConverter>("Not"), source: ViewModelSource()));
            AbsoluteLayout.SetLayoutBounds(swipeView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(swipeView, AbsoluteLayoutFlags.All);

            var deleteItem = new SwipeItem();
            // The delete item carries its own read-only check as well as the one on the swipe
            // view.
            deleteItem.SetBinding(MenuItem.IsEnabledProperty, new Binding("IsReadOnly", converter: GetResource<IValueConverter>("Not"), source: ViewModelSource()));
            deleteItem.BackgroundColor = GetResource<Color>("ColorTextNegative");
            deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteMaterialCommand", source: ViewModelSource()));
            // Self here is the swipe item, so its BindingContext is the material row the delete
            // command should act on.
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext", source: RelativeBindingSource.Self));
            deleteItem.IconImageSource = new FontImageSource
            {
                Glyph = "\uF2ED",
                Size = 18,
                Color = GetResource<Color>("ColorTextSecondary"),
                FontFamily = GetResource<string>("fontAwesome5")
            };

            var swipeItems = new SwipeItems();
            swipeItems.Add(deleteItem);
            swipeView.RightItems = swipeItems;

            var grid = new Grid
            {
                ColumnSpacing = 6,
                Padding = new Thickness(18, 0, 8, 0)
            };
            // OnIdiom picks the tablet or phone column set once, from the device idiom; both keys
            // must resolve, or GetResource throws while the row is built.
            var columns = new OnIdiom<ColumnDefinitionCollection>
            {
                Tablet = GetResource<ColumnDefinitionCollection>("ColumnsTabletDataEditor"),
                Phone = GetResource<ColumnDefinitionCollection>("ColumnsPhoneDataEditor")
            };
            grid.ColumnDefinitions = columns;

            var invNoLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
            Grid.SetColumn(invNoLabel, 0);
            invNoLabel.SetBinding(Label.TextProperty, "InvNo");
            invNoLabel.FontSize = GetResource<double>("FontSizeDataEditor");
            invNoLabel.TextColor = GetResource<Color>("ColorTextPrimary");
            grid.Children.Add(invNoLabel);

            var textLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
            Grid.SetColumn(textLabel, 1);
            textLabel.SetBinding(Label.TextProperty, "Text");
            textLabel.FontSize = GetResource<double>("FontSizeDataEditor");
            textLabel.TextColor = GetResource<Color>("ColorTextPrimary");
            grid.Children.Add(textLabel);

            var unitLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
            Grid.SetColumn(unitLabel, 2);
            unitLabel.SetBinding(Label.TextProperty, "Unit");
            unitLabel.FontSize = GetResource<double>("FontSizeDataEditor");
            unitLabel.TextColor = GetResource<Color>("ColorTextPrimary");
            grid.Children.Add(unitLabel);

            var valueEntry = new ExtendedEntry
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            Grid.SetColumn(valueEntry, 3);
            // This binding has no source, so IsReadOnly is resolved on the row's own binding
            // context, unlike the swipe bindings above, which read it from the report view model.
            valueEntry.SetBinding(IsEnabledProperty, new Binding("IsReadOnly", converter: GetResource<IValueConverter>("Not")));
            valueEntry.Keyboard = Keyboard.Numeric;
            valueEntry.FontSize = GetResource<double>("FontSizeDataEditor");
            valueEntry.SetBinding(Entry.TextProperty, "ValueStr");
            valueEntry.Focused += Handle_EntryFocused;
            valueEntry.Unfocused += Handle_EntryUnfocused;
            valueEntry.Completed += Handle_EntryCompleted;
            valueEntry.TextColor = GetResource<Color>("ColorTextPrimary");
            valueEntry.SetValue(ExtendedEntry.HasUnderlineProperty, true);
            valueEntry.SetValue(ExtendedEntry.ButtonProperty, ExtendedEntry.ExtendedEntryButton.None);
            // The converter turns the item's parse-failure flag into a background colour, so a
            // quantity that cannot be parsed is marked in place.
            valueEntry.SetBinding(BackgroundColorProperty, new Binding("HasParsingError", converter: GetResource<IValueConverter>("ParsingFlagToColor")));
            valueEntry.TintColor = GetResource<Color>("ColorPrimary");
            grid.Children.Add(valueEntry);

            // The price is display-only and disabled, so it takes no input.
            var priceLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                IsEnabled = false
            };
            Grid.SetColumn(priceLabel, 4);
            // The price spans columns 4 and 5, so the column definitions need at least six
            // entries.
            Grid.SetColumnSpan(priceLabel, 2);
            priceLabel.SetBinding(Label.TextProperty, "Preis");
            priceLabel.FontSize = GetResource<double>("FontSizeDataEditor");
            priceLabel.TextColor = GetResource<Color>("ColorTextPrimaryLight");
            grid.Children.Add(priceLabel);

            swipeView.Content = grid;
            return swipeView;
        }
    }
}
