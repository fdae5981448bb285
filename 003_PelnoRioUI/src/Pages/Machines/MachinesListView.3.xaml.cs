using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross.Forms.Views;
using MvvmCross;

namespace PelnoRio.UI.Pages.Machines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
	public partial class MachinesListView : ContentView
	{
        public MachinesListView()
		{
			InitializeComponent ();
		}

        /// <summary>
        /// Resources on this view take precedence over application resources; a key found in
        /// neither makes the indexer on Application.Current.Resources throw.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds the header for one group: indent column, arrow column, and a star column for the
        /// title.
        /// </summary>
        private Grid CreateGroupHeaderTemplate()
        {
            var grid = new Grid { ColumnSpacing = 0 };

            var levelColumn = new ColumnDefinition();
            // The first column's width follows the group's Level through the LevelToColumnSize
            // converter, so deeper groups are indented further.
            levelColumn.SetBinding(ColumnDefinition.WidthProperty,
                new Binding("Level", converter: (IValueConverter)FindResource("LevelToColumnSize")));
            grid.ColumnDefinitions.Add(levelColumn);
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)FindResource("SizeColumnLeft") });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)FindResource("SizeToolbar") });

            var expanderLabel = new Label
            {
                Text = "\uF0DA",
                TextColor = (Color)FindResource("ColorTextPrimaryLight"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontFamily = (string)FindResource("fontAwesome5"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = (Thickness)FindResource("MarginDefaultLeft")
            };
            Grid.SetColumn(expanderLabel, 1);
            // The trigger swaps the collapsed arrow glyph for the expanded one while IsExpanded is
            // true; when it turns false the label reverts to the glyph set above.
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
            // The title binds to the whole binding context, so the header shows that object's
            // string form.
            titleLabel.SetBinding(Label.TextProperty, new Binding("."));
            grid.Children.Add(titleLabel);

            return grid;
        }
	}
}
