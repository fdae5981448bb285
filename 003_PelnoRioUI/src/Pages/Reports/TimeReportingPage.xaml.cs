/*
 * Builds a time-reporting page in code and binds it to its view model. InitializeComponent creates
 * a four-row grid with a header, a one-unit line, the entry list and a total bar. It fills page
 * and list resource dictionaries with converters and two row templates, and registers the list and
 * the total bar by name. The list's item template comes from a converter on IsReadOnly. Editable
 * rows are built by CreateTimeReportItemView and its helpers, which route each tap or swipe to
 * view-model commands with the row's entry as parameter. OnSizeAllocated pads the total bar by the
 * device's safe-area insets on phones.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Seldenor.ModalPopup.MvvmCross;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.UI.Effects;
using PelnoRio.UI.ValueConverters;
using PelnoRio.UI.Views;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using UIModalPresentationStyle = Xamarin.Forms.PlatformConfiguration.iOSSpecific.UIModalPresentationStyle;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace PelnoRio.UI.Pages.Reports
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Preserve(AllMembers = true)]
    public partial class TimeReportingPage : MvxContentPage<TimeReportingViewModel>
    {
        /// <summary>
        /// Last size handled by OnSizeAllocated; both stay zero until the first positive
        /// allocation.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;

        /// <summary>
        /// Assigned in InitializeComponent; row commands bind through it, and GetResource searches
        /// its resources first.
        /// </summary>
        private CollectionView collectionView;
        private StackLayout stackLayoutTotal;

        public TimeReportingPage()
        {
            // Must run before any layout pass, since OnSizeAllocated writes to stackLayoutTotal.
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Non-positive sizes occur before real layout; they are not recorded, so the first
            // real size still updates the padding.
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            // Guard: if the size hasn't really changed, skip the padding update
            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            // With page safe-area handling turned off in InitializeComponent, the bar pads itself:
            // insets left 0, right 0, bottom 34 give padding (12, 12, 12, 46), while the top stays
            // 12.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                var safe = ViewModel.DeviceInfoAdapter.SafeAreaInsets;
                stackLayoutTotal.Padding = new Thickness(12 + safe.Left, 12, 12 + safe.Right, 12 + safe.Bottom);
            }

            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Steps run in order because later ones read earlier results: the page resources must
        /// exist before header dividers read MarginDivider and HeightDivider. FindResource skips
        /// the list dictionary, so keys such as Not, ColorAccent and fontAwesome5 must come from
        /// the application. When IsReadOnly is true, both selectors in the template converter hold
        /// only the read-only template. When false, the selector's Default is the editable
        /// template. Columns alternate 42-unit, star and one-unit divider widths, and header rows
        /// repeat them.
        /// </summary>
        private void InitializeComponent()
        {
            var grid = new Grid();
            var collection = new CollectionView();
            var totalLayout = new StackLayout();

            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("collectionView", collection);
            if (collection.StyleId == null)
                collection.StyleId = "collectionView";
            nameScope.RegisterName("stackLayoutTotal", totalLayout);
            if (totalLayout.StyleId == null)
                totalLayout.StyleId = "stackLayoutTotal";
            collectionView = collection;
            stackLayoutTotal = totalLayout;

            // Page resources
            var pageResources = new ResourceDictionary();
            Resources = pageResources;
            pageResources.Add("HeightDivider", 24d);
            pageResources.Add("MarginDivider", new Thickness(0d, 6d));

            // Collection resources
            var listResources = new ResourceDictionary();
            collection.Resources = listResources;
            listResources.Add("ErrorStatusToSymbol", new BooleanTemplatedConverter<string> { True = "\uF06A", False = "\uF058" });
            listResources.Add("ErrorStatusToColor", new BooleanTemplatedConverter<Color> { True = Color.Red, False = Color.Default });
            listResources.Add("ErrorStatusToFont", new BooleanTemplatedConverter<string>
            {
                True = (string)(OnPlatform<string>)FindResource("fontAwesome5"),
                False = (string)(OnPlatform<string>)FindResource("fontAwesome5Regular")
            });
            listResources.Add("TimeReportingBackgroundColorConverter", new TimeReportingColorConverter
            {
                Overlapping = Color.FromHex("#FF603C"),
                Foreign = Color.FromHex("#989AA2"),
                IsPause = Color.FromHex("#93EC93"),
                Default = Color.Default
            });
            listResources.Add("TimeSpanToVisibility", new ObjectNullableTemplatedConverter<bool> { Null = false, NotNull = true });
            listResources.Add("TimeSpanToVisibilityReverted", new ObjectNullableTemplatedConverter<bool> { Null = true, NotNull = false });
            listResources.Add("StringToVisibility", new StringTemplatedConverter<bool> { EmptyString = false, NotEmptyString = true });
            listResources.Add("StringToVisibilityReverted", new StringTemplatedConverter<bool> { EmptyString = true, NotEmptyString = false });
            listResources.Add("TimeReportingTimeConverter", new TimeReportingTimeConverter());
            listResources.Add("TimeReportingWageTypeConverter", new TimeReportingWageTypeConverter());

            var itemReadOnlyTemplate = new DataTemplate(new TimeEntryTemplate { parentValues = new object[] { collection, this } }.LoadDataTemplate);
            listResources.Add("DataTemplateItemReadOnly", itemReadOnlyTemplate);
            var itemEditableTemplate = new DataTemplate(CreateTimeReportItemView);
            listResources.Add("DataTemplateItemEditable", itemEditableTemplate);

            var readOnlyToDataTemplate = new BooleanTemplatedConverter<DataTemplate>
            {
                True = new TimeReportingItemTemplateSelector
                {
                    Foreign = itemReadOnlyTemplate,
                    Default = itemReadOnlyTemplate
                },
                False = new TimeReportingItemTemplateSelector
                {
                    Foreign = itemReadOnlyTemplate,
                    Default = itemEditableTemplate
                }
            };
            listResources.Add("ReadOnlyToDataTemplateConverter", readOnlyToDataTemplate);

            // Page
            SetValue(iOSPage.UseSafeAreaProperty, false);
            SetValue(iOSPage.ModalPresentationStyleProperty, UIModalPresentationStyle.FormSheet);
            SetBinding(TitleProperty, new Binding("Resources[TimeReportingPageTitle]"));

            // Toolbar
            var deleteAllItem = new ExtendedToolbarItem();
            deleteAllItem.SetBinding(MenuItem.TextProperty, new Binding("Resources[TimeReportingPageToolbarDeleteAll]"));
            deleteAllItem.SetBinding(ExtendedToolbarItem.IsVisibleProperty, new Binding("IsReadOnly", converter: (IValueConverter)FindResource("Not")));
            deleteAllItem.SetBinding(MenuItem.CommandProperty, new Binding("DeleteAllCommand"));
            deleteAllItem.IconImageSource = (ImageSource)FindResource("ToolbarIconTrash");
            ToolbarItems.Add(deleteAllItem);

            var closeItem = new ExtendedToolbarItem();
            closeItem.SetBinding(MenuItem.TextProperty, new Binding("Resources[TimeReportingPageToolbarClose]"));
            closeItem.SetBinding(ExtendedToolbarItem.IsVisibleProperty, new Binding("IsReadOnly", converter: (IValueConverter)FindResource("Not")));
            closeItem.SetBinding(MenuItem.CommandProperty, new Binding("CloseCommand"));
            closeItem.IconImageSource = (ImageSource)FindResource("ToolbarIconCheck");
            ToolbarItems.Add(closeItem);

            // Grid
            grid.RowSpacing = 0d;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(42d) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Header: add button
            var addLabel = new ExtendedLabel
            {
                Margin = new Thickness(6d, 0d, 0d, 0d),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "\uF055",
                TextColor = (Color)FindResource("ColorAccent"),
                FontFamily = (string)(OnPlatform<string>)FindResource("fontAwesome5")
            };
            Grid.SetRow(addLabel, 0);
            Grid.SetColumn(addLabel, 0);
            addLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: (IValueConverter)FindResource("Not")));
            addLabel.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsReadOnly", converter: (IValueConverter)FindResource("Not")));
            addLabel.SetBinding(ExtendedLabel.TapCommandProperty, new Binding("AddNewCommand"));
            addLabel.Effects.Add(new TransparentSelectableEffect
            {
                IsBorderless = true,
                Color = (Color)FindResource("ColorEffectRipple")
            });
            grid.Children.Add(addLabel);

            // Header: columns
            grid.Children.Add(CreateHeaderDivider(1));
            grid.Children.Add(CreateHeaderLabel(2, "Resources[TimeReportingPageLabelTimeFrom]"));
            grid.Children.Add(CreateHeaderDivider(3));
            grid.Children.Add(CreateHeaderLabel(4, "Resources[TimeReportingPageLabelTimeTo]"));
            grid.Children.Add(CreateHeaderDivider(5));
            grid.Children.Add(CreateHeaderLabel(6, "Resources[TimeReportingPageLabelWageType]"));
            grid.Children.Add(CreateHeaderDivider(7));
            var durationLabel = CreateHeaderLabel(8, "Resources[TimeReportingPageLabelDuration]");
            durationLabel.Margin = new Thickness(0d, 0d, 6d, 0d);
            grid.Children.Add(durationLabel);

            var headerLine = new BoxView
            {
                Margin = new Thickness(6d, 0d),
                HeightRequest = 1d,
                Color = (Color)FindResource("ColorEffectBorder")
            };
            Grid.SetRow(headerLine, 1);
            Grid.SetColumn(headerLine, 0);
            Grid.SetColumnSpan(headerLine, 9);
            grid.Children.Add(headerLine);

            // Items
            Grid.SetRow(collection, 2);
            Grid.SetColumn(collection, 0);
            Grid.SetColumnSpan(collection, 9);
            collection.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Items"));
            collection.SetBinding(ItemsView.ItemTemplateProperty, new Binding("IsReadOnly", converter: readOnlyToDataTemplate));

            // Empty view
            var emptyView = new AbsoluteLayout();

            var busyLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutFlags(busyLayout, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(busyLayout, new Rectangle(0d, 0.5, 1d, -1d));
            busyLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            busyLayout.Children.Add(new ActivityIndicator
            {
                Color = (Color)FindResource("ColorAccent"),
                IsRunning = true,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            });
            var loadingLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            loadingLabel.SetBinding(Label.TextProperty, new Binding("Resources[WageTypePickerPageLabelLoading]"));
            busyLayout.Children.Add(loadingLabel);
            emptyView.Children.Add(busyLayout);

            var idleLayout = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(idleLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(idleLayout, new Rectangle(0d, 0d, 1d, 1d));
            idleLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: (IValueConverter)FindResource("Not")));

            var readOnlyIcon = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "\uF022",
                FontSize = 40d,
                TextColor = (Color)FindResource("ColorTextPrimaryLight"),
                FontFamily = (string)(OnPlatform<string>)FindResource("fontAwesome5Regular")
            };
            AbsoluteLayout.SetLayoutFlags(readOnlyIcon, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(readOnlyIcon, new Rectangle(0d, 0d, 1d, 1d));
            readOnlyIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly"));
            idleLayout.Children.Add(readOnlyIcon);

            var addHintLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 24d
            };
            AbsoluteLayout.SetLayoutFlags(addHintLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(addHintLayout, new Rectangle(0d, 0d, 1d, 1d));
            addHintLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: (IValueConverter)FindResource("Not")));

            var tapPlusLabel = new Label
            {
                FontSize = 18d,
                VerticalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.End,
                HorizontalTextAlignment = TextAlignment.Center
            };
            tapPlusLabel.SetBinding(Label.TextProperty, new Binding("Resources[TimeReportingPageLabelTapPlusButton]"));
            addHintLayout.Children.Add(tapPlusLabel);

            var addButtonLabel = new ExtendedLabel
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "\uF055",
                FontSize = 40d,
                TextColor = (Color)FindResource("ColorAccent"),
                FontFamily = (string)(OnPlatform<string>)FindResource("fontAwesome5")
            };
            addButtonLabel.SetBinding(ExtendedLabel.TapCommandProperty, new Binding("AddNewCommand"));
            addButtonLabel.Effects.Add(new TransparentSelectableEffect
            {
                IsBorderless = true,
                Color = (Color)FindResource("ColorEffectRipple")
            });
            addHintLayout.Children.Add(addButtonLabel);

            idleLayout.Children.Add(addHintLayout);
            emptyView.Children.Add(idleLayout);
            collection.EmptyView = emptyView;
            grid.Children.Add(collection);

            // Total
            Grid.SetRow(totalLayout, 3);
            Grid.SetColumn(totalLayout, 0);
            Grid.SetColumnSpan(totalLayout, 9);
            totalLayout.Padding = new Thickness(12d);
            totalLayout.BackgroundColor = (Color)FindResource("ColorPrimary");

            var totalLabel = new Label
            {
                FontSize = 14d,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = (Color)FindResource("ColorTextSecondary")
            };
            var totalText = new FormattedString();
            var totalCaption = new Span();
            totalCaption.SetBinding(Span.TextProperty, new Binding("Resources[TimeReportingPageLabelTotal]"));
            totalText.Spans.Add(totalCaption);
            totalText.Spans.Add(new Span { Text = ": " });
            var totalValue = new Span
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18d
            };
            totalValue.SetBinding(Span.TextProperty, new Binding("TotalStr"));
            totalText.Spans.Add(totalValue);
            totalLabel.FormattedText = totalText;
            totalLayout.Children.Add(totalLabel);
            grid.Children.Add(totalLayout);

            Content = grid;
        }

        /// <summary>
        /// Places a divider in header row 0 of the given column; its values come from the page
        /// resources.
        /// </summary>
        private BoxView CreateHeaderDivider(int column)
        {
            var divider = new BoxView
            {
                Margin = (Thickness)FindResource("MarginDivider"),
                HeightRequest = (double)FindResource("HeightDivider"),
                Color = (Color)FindResource("ColorEffectBorder")
            };
            Grid.SetRow(divider, 0);
            Grid.SetColumn(divider, column);
            return divider;
        }

        /// <summary>
        /// Header cell whose text binds to a view-model path, such as a localized Resources entry.
        /// </summary>
        private Label CreateHeaderLabel(int column, string textPath)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            label.SetBinding(Label.TextProperty, new Binding(textPath));
            return label;
        }

        /// <summary>
        /// Searches the page resources, then the application. A key missing from both makes the
        /// application dictionary indexer throw, and a mismatched cast at the caller also throws.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Called by the editable DataTemplate for each realized row, so BindingContext here is one
        /// time entry. Commands bind with collectionView as source, so "BindingContext.X" reaches
        /// the page view model, while "." passes the entry itself.
        /// </summary>
        private View CreateTimeReportItemView()
        {
            var swipeView = new SwipeView();

            var deleteItem = new SwipeItem
            {
                IconImageSource = GetResource<ImageSource>("ToolbarIconTrash"),
                BackgroundColor = Color.Red
            };
            // Swiping the row reveals a red delete item that sends this entry to
            // DeleteItemCommand.
            deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.DeleteItemCommand", source: collectionView));
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
            swipeView.RightItems.Add(deleteItem);

            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(42) },
                    new ColumnDefinition { Width = new GridLength(1) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(1) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(1) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(1) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            // The row color is derived from three entry values at once; the list converter maps
            // them to its Overlapping, Foreign, IsPause or Default color.
            var backgroundBinding = new MultiBinding
            {
                Converter = GetResource<IMultiValueConverter>("TimeReportingBackgroundColorConverter"),
                Bindings =
                {
                    new Binding("IsForeign"),
                    new Binding("OverlappingItem"),
                    new Binding("IsPause")
                }
            };
            grid.SetBinding(VisualElement.BackgroundColorProperty, backgroundBinding);

            var errorLabel = new ExtendedLabel
            {
                Margin = new Thickness(6, 0, 0, 0),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            errorLabel.SetBinding(Label.TextProperty, new Binding("HasError", converter: GetResource<IValueConverter>("ErrorStatusToSymbol")));
            errorLabel.SetBinding(Label.TextColorProperty, new Binding("HasError", converter: GetResource<IValueConverter>("ErrorStatusToColor")));
            errorLabel.SetBinding(Label.FontFamilyProperty, new Binding("HasError", converter: GetResource<IValueConverter>("ErrorStatusToFont")));
            // Disabled when HasError is false, so the error glyph only responds to taps on entries
            // with an error.
            errorLabel.SetBinding(VisualElement.IsEnabledProperty, new Binding("HasError"));
            AddTapCommand(errorLabel, "BindingContext.ShowEntryErrorCommand");
            // Grid.Children.Add(view, column, row): the first star column is 2, with dividers at
            // 1, 3, 5 and 7.
            grid.Children.Add(errorLabel, 0, 0);

            grid.Children.Add(CreateDivider(), 1, 0);
            grid.Children.Add(CreateSelectableLabel("From", "TimeReportingTimeConverter", "BindingContext.SelectTimeFromCommand"), 2, 0);
            grid.Children.Add(CreateDivider(), 3, 0);
            grid.Children.Add(CreateSelectableLabel("To", "TimeReportingTimeConverter", "BindingContext.SelectTimeToCommand"), 4, 0);
            grid.Children.Add(CreateDivider(), 5, 0);
            grid.Children.Add(CreateSelectableLabel("WageTypeStr", "TimeReportingWageTypeConverter", "BindingContext.SelectWageTypeCommand"), 6, 0);
            grid.Children.Add(CreateDivider(), 7, 0);

            // Its right margin of 6 matches the header duration label, so the last columns align.
            var durationLabel = new Label
            {
                Margin = new Thickness(0, 0, 6, 0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
            durationLabel.SetBinding(Label.TextProperty, new Binding("DurationStr"));
            grid.Children.Add(durationLabel, 8, 0);

            swipeView.Content = grid;
            return swipeView;
        }

        /// <summary>
        /// Builds a tappable cell for one entry field. The converter must yield a FormattedString,
        /// since it feeds FormattedTextProperty.
        /// </summary>
        private ExtendedLabel CreateSelectableLabel(string path, string converterKey, string commandPath)
        {
            var label = new ExtendedLabel
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
            label.SetBinding(Label.FormattedTextProperty, new Binding(path, converter: GetResource<IValueConverter>(converterKey)));
            AddTapCommand(label, commandPath);
            return label;
        }

        /// <summary>
        /// Binds the tap to a page view-model command through collectionView and passes the row's
        /// entry. It also adds the borderless ripple effect.
        /// </summary>
        private void AddTapCommand(ExtendedLabel label, string commandPath)
        {
            label.SetBinding(ExtendedLabel.TapCommandProperty, new Binding(commandPath, source: collectionView));
            label.SetBinding(ExtendedLabel.TapCommandParameterProperty, new Binding("."));
            label.Effects.Add(new TransparentSelectableEffect
            {
                IsBorderless = true,
                Color = GetResource<Color>("ColorEffectRipple")
            });
        }

        /// <summary>
        /// Looks the same as the header divider but resolves through GetResource; the list
        /// dictionary lacks these keys, so the page values are used.
        /// </summary>
        private BoxView CreateDivider()
        {
            return new BoxView
            {
                Margin = GetResource<Thickness>("MarginDivider"),
                HeightRequest = GetResource<double>("HeightDivider"),
                Color = GetResource<Color>("ColorEffectBorder")
            };
        }

        /// <summary>
        /// Looks up the key in the list's resources (where the row converters are), then the page's
        /// own resources, then falls back to the application's resources, so a page entry overrides
        /// an app-wide one. A missing app key or a value of another type throws rather than
        /// returning a default.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (collectionView?.Resources != null && collectionView.Resources.TryGetValue(key, out var listValue))
                return (T)listValue;
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
