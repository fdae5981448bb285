using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using PelnoRio.Core.ViewModels.Reports;
using PelnoRio.UI.Effects;
using PelnoRio.UI.ValueConverters;
using PelnoRio.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace PelnoRio.UI.Pages.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [Preserve(AllMembers = true)]
    public partial class TimeReportingPage : MvxContentPage<TimeReportingViewModel>
    {
        /// <summary>
        /// Builds the page in code. The page resources are assigned before any FindResource call
        /// reads HeightDivider or MarginDivider, so this order must hold.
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
                True = (string)FindResource("fontAwesome5"),
                False = (string)FindResource("fontAwesome5Regular")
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

            var itemReadOnlyTemplate = new DataTemplate(new ItemReadOnlyTemplateLoader { root = this }.LoadDataTemplate);
            listResources.Add("DataTemplateItemReadOnly", itemReadOnlyTemplate);
            var itemEditableTemplate = new DataTemplate(new ItemEditableTemplateLoader { root = this }.LoadDataTemplate);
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
                FontFamily = (string)FindResource("fontAwesome5")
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
                FontFamily = (string)FindResource("fontAwesome5Regular")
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
                FontFamily = (string)FindResource("fontAwesome5")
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
        /// Draws a vertical line in the header row between two data columns. It sits in one of the
        /// 1-unit-wide grid columns.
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
        /// Looks in the page's own dictionary first, then falls back to the application dictionary,
        /// whose indexer throws if the key is missing there too. Page keys therefore shadow
        /// application keys of the same name.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
