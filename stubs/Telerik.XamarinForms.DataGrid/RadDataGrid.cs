// Stand-in for Telerik UI for Xamarin (not served here): RadDataGrid and its columns and styles.
// RadDataGrid is a plain Forms view: a header row (each column's HeaderContentTemplate with the
// column as binding context, else its HeaderText), then the rows of ItemsSource (a DataTable or
// any list), grouped by the group descriptors under a header from GroupHeaderTemplate (binding
// context: Group.Key and IsExpanded; tapping it collapses or expands the group). A cell shows the
// row's value of the column's PropertyName, formatted by CellContentFormat and styled by the
// column's CellContentStyleSelector.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Telerik.XamarinForms.Common.Data;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataGrid
{
    public enum DataGridSelectionMode { None, Single, Multiple }
    public enum DataGridUserSortMode { None, Single, Multiple }
    public enum DataGridColumnSizeMode { Auto, Stretch, Fixed }

    public class DataGridStyle
    {
    }

    public class DataGridTextCellStyle : DataGridStyle
    {
        public Color TextColor { get; set; } = Color.Default;
        public FontAttributes FontAttributes { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
    }

    public class DataGridBorderStyle : DataGridStyle
    {
        public Color BorderColor { get; set; } = Color.Default;
        public Thickness BorderThickness { get; set; }
    }

    public class DataGridColumnHeaderStyle : DataGridStyle
    {
        public bool IsOptionsButtonVisible { get; set; } = true;
        public Color BackgroundColor { get; set; } = Color.Default;
        public Color BorderColor { get; set; } = Color.Default;
        public Thickness BorderThickness { get; set; }
    }

    public class DataGridGroupHeaderStyle : DataGridStyle
    {
        public Thickness ButtonMargin { get; set; }
        public string CollapseButtonText { get; set; }
        public string ExpandButtonText { get; set; }
        public Color BackgroundColor { get; set; } = Color.Default;
    }

    public class DataGridStyleSelector
    {
        public virtual DataGridStyle SelectStyle(object item, BindableObject container) => null;
    }

    /// <summary>
    /// SizeMode and HeaderStyle are never read in this stub, so each column only takes its label's
    /// width, unlike Telerik, where SizeMode sets it.
    /// </summary>
    public class DataGridColumn
    {
        public string Name { get; set; }
        public string HeaderText { get; set; }
        public DataGridColumnSizeMode SizeMode { get; set; }
        public DataGridColumnHeaderStyle HeaderStyle { get; set; }
        public DataTemplate HeaderContentTemplate { get; set; }
    }

    public class DataGridTextColumn : DataGridColumn
    {
        public string PropertyName { get; set; }
        public string CellContentFormat { get; set; }
        public DataGridBorderStyle CellDecorationStyle { get; set; }
        public DataGridStyleSelector CellContentStyleSelector { get; set; }
    }

    public class DataGridCellInfo
    {
        public DataGridCellInfo(object item, DataGridColumn column)
        {
            Item = item;
            Column = column;
        }

        public object Item { get; }
        public DataGridColumn Column { get; }
    }

    // The binding context of a group header.
    public class DataGridGroupHeaderContext
    {
        public DataGridGroupHeaderContext(object key, bool isExpanded)
        {
            Group = new GroupInfo { Key = key };
            IsExpanded = isExpanded;
        }

        public GroupInfo Group { get; }
        public bool IsExpanded { get; }

        public class GroupInfo
        {
            public object Key { get; set; }
        }
    }

    /// <summary>
    /// Unlike Telerik, this stub has no row virtualization, selection or user sorting. It rebuilds
    /// every row as plain views in a StackLayout on each Refresh, and nothing reads SelectionMode
    /// or UserSortMode.
    /// </summary>
    public class RadDataGrid : ContentView
    {
        /// <summary>
        /// Only a new ItemsSource redraws the rows. Changes inside the collection are not followed
        /// here, unlike Telerik, which tracks an observable source.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(RadDataGrid),
            propertyChanged: (grid, _, __) => ((RadDataGrid)grid).Refresh());

        private readonly StackLayout _rows = new StackLayout { Spacing = 0 };
        private readonly HashSet<object> _collapsedGroups = new HashSet<object>();

        public RadDataGrid()
        {
            Content = new ScrollView { Orientation = ScrollOrientation.Both, Content = _rows };
            Columns.CollectionChanged += (s, e) => Refresh();
            GroupDescriptors.CollectionChanged += (s, e) => Refresh();
        }

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        /// <summary>
        /// This is ignored here, so with no Columns the rows are empty, unlike Telerik, where it
        /// builds columns from the items' properties.
        /// </summary>
        public bool AutoGenerateColumns { get; set; }
        public DataGridSelectionMode SelectionMode { get; set; }
        public DataGridUserSortMode UserSortMode { get; set; }
        public DataTemplate GroupHeaderTemplate { get; set; }
        public DataGridGroupHeaderStyle GroupHeaderStyle { get; set; }
        public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();
        public ObservableCollection<GroupDescriptorBase> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptorBase>();

        private void Refresh()
        {
            _rows.Children.Clear();
            var source = ItemsSource is IListSource listSource ? listSource.GetList() : ItemsSource as IEnumerable;
            if (source == null)
                return;
            _rows.Children.Add(Row(Columns.Select(column =>
                Create(column.HeaderContentTemplate, column) ?? new Label { Text = column.HeaderText })));
            var items = source.Cast<object>().ToList();
            // Only the first group descriptor is used, so grouping here is one level deep, unlike
            // Telerik's nested groups.
            var descriptor = GroupDescriptors.FirstOrDefault();
            foreach (var group in descriptor == null ? items.GroupBy(item => (object)null) : items.GroupBy(descriptor.GetKey))
            {
                if (descriptor != null)
                {
                    var expanded = !_collapsedGroups.Contains(group.Key ?? string.Empty);
                    var header = Create(GroupHeaderTemplate, new DataGridGroupHeaderContext(group.Key, expanded)) ?? new Label { Text = $"{group.Key}" };
                    header.BackgroundColor = GroupHeaderStyle?.BackgroundColor ?? header.BackgroundColor;
                    header.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
                    {
                        if (!_collapsedGroups.Remove(group.Key ?? string.Empty))
                            _collapsedGroups.Add(group.Key ?? string.Empty);
                        Refresh();
                    }) });
                    _rows.Children.Add(header);
                    if (!expanded)
                        continue;
                }
                foreach (var item in group)
                    _rows.Children.Add(Row(Columns.Select(column => Cell(item, column))));
            }
        }

        private static View Row(IEnumerable<View> cells)
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
            foreach (var cell in cells)
                row.Children.Add(cell);
            return row;
        }

        private View Create(DataTemplate template, object context)
        {
            if (!(template?.CreateContent() is View view))
                return null;
            view.BindingContext = context;
            return view;
        }

        private View Cell(object item, DataGridColumn column)
        {
            var textColumn = column as DataGridTextColumn;
            var value = textColumn?.PropertyName == null ? null
                : item is System.Data.DataRowView row ? row[textColumn.PropertyName]
                : item?.GetType().GetProperty(textColumn.PropertyName)?.GetValue(item);
            var label = new Label { Text = string.Format(textColumn?.CellContentFormat ?? "{0}", value is System.DBNull ? null : value) };
            if (textColumn?.CellContentStyleSelector?.SelectStyle(new DataGridCellInfo(item, column), label) is DataGridTextCellStyle style)
            {
                label.TextColor = style.TextColor;
                label.FontAttributes = style.FontAttributes;
                label.HorizontalTextAlignment = style.HorizontalTextAlignment;
            }
            return label;
        }
    }
}
