using MvvmCross;
using Seldenor.FormsKit;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.UI.Effects;
using PelnoRio.UI.ValueConverters;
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

        private sealed partial class ReportItemTemplate
        {
            internal object LoadDataTemplate()
            {
                // This looks up a named element of the outer view, which the row templates use as
                // their width reference.
                var stackLayoutEmployees = root.FindByName<VisualElement>("stackLayoutEmployees");

                var layout = new AbsoluteLayout();
                // The layout, swipe view and grid all take their width from stackLayoutEmployees'
                // Width through CellFitWidthConverter, so rows follow that element's width rather
                // than measuring their own content.
                layout.SetBinding(VisualElement.WidthRequestProperty, CreateWidthBinding(stackLayoutEmployees));

                var swipeView = new SwipeView();
                AbsoluteLayout.SetLayoutBounds(swipeView, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(swipeView, AbsoluteLayoutFlags.All);
                swipeView.SetBinding(VisualElement.WidthRequestProperty, CreateWidthBinding(stackLayoutEmployees));
                // Disabling the whole SwipeView blocks the swipe gesture itself, and the delete
                // item is also disabled on its own.
                swipeView.SetBinding(VisualElement.IsEnabledProperty, CreateNotReadOnlyBinding());

                var deleteIcon = new FontImageSource
                {
                    Glyph = "\uF2ED",
                    Size = 18,
                    Color = GetResource<Color>("ColorTextSecondary"),
                    FontFamily = GetResource<string>("fontAwesome5")
                };

                var deleteItem = new SwipeItem
                {
                    BackgroundColor = GetResource<Color>("ColorTextNegative"),
                    IconImageSource = deleteIcon
                };
                deleteItem.SetBinding(MenuItem.IsEnabledProperty, CreateNotReadOnlyBinding());
                deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteReportItemDataCommand", source: CreateViewModelSource()));
                // The command parameter is the swipe item's own BindingContext, which is the
                // report line being deleted; the command itself binds to the ancestor
                // ServiceEditFormViewModel.
                deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext", source: RelativeBindingSource.Self));

                swipeView.RightItems = new SwipeItems { deleteItem };

                var grid = new Grid
                {
                    ColumnSpacing = 6,
                    Padding = new Thickness(18, 0, 8, 0)
                };
                grid.SetBinding(VisualElement.WidthRequestProperty, CreateWidthBinding(stackLayoutEmployees));
                // OnIdiom chooses the tablet or phone column set when it converts to
                // ColumnDefinitionCollection.
                grid.ColumnDefinitions = new OnIdiom<ColumnDefinitionCollection>
                {
                    Tablet = GetResource<ColumnDefinitionCollection>("ColumnsTabletDataEditor"),
                    Phone = GetResource<ColumnDefinitionCollection>("ColumnsPhoneDataEditor")
                };

                grid.Children.Add(CreateDataLabel(0, "Id"));
                grid.Children.Add(CreateDataLabel(1, "Text"));
                grid.Children.Add(CreateDataLabel(2, "Unit"));

                var valueGrid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                Grid.SetColumn(valueGrid, 3);

                var timeIcon = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "\uF0A9",
                    FontSize = 18,
                    FontFamily = GetResource<string>("fontAwesome5")
                };
                Grid.SetColumn(timeIcon, 0);
                // The icon appears only when EditorMode matches one of the comma-separated names
                // in the converter parameter.
                timeIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding(
                    "EditorMode",
                    converter: GetResource<IValueConverter>("EnumViewModeConverter"),
                    converterParameter: "ConstructionTime,ConstructionTimeDirect"));
                valueGrid.Children.Add(timeIcon);

                var valueEntry = new ExtendedEntry
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    Keyboard = Keyboard.Numeric,
                    FontSize = GetResource<double>("FontSizeDataEditor"),
                    TextColor = GetResource<Color>("ColorTextPrimary"),
                    TintColor = GetResource<Color>("ColorPrimary")
                };
                Grid.SetColumn(valueEntry, 1);
                // The entry and valueLabel bind to opposite values of IsDirectEditAllowed in the
                // same column, so exactly one of them shows ValueStr.
                valueEntry.SetBinding(VisualElement.IsVisibleProperty, "IsDirectEditAllowed");
                valueEntry.SetBinding(VisualElement.IsEnabledProperty, CreateNotReadOnlyBinding());
                valueEntry.SetBinding(Entry.TextProperty, "ValueStr");
                valueEntry.Focused += root.Handle_EntryFocused;
                valueEntry.Unfocused += root.Handle_EntryUnfocused;
                valueEntry.Completed += root.Handle_EntryCompleted;
                valueEntry.SetValue(ExtendedEntry.HasUnderlineProperty, true);
                valueEntry.SetValue(ExtendedEntry.ButtonProperty, ExtendedEntry.ExtendedEntryButton.None);
                // HasParsingError is turned into the entry background through ParsingFlagToColor,
                // which marks bad input.
                valueEntry.SetBinding(VisualElement.BackgroundColorProperty, new Binding(
                    "HasParsingError",
                    converter: GetResource<IValueConverter>("ParsingFlagToColor")));
                valueGrid.Children.Add(valueEntry);

                var valueLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    HeightRequest = 28,
                    FontSize = GetResource<double>("FontSizeDataEditor")
                };
                Grid.SetColumn(valueLabel, 1);
                // This is OneWay so that the read-only display never writes back to ValueStr.
                valueLabel.SetBinding(Label.TextProperty, new Binding("ValueStr", BindingMode.OneWay));
                valueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(
                    "IsDirectEditAllowed",
                    converter: GetResource<IValueConverter>("Not")));
                valueGrid.Children.Add(valueLabel);

                var touchArea = new BoxView
                {
                    HeightRequest = 1,
                    WidthRequest = 1
                };
                // The converter lives in the touch area's own dictionary because it is resolved
                // from there directly below instead of through GetResource.
                touchArea.Resources = new ResourceDictionary
                {
                    { "DirectEditToTouchColumnSpan", new BooleanTemplatedConverter<int> { True = 1, False = 2 } }
                };
                // The touch area is added after the icon, entry and label, so it lies on top of
                // them in column 0 and receives their taps.
                Grid.SetColumn(touchArea, 0);
                // Without direct edit the value label sits in column 1, so the touch area spans
                // both columns and the whole value cell opens time booking. With direct edit it
                // covers only the icon column, which leaves the entry free to take focus.
                touchArea.SetBinding(Grid.ColumnSpanProperty, new Binding(
                    "IsDirectEditAllowed",
                    converter: (IValueConverter)touchArea.Resources["DirectEditToTouchColumnSpan"]));

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenTimeReportingViewCommand", source: CreateViewModelSource()));
                // RelativeBindingSource.Self makes this the BindingContext of the recognizer,
                // which is the report line and not the view model, so the command receives the
                // tapped line.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext", source: RelativeBindingSource.Self));
                touchArea.GestureRecognizers.Add(tapGesture);

                touchArea.Effects.Add(new TransparentSelectableEffect
                {
                    IsBorderless = false,
                    Color = GetResource<Color>("ColorEffectRipple")
                });
                valueGrid.Children.Add(touchArea);

                grid.Children.Add(valueGrid);

                var resultLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    IsEnabled = false,
                    FontSize = GetResource<double>("FontSizeDataEditor"),
                    TextColor = GetResource<Color>("ColorTextPrimaryLight")
                };
                // The result spans columns 4 and 5, so both the tablet and phone column sets need
                // at least six columns.
                Grid.SetColumn(resultLabel, 4);
                Grid.SetColumnSpan(resultLabel, 2);
                resultLabel.SetBinding(Label.TextProperty, "AnsFunk");
                grid.Children.Add(resultLabel);

                swipeView.Content = grid;
                layout.Children.Add(swipeView);

                return layout;
            }

            private Label CreateDataLabel(int column, string path)
            {
                var label = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = GetResource<double>("FontSizeDataEditor"),
                    TextColor = GetResource<Color>("ColorTextPrimary")
                };
                Grid.SetColumn(label, column);
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            private Binding CreateWidthBinding(object source)
            {
                return new Binding("Width", converter: GetResource<IValueConverter>("CellFitWidthConverter"), source: source);
            }

            private Binding CreateNotReadOnlyBinding()
            {
                // Enabled is the negation of IsReadOnly, so a read-only report locks swiping,
                // deleting and editing the value.
                return new Binding("IsReadOnly", converter: GetResource<IValueConverter>("Not"), source: CreateViewModelSource());
            }

            private static RelativeBindingSource CreateViewModelSource()
            {
                // This walks up the visual tree to the nearest BindingContext of type
                // ServiceEditFormViewModel. The row's own context is the report line, so commands
                // and IsReadOnly would not resolve without it.
                return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ServiceEditFormViewModel));
            }

            private T GetResource<T>(string key)
            {
                object value;
                // Page-level resources win over application resources with the same key. A key
                // missing from both makes the indexer throw KeyNotFoundException, and a value of
                // the wrong type fails at the cast to T, so every key used here must exist
                // somewhere.
                if (!root.Resources.TryGetValue(key, out value))
                    value = Application.Current.Resources[key];
                return (T)value;
            }
        }
    }
}
