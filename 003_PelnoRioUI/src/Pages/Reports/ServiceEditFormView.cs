/*
 * Builds the row views of a service report editor in code: report item rows with a numeric value
 * or a tap target, employee header rows that host a nested list of report items, and material
 * rows. Each row is a SwipeView whose delete item and enabled state follow the IsReadOnly flag of
 * the nearest ancestor whose BindingContext is a ServiceEditFormViewModel. Inside it is a Grid
 * whose columns come from per-idiom resources. Commands bind to that view model, while text and
 * values bind to the row's own BindingContext. Resources are looked up on this view first, then in
 * the application dictionary.
 */
using MvvmCross;
using Seldenor.FormsKit;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.UI.Effects;
using PelnoRio.UI.ValueConverters;
using PelnoRio.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Reports
{
    public partial class ServiceEditFormView : ContentView
    {
        private sealed partial class ReportItemTemplate
        {
            /// <summary>
            /// Owning view that supplies the resource dictionary, the named stackLayoutEmployees
            /// element and the entry event handlers. It must be set before LoadDataTemplate runs,
            /// or every lookup dereferences null.
            /// </summary>
            internal ServiceEditFormView root;

            /// <summary>
            /// Builds one report item row as an AbsoluteLayout, SwipeView, Grid nesting and returns
            /// it as the template's root object. Text bindings are relative to whatever report item
            /// becomes the row's BindingContext.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Looked up by name on each call. If no element with that name exists, the width
                // bindings below get a null source and so have nothing to follow.
                var stackLayoutEmployees = root.FindByName<VisualElement>("stackLayoutEmployees");

                var layout = new AbsoluteLayout();
                // The outer layout, the swipe view and the grid all bind the same converted width.
                // This makes each level request the width of the employee list rather than sizing
                // to its content.
                layout.SetBinding(VisualElement.WidthRequestProperty, CreateWidthBinding(stackLayoutEmployees));

                var swipeView = new SwipeView();
                // Proportional bounds (0, 0, 1, 1) with AbsoluteLayoutFlags.All make the swipe
                // view fill the whole AbsoluteLayout.
                AbsoluteLayout.SetLayoutBounds(swipeView, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(swipeView, AbsoluteLayoutFlags.All);
                swipeView.SetBinding(VisualElement.WidthRequestProperty, CreateWidthBinding(stackLayoutEmployees));
                // Turns IsReadOnly into its negation, so a read-only report disables swiping and,
                // with it, access to the delete item.
                swipeView.SetBinding(VisualElement.IsEnabledProperty, CreateNotReadOnlyBinding());

                var deleteIcon = new FontImageSource
                {
                    Glyph = "\uF2ED",
                    Size = 18,
                    Color = GetResource<Color>("ColorTextSecondary"),
                    FontFamily = (string)GetResource<OnPlatform<string>>("fontAwesome5")
                };

                var deleteItem = new SwipeItem
                {
                    BackgroundColor = GetResource<Color>("ColorTextNegative"),
                    IconImageSource = deleteIcon
                };
                deleteItem.SetBinding(MenuItem.IsEnabledProperty, CreateNotReadOnlyBinding());
                // The command lives on the report view model found by ancestor search, not on the
                // row data, so one command serves every row.
                deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteReportItemDataCommand", source: CreateViewModelSource()));
                // Self here is the SwipeItem, so the command parameter is the item's own
                // BindingContext. That tells the command which row to delete.
                deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext", source: RelativeBindingSource.Self));

                swipeView.RightItems = new SwipeItems { deleteItem };

                var grid = new Grid
                {
                    ColumnSpacing = 6,
                    Padding = new Thickness(18, 0, 8, 0)
                };
                grid.SetBinding(VisualElement.WidthRequestProperty, CreateWidthBinding(stackLayoutEmployees));
                // The OnIdiom value converts implicitly when assigned. The tablet or phone column
                // collection is picked for the running device at build time, not re-evaluated
                // later.
                grid.ColumnDefinitions = new OnIdiom<ColumnDefinitionCollection>
                {
                    Tablet = GetResource<ColumnDefinitionCollection>("ColumnsTabletDataEditor"),
                    Phone = GetResource<ColumnDefinitionCollection>("ColumnsPhoneDataEditor")
                };

                grid.Children.Add(CreateDataLabel(0, "Id"));
                grid.Children.Add(CreateDataLabel(1, "Text"));
                grid.Children.Add(CreateDataLabel(2, "Unit"));

                // Column 3 of the row holds a nested two-column grid: an auto-sized icon column
                // and a star column for the value. The tap target below can span both.
                var valueGrid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                // Columns 0 to 2 hold the Id, Text and Unit labels added just above; the value
                // group follows them.
                Grid.SetColumn(valueGrid, 3);

                var timeIcon = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "\uF0A9",
                    FontSize = 18,
                    FontFamily = (string)GetResource<OnPlatform<string>>("fontAwesome5")
                };
                Grid.SetColumn(timeIcon, 0);
                // Visibility depends on the row's EditorMode. The converter receives both mode
                // names as one comma-separated parameter.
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
                // The entry and the read-only label below share column 1. Their IsVisible bindings
                // are opposite (one plain, one through Not), so exactly one of them shows for a
                // given IsDirectEditAllowed value.
                valueEntry.SetBinding(VisualElement.IsVisibleProperty, "IsDirectEditAllowed");
                valueEntry.SetBinding(VisualElement.IsEnabledProperty, CreateNotReadOnlyBinding());
                valueEntry.SetBinding(Entry.TextProperty, "ValueStr");
                // These handlers belong to the owning view. Each generated row subscribes to the
                // same instance methods.
                valueEntry.Focused += root.Handle_EntryFocused;
                valueEntry.Unfocused += root.Handle_EntryUnfocused;
                valueEntry.Completed += root.Handle_EntryCompleted;
                valueEntry.SetValue(ExtendedEntry.HasUnderlineProperty, true);
                valueEntry.SetValue(ExtendedEntry.ButtonProperty, ExtendedEntry.ExtendedEntryButton.None);
                // The converter maps HasParsingError to a background colour, so a value that
                // failed to parse is marked on the entry itself.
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
                // OneWay so the read-only display never writes back into ValueStr, unlike the
                // entry's default binding.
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
                // The converter is kept in the box's own resource dictionary and read back right
                // after. It maps true to span 1 and false to span 2.
                touchArea.Resources = new ResourceDictionary
                {
                    { "DirectEditToTouchColumnSpan", new BooleanTemplatedConverter<int> { True = 1, False = 2 } }
                };
                Grid.SetColumn(touchArea, 0);
                // Worked example: with IsDirectEditAllowed true the span is 1, so the tap area
                // covers only the icon column and taps on the entry reach the entry. With false
                // the span is 2, so the area also covers the read-only label and a tap anywhere on
                // the value opens time reporting.
                touchArea.SetBinding(Grid.ColumnSpanProperty, new Binding(
                    "IsDirectEditAllowed",
                    converter: (IValueConverter)touchArea.Resources["DirectEditToTouchColumnSpan"]));

                var tapGesture = new TapGestureRecognizer();
                // Like the delete item, the command comes from the report view model. Self is the
                // gesture recognizer, whose BindingContext supplies the tapped row's data as the
                // parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenTimeReportingViewCommand", source: CreateViewModelSource()));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext", source: RelativeBindingSource.Self));
                touchArea.GestureRecognizers.Add(tapGesture);

                // Gives the tap area a ripple in the ColorEffectRipple colour; IsBorderless false
                // keeps it inside the box's bounds.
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
                // Starts at column 4 and spans two columns, so it reaches the last column of the
                // shared column definitions. IsEnabled false gives it the disabled look.
                Grid.SetColumn(resultLabel, 4);
                Grid.SetColumnSpan(resultLabel, 2);
                resultLabel.SetBinding(Label.TextProperty, "AnsFunk");
                grid.Children.Add(resultLabel);

                // The grid is assembled completely before being placed in the swipe view, and the
                // swipe view before the outer layout.
                swipeView.Content = grid;
                layout.Children.Add(swipeView);

                return layout;
            }

            /// <summary>
            /// Shared builder for the plain text columns: a vertically centred label in the given
            /// column, bound to the given path on the row data.
            /// </summary>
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

            /// <summary>
            /// Binds to the source element's Width and passes it through CellFitWidthConverter. The
            /// result is a width request, not the raw width.
            /// </summary>
            private Binding CreateWidthBinding(object source)
            {
                return new Binding("Width", converter: GetResource<IValueConverter>("CellFitWidthConverter"), source: source);
            }

            /// <summary>
            /// Each call creates a new Binding object; a Binding instance cannot be applied to
            /// several targets.
            /// </summary>
            private Binding CreateNotReadOnlyBinding()
            {
                return new Binding("IsReadOnly", converter: GetResource<IValueConverter>("Not"), source: CreateViewModelSource());
            }

            /// <summary>
            /// FindAncestorBindingContext walks up the visual tree to the first ancestor whose
            /// BindingContext is a ServiceEditFormViewModel. Until the row is attached under such
            /// an ancestor, these bindings have no source.
            /// </summary>
            private static RelativeBindingSource CreateViewModelSource()
            {
                return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ServiceEditFormViewModel));
            }

            /// <summary>
            /// Prefers the owning view's resources and falls back to the application dictionary. A
            /// missing key in both throws, and a value of another type fails the cast. Value types
            /// such as double must be stored as exactly that type to unbox.
            /// </summary>
            private T GetResource<T>(string key)
            {
                object value;
                // Unlike the outer helpers, this does not check root.Resources for null before
                // calling TryGetValue.
                if (!root.Resources.TryGetValue(key, out value))
                    value = Application.Current.Resources[key];
                return (T)value;
            }
        }

        /// <summary>
        /// Builds one employee block: a header row with the employee's number, name and total
        /// hours, a delete swipe item and an add button, followed by a vertical list of that
        /// employee's report items. The local functions below create fresh bindings and lookups for
        /// each use.
        /// </summary>
        internal object LoadDataTemplate()
        {
            // Uses the view's dictionary first and otherwise the application one. This lambda does
            // not guard against a null Resources.
            object Resource(string key) =>
                Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

            RelativeBindingSource ViewModelSource() =>
                new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ServiceEditFormViewModel));

            Binding NotReadOnlyBinding() =>
                new Binding("IsReadOnly", converter: (IValueConverter)Resource("Not"), source: ViewModelSource());

            // Reads the Width of the stackLayoutEmployees member directly, where the nested
            // template class has to find it by name.
            Binding CellWidthBinding() =>
                new Binding("Width", converter: (IValueConverter)Resource("CellFitWidthConverter"), source: stackLayoutEmployees);

            // Spacing 0 keeps the header row and the report item rows flush against each other.
            var employeeLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            var absoluteLayout = new AbsoluteLayout();
            absoluteLayout.SetBinding(VisualElement.WidthRequestProperty, CellWidthBinding());

            var swipeView = new SwipeView();
            // Read-only reports disable swiping, so employees can only be deleted while the report
            // is editable.
            swipeView.SetBinding(VisualElement.IsEnabledProperty, NotReadOnlyBinding());
            AbsoluteLayout.SetLayoutBounds(swipeView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(swipeView, AbsoluteLayoutFlags.All);

            var deleteItem = new SwipeItem
            {
                BackgroundColor = (Color)Resource("ColorTextNegative"),
                IconImageSource = new FontImageSource
                {
                    Glyph = "\uF2ED",
                    Size = 18,
                    Color = (Color)Resource("ColorTextSecondary"),
                    FontFamily = (string)(OnPlatform<string>)Resource("fontAwesome5")
                }
            };
            deleteItem.SetBinding(MenuItem.IsEnabledProperty, NotReadOnlyBinding());
            // The parameter resolves to the SwipeItem's own BindingContext, so
            // DeleteEmployeeCommand receives the employee row's data.
            deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteEmployeeCommand", source: ViewModelSource()));
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext", source: RelativeBindingSource.Self));
            swipeView.RightItems = new SwipeItems { deleteItem };

            var grid = new Grid
            {
                ColumnSpacing = 6,
                Padding = new Thickness(18, 0, 8, 0),
                BackgroundColor = (Color)Resource("ColorAccentLighter"),
                ColumnDefinitions = new OnIdiom<ColumnDefinitionCollection>
                {
                    Tablet = (ColumnDefinitionCollection)Resource("ColumnsTabletDataEditor"),
                    Phone = (ColumnDefinitionCollection)Resource("ColumnsPhoneDataEditor")
                }
            };
            grid.SetBinding(VisualElement.WidthRequestProperty, CellWidthBinding());

            var invNoLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = (double)Resource("FontSizeDataEditor"),
                TextColor = (Color)Resource("ColorTextPrimary")
            };
            Grid.SetColumn(invNoLabel, 0);
            invNoLabel.SetBinding(Label.TextProperty, "InvNo");
            grid.Children.Add(invNoLabel);

            var nameLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = (double)Resource("FontSizeDataEditor"),
                TextColor = (Color)Resource("ColorTextPrimary")
            };
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, "Name");
            grid.Children.Add(nameLabel);

            // Empty BoxViews fill columns 2 and 4, so the total hours land in column 3 and the add
            // button in column 5 of the shared column layout.
            var firstSpacer = new BoxView();
            Grid.SetColumn(firstSpacer, 2);
            grid.Children.Add(firstSpacer);

            var totalHoursLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = (double)Resource("FontSizeDataEditor"),
                TextColor = (Color)Resource("ColorTextPrimary")
            };
            Grid.SetColumn(totalHoursLabel, 3);
            totalHoursLabel.SetBinding(Label.TextProperty, "TotalHours");
            grid.Children.Add(totalHoursLabel);

            var secondSpacer = new BoxView();
            Grid.SetColumn(secondSpacer, 4);
            grid.Children.Add(secondSpacer);

            // The FontAwesome glyph is drawn as text in a small square sized by
            // SizeButtonIconSmall and pushed to the column's end.
            var addLabel = new ExtendedLabel
            {
                Text = "\uF067",
                FontSize = 18,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = (double)Resource("SizeButtonIconSmall"),
                WidthRequest = (double)Resource("SizeButtonIconSmall"),
                FontFamily = (string)(OnPlatform<string>)Resource("fontAwesome5"),
                TextColor = (Color)Resource("ColorTextPrimaryLight")
            };
            Grid.SetColumn(addLabel, 5);
            addLabel.SetBinding(VisualElement.IsEnabledProperty, NotReadOnlyBinding());
            // Visibility follows the label's own IsEnabled, which itself follows the negated
            // IsReadOnly. The add button therefore disappears, not just greys out, on a read-only
            // report.
            addLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled", source: RelativeBindingSource.Self));
            // Tapping sends the employee row's BindingContext to the view model command, which
            // adds report data to that employee.
            addLabel.SetBinding(ExtendedLabel.TapCommandProperty, new Binding("AddEmployeeReportDataToEmployeeCommand", source: ViewModelSource()));
            addLabel.SetBinding(ExtendedLabel.TapCommandParameterProperty, new Binding("BindingContext", source: RelativeBindingSource.Self));
            addLabel.Effects.Add(new TransparentSelectableEffect
            {
                IsBorderless = true,
                Color = (Color)Resource("ColorEffectRipple")
            });
            grid.Children.Add(addLabel);

            swipeView.Content = grid;
            absoluteLayout.Children.Add(swipeView);
            employeeLayout.Children.Add(absoluteLayout);

            var reportItemsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(0)
            };
            // The nested list's items come from the employee's ReportItems. Each item gets its row
            // from the selector below, which is resolved from resources.
            reportItemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "ReportItems");
            // The cast fails if the resource under this key is not a DataTemplateSelector; a
            // missing key throws in the application lookup.
            BindableLayout.SetItemTemplateSelector(reportItemsLayout, (DataTemplateSelector)Resource("EmployeeReportItemDataTemplateSelector"));
            employeeLayout.Children.Add(reportItemsLayout);

            return employeeLayout;
        }

        /// <summary>
        /// Same lookup order as the nested class helper, but a null Resources on this view skips
        /// straight to the application dictionary.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// A new RelativeBindingSource on each call, pointing at the nearest ancestor whose
        /// BindingContext is a ServiceEditFormViewModel.
        /// </summary>
        private static RelativeBindingSource ViewModelSource()
        {
            return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ServiceEditFormViewModel));
        }

        /// <summary>
        /// Builds a material row and returns the SwipeView itself, with no AbsoluteLayout wrapper
        /// and no width binding. Columns show the inventory number, text, unit, an editable value
        /// and the price.
        /// </summary>
        private View CreateMaterialItemView()
        {
            var swipeView = new SwipeView();
            // IsEnabledProperty resolves to VisualElement.IsEnabledProperty, inherited through
            // ContentView; the same holds for BackgroundColorProperty further down.
            swipeView.SetBinding(IsEnabledProperty, new Binding("IsReadOnly", converter: GetResource<IValueConverter>("Not"), source: ViewModelSource()));
            // These attached bounds only take effect if the caller places the returned view in an
            // AbsoluteLayout.
            AbsoluteLayout.SetLayoutBounds(swipeView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(swipeView, AbsoluteLayoutFlags.All);

            var deleteItem = new SwipeItem();
            deleteItem.SetBinding(MenuItem.IsEnabledProperty, new Binding("IsReadOnly", converter: GetResource<IValueConverter>("Not"), source: ViewModelSource()));
            deleteItem.BackgroundColor = GetResource<Color>("ColorTextNegative");
            deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteMaterialCommand", source: ViewModelSource()));
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext", source: RelativeBindingSource.Self));
            deleteItem.IconImageSource = new FontImageSource
            {
                Glyph = "\uF2ED",
                Size = 18,
                Color = GetResource<Color>("ColorTextSecondary"),
                FontFamily = (string)GetResource<OnPlatform<string>>("fontAwesome5")
            };

            var swipeItems = new SwipeItems();
            swipeItems.Add(deleteItem);
            swipeView.RightItems = swipeItems;

            var grid = new Grid
            {
                ColumnSpacing = 6,
                Padding = new Thickness(18, 0, 8, 0)
            };
            // The column collection is picked for the current idiom when assigned to the grid,
            // just like the other rows, so material columns line up with report item columns.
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
            // Like the swipe bindings above, IsReadOnly is read from the report view model.
            valueEntry.SetBinding(IsEnabledProperty, new Binding("IsReadOnly", converter: GetResource<IValueConverter>("Not"), source: ViewModelSource()));
            valueEntry.Keyboard = Keyboard.Numeric;
            valueEntry.FontSize = GetResource<double>("FontSizeDataEditor");
            valueEntry.SetBinding(Entry.TextProperty, "ValueStr");
            // The material value entry shares the view's focus, unfocus and completion handlers
            // with the report item entries.
            valueEntry.Focused += Handle_EntryFocused;
            valueEntry.Unfocused += Handle_EntryUnfocused;
            valueEntry.Completed += Handle_EntryCompleted;
            valueEntry.TextColor = GetResource<Color>("ColorTextPrimary");
            valueEntry.SetValue(ExtendedEntry.HasUnderlineProperty, true);
            valueEntry.SetValue(ExtendedEntry.ButtonProperty, ExtendedEntry.ExtendedEntryButton.None);
            valueEntry.SetBinding(BackgroundColorProperty, new Binding("HasParsingError", converter: GetResource<IValueConverter>("ParsingFlagToColor")));
            valueEntry.TintColor = GetResource<Color>("ColorPrimary");
            grid.Children.Add(valueEntry);

            // Disabled so it renders in the disabled style; it has no input role.
            var priceLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                IsEnabled = false
            };
            Grid.SetColumn(priceLabel, 4);
            Grid.SetColumnSpan(priceLabel, 2);
            // Binds the row data's Preis property across columns 4 and 5, matching the position of
            // the result label in report item rows.
            priceLabel.SetBinding(Label.TextProperty, "Preis");
            priceLabel.FontSize = GetResource<double>("FontSizeDataEditor");
            priceLabel.TextColor = GetResource<Color>("ColorTextPrimaryLight");
            grid.Children.Add(priceLabel);

            swipeView.Content = grid;
            return swipeView;
        }

		/// <summary>
		/// Builds a reduced report item row: Id, Text and Unit labels plus a value entry placed
		/// directly in column 3, without the time icon, tap area or result column of the nested
		/// template class.
		/// </summary>
		private View LoadReportItemTemplate()
		{
			// One relative source object is created here and shared by every view model binding in
			// this row, unlike the helpers that make a new source per binding.
			var viewModelSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ServiceEditFormViewModel));

			var deleteItem = new SwipeItem
			{
				BackgroundColor = FindResource<Color>("ColorTextNegative"),
				IconImageSource = new FontImageSource
				{
					Glyph = "\uF2ED",
					Size = 18d,
					Color = FindResource<Color>("ColorTextSecondary"),
					FontFamily = (string)FindResource<OnPlatform<string>>("fontAwesome5")
				}
			};
			deleteItem.SetBinding(MenuItem.IsEnabledProperty, CreateNotReadOnlyBinding(viewModelSource));
			deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteReportItemDataCommand", source: viewModelSource));
			deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext", source: RelativeBindingSource.Self));

			var grid = new Grid
			{
				ColumnSpacing = 6d,
				Padding = new Thickness(18d, 0d, 8d, 0d),
				ColumnDefinitions = new OnIdiom<ColumnDefinitionCollection>
				{
					Tablet = FindResource<ColumnDefinitionCollection>("ColumnsTabletDataEditor"),
					Phone = FindResource<ColumnDefinitionCollection>("ColumnsPhoneDataEditor")
				}
			};
			// Like the outer layout and the swipe view, the grid requests the converted width of
			// stackLayoutEmployees.
			grid.SetBinding(VisualElement.WidthRequestProperty, CreateCellWidthBinding());

			grid.Children.Add(CreateDataEditorLabel(0, "Id"));
			grid.Children.Add(CreateDataEditorLabel(1, "Text"));
			grid.Children.Add(CreateDataEditorLabel(2, "Unit"));

			var valueEntry = new ExtendedEntry
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End,
				Keyboard = Keyboard.Numeric,
				FontSize = FindResource<double>("FontSizeDataEditor"),
				TextColor = FindResource<Color>("ColorTextPrimary"),
				TintColor = FindResource<Color>("ColorPrimary")
			};
			// The entry sits directly in grid column 3 and is always visible, with its enabled
			// state tied to the report's read-only flag.
			Grid.SetColumn(valueEntry, 3);
			valueEntry.SetBinding(VisualElement.IsEnabledProperty, CreateNotReadOnlyBinding(viewModelSource));
			valueEntry.SetBinding(Entry.TextProperty, "ValueStr");
			valueEntry.SetBinding(VisualElement.BackgroundColorProperty, new Binding("HasParsingError", converter: FindResource<IValueConverter>("ParsingFlagToColor")));
			valueEntry.SetValue(ExtendedEntry.HasUnderlineProperty, true);
			valueEntry.SetValue(ExtendedEntry.ButtonProperty, ExtendedEntry.ExtendedEntryButton.None);
			valueEntry.Focused += Handle_EntryFocused;
			valueEntry.Unfocused += Handle_EntryUnfocused;
			valueEntry.Completed += Handle_EntryCompleted;
			grid.Children.Add(valueEntry);

			// Swipe items and content are set in the initializer, before the layout attachments
			// and bindings that follow.
			var swipeView = new SwipeView
			{
				RightItems = new SwipeItems { deleteItem },
				Content = grid
			};
			AbsoluteLayout.SetLayoutBounds(swipeView, new Rectangle(0d, 0d, 1d, 1d));
			AbsoluteLayout.SetLayoutFlags(swipeView, AbsoluteLayoutFlags.All);
			// Width and enabled state are bound after construction. Fill bounds (0, 0, 1, 1) with
			// AbsoluteLayoutFlags.All still let it stretch across the wrapping layout.
			swipeView.SetBinding(VisualElement.WidthRequestProperty, CreateCellWidthBinding());
			swipeView.SetBinding(VisualElement.IsEnabledProperty, CreateNotReadOnlyBinding(viewModelSource));

			var layout = new AbsoluteLayout();
			layout.SetBinding(VisualElement.WidthRequestProperty, CreateCellWidthBinding());
			layout.Children.Add(swipeView);
			return layout;
		}

		/// <summary>
		/// Label builder matching the nested template's: centred text in the given column, bound to
		/// the given path on the row data.
		/// </summary>
		private Label CreateDataEditorLabel(int column, string path)
		{
			var label = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = FindResource<double>("FontSizeDataEditor"),
				TextColor = FindResource<Color>("ColorTextPrimary")
			};
			Grid.SetColumn(label, column);
			label.SetBinding(Label.TextProperty, path);
			return label;
		}

		/// <summary>
		/// Width of stackLayoutEmployees passed through CellFitWidthConverter; a fresh Binding is
		/// returned each time because each target needs its own.
		/// </summary>
		private Binding CreateCellWidthBinding()
		{
			return new Binding("Width", converter: FindResource<IValueConverter>("CellFitWidthConverter"), source: stackLayoutEmployees);
		}

		/// <summary>
		/// Takes the caller's relative source, so several bindings in one row can share a single
		/// ancestor lookup object.
		/// </summary>
		private Binding CreateNotReadOnlyBinding(RelativeBindingSource viewModelSource)
		{
			return new Binding("IsReadOnly", converter: FindResource<IValueConverter>("Not"), source: viewModelSource);
		}

		/// <summary>
		/// The same lookup as GetResource: this view's dictionary when present, else the
		/// application's. An absent key throws and a mismatched type fails the cast.
		/// </summary>
		private T FindResource<T>(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (T)value;
			return (T)Application.Current.Resources[key];
		}
    }
}
