using PelnoRio.UI.ValueConverters;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace PelnoRio.UI.Pages.Machines
{
	public partial class MachinesListView : ContentView
	{
		private object LoadDataTemplate()
		{
			// A default LevelDepth gives a fixed 16-unit margin; any other value uses the
			// SizeColumnLeft resource.
			var levelDepthToColumnMargin = new ObjectDefaultTemplatedConverter<GridLength>
			{
				Default = new GridLength(16),
				NonDefault = (GridLength)FindStaticResource("SizeColumnLeft")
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
			// Both width bindings take LevelDepth from Root, not from the row item, while the
			// label's AllText comes from the item.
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
			// Column 2 is the star column, which fills the space left after the two depth-driven
			// columns.
			Grid.SetColumn(label, 2);
			label.SetBinding(Label.TextProperty, new Binding("AllText"));
			grid.Children.Add(label);

			var templateCell = new ListViewTemplateCell
			{
				View = grid
			};
			return templateCell;
		}

		private object FindStaticResource(string key)
		{
			// Resources are searched from this view up through its parents, so the nearest
			// definition of a key wins, and the application dictionary is only consulted after
			// that. A missing key returns null, and the GridLength and Color casts would then
			// throw.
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
