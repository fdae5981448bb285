/*
 * Builds a maintenance details panel in code and keeps its map in step with the bound view model.
 * The panel has a header with an initials badge and a title, then a pull-to-refresh scroll area
 * with details, a picture, documents, history and a GPS map, each shown only when its bound data
 * is present. The view watches the bound MaintenanceDetailsViewModel, and when TrackerViewModel
 * changes it puts one marker on the map and centres the camera there. Map updates wait until the
 * map reports its renderer, and they are repeated whenever the details width changes.
 */
using System;
using System.ComponentModel;
using FFImageLoading.Forms;
using MvvmCross;
using MvvmCross.Forms.Views;
using PelnoRio.Core.ViewModels.Maintenance;
using PelnoRio.Core.ViewModels.Trackers;
using PelnoRio.UI.Effects;
using PelnoRio.UI.Pages.Documents;
using PelnoRio.UI.Pages.History;
using PelnoRio.UI.Pages.Machines;
using PelnoRio.UI.ValueConverters;
using PelnoRio.UI.Views.GoogleMaps;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Maintenance
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class MaintenanceDetailsView : ContentView
    {
        #region Fields and Properties

        /// <summary>
        /// Starts false and is set once, when the map raises a "Renderer" property change; until
        /// then InvalidateMapIcon returns without touching the map.
        /// </summary>
        bool _isMapRendered;
        /// <summary>
        /// Holds the last positive width of the scroll view, so a SizeChanged that keeps the width
        /// (for example 360 then 360) does not rebuild the marker.
        /// </summary>
        double _lastDetailsWidth;

        MaintenanceDetailsViewModel _viewModel { get; set; }

        ScrollView scrollViewDetails;
        CachedImage cachedImagePicture;
        GoogleMapsView mapView;

        #endregion Fields and Properties

        #region Constructors

        public MaintenanceDetailsView()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region overrides

        /// <summary>
        /// Detaches from the previous view model first, so its changes stop reaching this view; the
        /// cast throws if the context is of another type.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= Handle_ViewModelPropertyChanged;
                _viewModel = null;
            }

            if (this.BindingContext != null)
            {
                _viewModel = (MaintenanceDetailsViewModel)this.BindingContext;
                _viewModel.PropertyChanged += Handle_ViewModelPropertyChanged;
            }

            base.OnBindingContextChanged();
        }

        void Handle_ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_viewModel.TrackerViewModel))
            {
                InvalidateMapIcon();
            }
        }

        void OnDetailsContainerSizeChanged(object sender, EventArgs e)
        {
            if (scrollViewDetails.Width <= 0)
                return;

            if (_lastDetailsWidth == scrollViewDetails.Width)
                return;

            _lastDetailsWidth = scrollViewDetails.Width;
            InvalidateMapIcon();
        }

        void MapView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Renderer")
            {
                _isMapRendered = true;
                InvalidateMapIcon();
            }
        }

        void InvalidateMapIcon()
        {
            if (!_isMapRendered)
            {
                return;
            }

            TrackerItemViewModel endpoint = this._viewModel?.TrackerViewModel;

            // Without a tracker the markers are cleared, but the camera stays where it was.
            if (endpoint == null)
            {
                this.mapView.Markers = null;
                return;
            }

            MapMarker marker = new MapMarker
            {
                Position = endpoint.Position,
                Title = endpoint.Name,
                Snippet = endpoint.Time,
                Icon = endpoint.MarkerIcon,
                SubIcon = endpoint.StatusIcon,
                Id = endpoint.Id
            };

            this.mapView.Markers = new MapMarker[]
            {
                marker
            };

            // Zooms to level 12 with the same request the centre button sends.
            this.mapView.OpenPosition(new CameraMoveRequest(endpoint.Position, 12f, true, 0d, 0d));
        }

        void Handle_InfoWindowTapped(object sender, MapMarker e)
        {
            if (this._viewModel.TrackerViewModel == null)
                return;

            bool isSelected = e.Id == this._viewModel.TrackerViewModel.Id;
        }

        void OnCenterMapButtonClicked(object sender, EventArgs e)
        {
            TrackerItemViewModel loc = this._viewModel.TrackerViewModel;

            // With no tracker there is no position to centre on.
            if (loc == null)
                return;

            this.mapView.OpenPosition(new CameraMoveRequest(loc.Position, 12f, true, 0d, 0d));
        }

        #endregion

        private static DataTemplate MachineDetailItemTemplate => new DataTemplate(() => new MachineDetailItemView());

        private static object GetApplicationResource(string key)
        {
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Creates the converters, resources and the whole visual tree, and assigns
        /// scrollViewDetails and mapView before their handlers are attached. The converters map
        /// null or empty values to false, so for example an empty Details list hides both the
        /// details label and the item list.
        /// </summary>
        private void InitializeComponent()
        {
            var colorToForms = new ColorToFormsConverter();
            var base64ToImageSource = new Base64ToImageSourceConverter();
            var enumerableToVisibility = new EnumerableTemplatedConverter<bool> { Empty = false, NotEmpty = true };
            var stringToVisibility = new StringTemplatedConverter<bool> { EmptyString = false, NotEmptyString = true };
            var nullableToVisibility = new ObjectNullableTemplatedConverter<bool> { Null = false, NotNull = true };

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("ColorToForms", colorToForms);
            resources.Add("Base64ToImageSource", base64ToImageSource);
            resources.Add("EnumerableToVisibility", enumerableToVisibility);
            resources.Add("StringToVisibility", stringToVisibility);
            resources.Add("NullableToVisibility", nullableToVisibility);
            resources.Add("LeftColumnWidth", new GridLength(136));

            var detailItemTemplate = MachineDetailItemTemplate;
            resources.Add("DataTemplateDetailItem", detailItemTemplate);

            var scrollViewMargins = new Thickness(16, 0);

            // Root grid
            var rootGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(0)
            };
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Header
            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 16,
                MinimumHeightRequest = (double)GetApplicationResource("SizeToolbarLarge"),
                Padding = new Thickness(16, 8)
            };
            Grid.SetColumn(header, 0);
            Grid.SetRow(header, 0);

            var initialsContainer = new AbsoluteLayout
            {
                HeightRequest = 48,
                WidthRequest = 48,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0)
            };
            Grid.SetColumn(initialsContainer, 0);

            var initialsBorder = new RadBorder
            {
                BorderColor = (Color)GetApplicationResource("ColorEffectBorder"),
                BorderThickness = new Thickness(1),
                CornerRadius = new Thickness(28)
            };
            AbsoluteLayout.SetLayoutFlags(initialsBorder, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(initialsBorder, new Rectangle(0.5, 0, 48, 48));
            initialsBorder.SetBinding(VisualElement.BackgroundColorProperty, new Binding("InitialsBackgroundColor", converter: colorToForms));

            var initialsLabel = new Label
            {
                FontSize = 24,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            initialsLabel.SetBinding(Label.TextProperty, "FirstLetter");
            initialsLabel.SetBinding(Label.TextColorProperty, new Binding("InitialsColor", converter: colorToForms));
            initialsBorder.Content = initialsLabel;
            initialsContainer.Children.Add(initialsBorder);
            header.Children.Add(initialsContainer);

            var titleLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = (Color)GetApplicationResource("ColorTextPrimary")
            };
            Grid.SetColumn(titleLabel, 1);
            var titleText = new FormattedString();
            var invNoSpan = new Span();
            invNoSpan.SetBinding(Span.TextProperty, "InvNo");
            titleText.Spans.Add(invNoSpan);
            titleText.Spans.Add(new Span { Text = " - " });
            var descriptionSpan = new Span();
            descriptionSpan.SetBinding(Span.TextProperty, "Description");
            titleText.Spans.Add(descriptionSpan);
            titleLabel.FormattedText = titleText;
            header.Children.Add(titleLabel);
            rootGrid.Children.Add(header);

            var headerSeparator = new BoxView
            {
                HeightRequest = 1,
                Color = (Color)GetApplicationResource("ColorEffectBorder")
            };
            Grid.SetColumn(headerSeparator, 0);
            Grid.SetRow(headerSeparator, 1);
            rootGrid.Children.Add(headerSeparator);

            // Content
            var refreshView = new RefreshView
            {
                RefreshColor = (Color)GetApplicationResource("ColorAccent")
            };
            Grid.SetColumn(refreshView, 0);
            Grid.SetRow(refreshView, 2);
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsBusy");
            refreshView.SetBinding(RefreshView.CommandProperty, "RefreshCommand");

            scrollViewDetails = new ScrollView
            {
                Padding = new Thickness(0),
                Orientation = ScrollOrientation.Vertical,
                StyleId = "scrollViewDetails"
            };
            scrollViewDetails.SizeChanged += OnDetailsContainerSizeChanged;
            scrollViewDetails.Resources = new ResourceDictionary
            {
                { "ScrollViewMargins", scrollViewMargins }
            };

            var detailsStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 12,
                Padding = new Thickness(0, 12)
            };

            var detailsLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = scrollViewMargins,
                TextColor = (Color)GetApplicationResource("ColorTextPrimaryLight")
            };
            detailsLabel.SetBinding(Label.TextProperty, "Resources[MaintenanceDetailsPageLabelDetails]");
            detailsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Details", converter: enumerableToVisibility));
            detailsStack.Children.Add(detailsLabel);

            cachedImagePicture = new CachedImage
            {
                IsOpaque = false,
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 240,
                HeightRequest = 140,
                Aspect = Aspect.AspectFill,
                Margin = scrollViewMargins,
                DownsampleToViewSize = true,
                StyleId = "cachedImagePicture"
            };
            cachedImagePicture.SetBinding(CachedImage.SourceProperty, new Binding("ImageBase64", converter: base64ToImageSource));
            cachedImagePicture.SetBinding(VisualElement.IsVisibleProperty, new Binding("ImageBase64", converter: nullableToVisibility));
            detailsStack.Children.Add(cachedImagePicture);

            var detailItems = new StackLayout
            {
                Spacing = 4,
                Padding = scrollViewMargins
            };
            detailItems.SetBinding(VisualElement.IsVisibleProperty, new Binding("Details", converter: enumerableToVisibility));
            detailItems.SetBinding(BindableLayout.ItemsSourceProperty, "Details");
            BindableLayout.SetItemTemplate(detailItems, detailItemTemplate);
            detailsStack.Children.Add(detailItems);

            // Documents
            var documentsSeparator = new BoxView
            {
                HeightRequest = 1,
                Color = (Color)GetApplicationResource("ColorEffectBorder")
            };
            documentsSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("DocumentsBrowserViewModel", converter: nullableToVisibility));
            detailsStack.Children.Add(documentsSeparator);

            var documentsHeader = new Grid
            {
                ColumnSpacing = 12,
                RowSpacing = 0,
                Margin = scrollViewMargins
            };
            documentsHeader.SetBinding(VisualElement.IsVisibleProperty, new Binding("DocumentsBrowserViewModel", converter: nullableToVisibility));
            documentsHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            documentsHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            documentsHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength((double)GetApplicationResource("SizeButtonIcon")) });

            var documentsLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = (Color)GetApplicationResource("ColorTextPrimaryLight")
            };
            Grid.SetRow(documentsLabel, 0);
            Grid.SetColumn(documentsLabel, 0);
            documentsLabel.SetBinding(Label.TextProperty, "Resources[MachinesPageLabelDocuments]");
            var openDocumentsTap = new TapGestureRecognizer();
            openDocumentsTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenDocumentsCommand");
            documentsLabel.GestureRecognizers.Add(openDocumentsTap);
            documentsHeader.Children.Add(documentsLabel);

            var documentsNavigationChain = new DocumentsBrowserNavigationChainView
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(documentsNavigationChain, 0);
            Grid.SetColumn(documentsNavigationChain, 1);
            documentsNavigationChain.SetBinding(BindableObject.BindingContextProperty, "DocumentsBrowserViewModel");
            documentsHeader.Children.Add(documentsNavigationChain);
            detailsStack.Children.Add(documentsHeader);

            var documentsBrowser = new DocumentsBrowserView
            {
                Margin = scrollViewMargins
            };
            documentsBrowser.SetBinding(VisualElement.IsVisibleProperty, new Binding(
                "DocumentsBrowserViewModel",
                converter: nullableToVisibility,
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MaintenanceDetailsViewModel))));
            documentsBrowser.SetBinding(BindableObject.BindingContextProperty, "DocumentsBrowserViewModel");
            detailsStack.Children.Add(documentsBrowser);

            // Maintenance history
            var historySeparator = new BoxView
            {
                HeightRequest = 1,
                Color = (Color)GetApplicationResource("ColorEffectBorder")
            };
            historySeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("HistoryViewModel", converter: enumerableToVisibility));
            detailsStack.Children.Add(historySeparator);

            var historyLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Color)GetApplicationResource("ColorTextPrimaryLight"),
                Margin = scrollViewMargins
            };
            historyLabel.SetBinding(Label.TextProperty, "Resources[MachinesPageLabelMaintenanceHistory]");
            historyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HistoryViewModel", converter: enumerableToVisibility));
            detailsStack.Children.Add(historyLabel);

            var maintenanceHistory = new MaintenanceHistoryView
            {
                Margin = scrollViewMargins
            };
            maintenanceHistory.SetBinding(BindableObject.BindingContextProperty, "HistoryViewModel");
            maintenanceHistory.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: enumerableToVisibility));
            detailsStack.Children.Add(maintenanceHistory);

            // GPS location
            var trackerSeparator = new BoxView
            {
                HeightRequest = 1,
                Color = (Color)GetApplicationResource("ColorEffectBorder")
            };
            trackerSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("TrackerViewModel", converter: nullableToVisibility));
            detailsStack.Children.Add(trackerSeparator);

            var gpsLocationLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = (Color)GetApplicationResource("ColorTextPrimaryLight"),
                Margin = scrollViewMargins
            };
            gpsLocationLabel.SetBinding(Label.TextProperty, "Resources[MachinesPageLabelGpsLocation]");
            gpsLocationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TrackerViewModel", converter: nullableToVisibility));
            detailsStack.Children.Add(gpsLocationLabel);

            var mapContainer = new AbsoluteLayout
            {
                HeightRequest = 200,
                Margin = scrollViewMargins
            };
            mapContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("TrackerViewModel", converter: nullableToVisibility));

            mapView = new GoogleMapsView
            {
                StyleId = "mapView"
            };
            AbsoluteLayout.SetLayoutFlags(mapView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mapView, new Rectangle(0, 0, 1, 1));
            mapView.PropertyChanged += MapView_PropertyChanged;
            mapView.SetBinding(GoogleMapsView.TwoLineInfoWindowTitleProperty, "Resources[MachinesPageLabelTrackerIs]");
            mapView.SetBinding(GoogleMapsView.TwoLineInfoWindowSnippetProperty, "Resources[MachinesPageLabelLastUpdatedIs]");
            mapView.SetBinding(GoogleMapsView.SingleLineInfoWindowTitleProperty, "Resources[MachinesPageLabelTrackerIs]");
            mapView.InfoWindowTapped += Handle_InfoWindowTapped;
            mapContainer.Children.Add(mapView);

            var centerMapButton = new Button
            {
                Margin = new Thickness(0),
                Text = "\uF05B",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                FontFamily = (string)(OnPlatform<string>)GetApplicationResource("fontAwesome5"),
                TextColor = (Color)GetApplicationResource("ColorPrimaryLight")
            };
            AbsoluteLayout.SetLayoutFlags(centerMapButton, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(centerMapButton, new Rectangle(1, 0, 48, 48));
            centerMapButton.Clicked += OnCenterMapButtonClicked;
            centerMapButton.Effects.Add(new TransparentSelectableEffect());
            mapContainer.Children.Add(centerMapButton);
            detailsStack.Children.Add(mapContainer);

            scrollViewDetails.Content = detailsStack;
            refreshView.Content = scrollViewDetails;
            rootGrid.Children.Add(refreshView);

            Content = rootGrid;
        }
    }
}
