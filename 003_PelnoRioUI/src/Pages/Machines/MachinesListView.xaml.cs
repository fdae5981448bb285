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
		private MachinesListView Root;
		private RadListView listView;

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
				FontFamily = FindResource<string>("fontAwesome5"),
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

			listView.GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate);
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
			listView.ItemTemplate = new DataTemplate(LoadItemTemplate);
			contentGrid.Children.Add(listView);

			rootLayout.Children.Add(contentGrid);

			Content = rootLayout;
		}

		/// <summary>
		/// Looks in this view's own Resources first, then falls back to the application resources;
		/// a key missing from both throws rather than returning a default.
		/// </summary>
		private T FindResource<T>(string key)
		{
			object value;
			// Resources are assigned partway through InitializeComponent, so lookups made before
			// that go straight to the application resources.
			if (Resources != null && Resources.TryGetValue(key, out value))
			{
				return (T)value;
			}
			return (T)Application.Current.Resources[key];
		}
	}
}
