/*
 * Builds the machine list screen in code: two full-size layers in an AbsoluteLayout, a placeholder
 * grid shown while the bound Machines collection is empty and a content grid with a search bar, a
 * one-unit separator and a RadListView over Machines. IsBusy chooses between the loading and empty
 * texts, disables the search bar and drives the pull-to-refresh indicator, whose request runs the
 * bound RefreshCommand. Filtering goes through a delegate filter bound to FilterFunction. Group
 * headers and item cells are built lazily by the two template factories, which read resources
 * through the lookup helpers.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView.Commands;
using Telerik.XamarinForms.Common;
using PelnoRio.UI.Effects;
using PelnoRio.UI.ValueConverters;

namespace PelnoRio.UI.Pages.Machines
{
    /// <summary>
    /// This represents the view for ListView
    /// </summary>
	public partial class MachinesListView : ContentView
	{
		/// <summary>
		/// Used as the binding source in item cells, so LevelDepth is read from this view rather
		/// than from each item.
		/// </summary>
		private MachinesListView Root;
		private RadListView listView;

		/// <summary>
		/// Resources must be assigned before the first FindResource call, because the placeholder's
		/// visibility converter is one of the local keys.
		/// </summary>
		private void InitializeComponent()
		{
			Root = this;
			listView = new RadListView();

			var resources = new ResourceDictionary();
			var sizeLevelOffset = new GridLength(8);
			resources.Add("SourceToFormVisiblity", new EnumerableTemplatedConverter<bool> { Empty = true, NotEmpty = false });
			resources.Add("SizeLevelOffset", sizeLevelOffset);
			resources.Add("LevelToColumnSize", new TelerikLevelToGriLengthConverter { Step = sizeLevelOffset });

			var sizeColumnLeft = new OnPlatform<GridLength>();
			sizeColumnLeft.Platforms.Add(new On { Platform = new List<string> { Device.iOS }, Value = new GridLength(36) });
			sizeColumnLeft.Platforms.Add(new On { Platform = new List<string> { Device.Android }, Value = new GridLength(56) });
			resources.Add("SizeColumnLeft", sizeColumnLeft);

			var marginDefaultLeft = new OnPlatform<Thickness>();
			marginDefaultLeft.Platforms.Add(new On { Platform = new List<string> { Device.iOS }, Value = new Thickness(8, 0, 0, 0) });
			marginDefaultLeft.Platforms.Add(new On { Platform = new List<string> { Device.Android }, Value = new Thickness(8, 0, 0, 0) });
			resources.Add("MarginDefaultLeft", marginDefaultLeft);
			Resources = resources;

			var rootLayout = new AbsoluteLayout { Padding = new Thickness(0) };

			// Placeholder shown while loading or when the list is empty
			var stateGrid = new Grid();
			AbsoluteLayout.SetLayoutFlags(stateGrid, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(stateGrid, new Rectangle(0, 0, 1, 1));
			stateGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Machines", converter: FindResource<IValueConverter>("SourceToFormVisiblity")));
			stateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			stateGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			stateGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var iconLabel = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.End,
				TextColor = FindResource<Color>("ColorTextPrimaryLight"),
				FontFamily = (string)FindResource<OnPlatform<string>>("fontAwesome5"),
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				Text = "\uF5E4"
			};
			Grid.SetColumn(iconLabel, 0);
			Grid.SetRow(iconLabel, 0);
			stateGrid.Children.Add(iconLabel);

			var loadingLabel = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start,
				TextColor = FindResource<Color>("ColorTextPrimaryLight"),
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
			};
			Grid.SetColumn(loadingLabel, 0);
			Grid.SetRow(loadingLabel, 1);
			loadingLabel.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
			loadingLabel.SetBinding(Label.TextProperty, "Resources[MachinesPageLabelLoading]");
			stateGrid.Children.Add(loadingLabel);

			var emptyLabel = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start,
				TextColor = FindResource<Color>("ColorTextPrimaryLight"),
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
			};
			Grid.SetColumn(emptyLabel, 0);
			Grid.SetRow(emptyLabel, 1);
			emptyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: FindResource<IValueConverter>("Not")));
			emptyLabel.SetBinding(Label.TextProperty, "Resources[MachinesPageLabelListEmpty]");
			stateGrid.Children.Add(emptyLabel);

			rootLayout.Children.Add(stateGrid);

			// Search bar and machine list
			var contentGrid = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				Padding = new Thickness(0)
			};
			AbsoluteLayout.SetLayoutFlags(contentGrid, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(contentGrid, new Rectangle(0, 0, 1, 1));
			contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
			contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var searchBar = new SearchBar
			{
				HeightRequest = FindResource<double>("SizeToolbarLarge"),
				TextColor = FindResource<Color>("ColorTextPrimary")
			};
			Grid.SetRow(searchBar, 0);
			Grid.SetColumn(searchBar, 0);
			searchBar.SetBinding(SearchBar.PlaceholderProperty, "Resources[MachinesPagePlaceholderFilter]");
			searchBar.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsBusy", converter: FindResource<IValueConverter>("Not")));
			searchBar.SetBinding(SearchBar.TextProperty, "FilterText");
			searchBar.Effects.Add(new NoBordersEffect());
			searchBar.Effects.Add(new SearchBarColorEffect { BackgroundColor = Color.Transparent });
			contentGrid.Children.Add(searchBar);

			var separator = new BoxView { Color = FindResource<Color>("ColorEffectBorder") };
			Grid.SetRow(separator, 1);
			Grid.SetColumn(separator, 0);
			contentGrid.Children.Add(separator);

			Grid.SetRow(listView, 2);
			Grid.SetColumn(listView, 0);
			listView.SetBinding(RadListView.ItemsSourceProperty, "Machines");
			listView.IsPullToRefreshEnabled = true;
			listView.SetBinding(RadListView.IsPullToRefreshActiveProperty, "IsBusy");
			listView.SelectionGesture = SelectionGesture.Tap;
			listView.SelectionChanged += Handle_SelectionChanged;
			listView.Effects.Add(new RadListViewColorEffect
			{
				BackgroundColor = FindResource<Color>("ColorBackgroundLight"),
				IndicatorColor = FindResource<Color>("ColorAccent")
			});

			var refreshCommand = new ListViewUserCommand { Id = CommandId.PullToRefreshRequested };
			refreshCommand.SetBinding(ListViewUserCommand.CommandProperty, "RefreshCommand");
			listView.Commands.Add(refreshCommand);

			var filterDescriptor = new DelegateFilterDescriptor();
			filterDescriptor.PropertyChanged += Handle_FilterDescriptorPropertyChanged;
			filterDescriptor.SetBinding(DelegateFilterDescriptor.FilterProperty, "FilterFunction");
			listView.FilterDescriptors.Add(filterDescriptor);

			listView.GroupHeaderTemplate = new DataTemplate(CreateGroupHeaderTemplate);
			listView.GroupHeaderStyle = new ListViewGroupStyle
			{
				BackgroundColor = FindResource<Color>("ColorEffectBorderLight")
			};
			listView.SelectedItemStyle = new ListViewItemStyle
			{
				BackgroundColor = FindResource<Color>("ColorAccentTransparent"),
				TextCellTextColor = FindResource<Color>("ColorTextPrimary"),
				BorderColor = FindResource<Color>("ColorAccent"),
				BorderLocation = Location.All,
				BorderWidth = 3
			};
			listView.ItemTemplate = new DataTemplate(LoadDataTemplate);
			contentGrid.Children.Add(listView);

			rootLayout.Children.Add(contentGrid);

			Content = rootLayout;
		}

		/// <summary>
		/// Looks in this view's own dictionary first, then in the application's; the cast throws if
		/// the stored value is of another type.
		/// </summary>
		private T FindResource<T>(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
			{
				return (T)value;
			}
			return (T)Application.Current.Resources[key];
		}

        /// <summary>
        /// Untyped form of the lookup, used by the group header template, which casts each result
        /// itself.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Three columns: an indent sized from the group's Level by the converter with an 8-unit
        /// step, a platform-sized glyph column (36 on iOS, 56 on Android) and the title.
        /// </summary>
        private Grid CreateGroupHeaderTemplate()
        {
            var grid = new Grid { ColumnSpacing = 0 };

            var levelColumn = new ColumnDefinition();
            levelColumn.SetBinding(ColumnDefinition.WidthProperty,
                new Binding("Level", converter: (IValueConverter)FindResource("LevelToColumnSize")));
            grid.ColumnDefinitions.Add(levelColumn);
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)(OnPlatform<GridLength>)FindResource("SizeColumnLeft") });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)FindResource("SizeToolbar") });

            var expanderLabel = new Label
            {
                Text = "\uF0DA",
                TextColor = (Color)FindResource("ColorTextPrimaryLight"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontFamily = (string)(OnPlatform<string>)FindResource("fontAwesome5"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = (Thickness)(OnPlatform<Thickness>)FindResource("MarginDefaultLeft")
            };
            Grid.SetColumn(expanderLabel, 1);
            // The Value is the string "True", so it must match the bound IsExpanded value as the
            // trigger compares it.
            var expandedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsExpanded"),
                Value = "True"
            };
            expandedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF0D7" });
            expanderLabel.Triggers.Add(expandedTrigger);
            grid.Children.Add(expanderLabel);

            var titleLabel = new Label
            {
                TextColor = (Color)FindResource("ColorPrimary"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(titleLabel, 2);
            // Binds to the group object itself, so its own text becomes the title.
            titleLabel.SetBinding(Label.TextProperty, new Binding("."));
            grid.Children.Add(titleLabel);

            return grid;
        }

		private object LoadDataTemplate()
		{
			// Gives the margin column 16 units when LevelDepth equals its default and the
			// platform's left column width otherwise.
			var levelDepthToColumnMargin = new ObjectDefaultTemplatedConverter<GridLength>
			{
				Default = new GridLength(16),
				NonDefault = (GridLength)(OnPlatform<GridLength>)FindStaticResource("SizeColumnLeft")
			};

			var grid = new Grid
			{
				ColumnSpacing = 0,
				Padding = new Thickness(0, 8)
			};
			grid.Resources = new ResourceDictionary
			{
				{ "LevelDepthToColumnMargin", levelDepthToColumnMargin }
			};

			var levelColumn = new ColumnDefinition();
			levelColumn.SetBinding(ColumnDefinition.WidthProperty,
				new Binding("LevelDepth", converter: (IValueConverter)FindStaticResource("LevelToColumnSize"), source: Root));
			grid.ColumnDefinitions.Add(levelColumn);

			var marginColumn = new ColumnDefinition();
			marginColumn.SetBinding(ColumnDefinition.WidthProperty,
				new Binding("LevelDepth", converter: levelDepthToColumnMargin, source: Root));
			grid.ColumnDefinitions.Add(marginColumn);

			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var label = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				TextColor = (Color)FindStaticResource("ColorTextPrimary"),
				VerticalTextAlignment = TextAlignment.Center
			};
			Grid.SetColumn(label, 2);
			// Only the item's AllText is shown, cut at the end when too long.
			label.SetBinding(Label.TextProperty, new Binding("AllText"));
			grid.Children.Add(label);

			var templateCell = new ListViewTemplateCell
			{
				View = grid
			};
			return templateCell;
		}

		/// <summary>
		/// Walks from this view up through its parents and returns the first VisualElement entry
		/// for the key, then the application's, else null; callers unbox or cast the result, so a
		/// missing value-type key throws there.
		/// </summary>
		private object FindStaticResource(string key)
		{
			for (Element element = this; element != null; element = element.Parent)
			{
				if (element is VisualElement visual && visual.Resources != null && visual.Resources.TryGetValue(key, out var value))
					return value;
			}

			var application = Application.Current;
			if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out var appValue))
				return appValue;

			return null;
		}
	}
}
