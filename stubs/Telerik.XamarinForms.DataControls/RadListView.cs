// Stand-in for Telerik UI for Xamarin (not served here): RadListView and its descriptors, styles,
// cells and commands, plus the Common types the project uses. RadListView is a plain Forms view:
// it lays out one view per item of ItemsSource that passes every filter descriptor, built from
// ItemTemplate with the item as binding context, nested in groups by the group descriptors, in
// key order (a header from GroupHeaderTemplate per group; tapping it collapses or expands the
// group). Tapping an item selects it; a selection change is reported as Remove/Add of the
// selected item. Setting IsPullToRefreshActive runs the PullToRefreshRequested commands, as the
// pull gesture does.
// Descriptors and commands take the list's binding context, so their bindings work.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.Common.Data;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.DataControls.ListView.Commands;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Common
{
    public enum Location { None, Left, Top, Right, Bottom, All }
}

namespace Telerik.XamarinForms.Common.Data
{
    public interface IKeyLookup
    {
        object GetKey(object instance);
    }

    public abstract class GroupDescriptorBase : BindableObject
    {
        public abstract object GetKey(object item);
    }

    public class DelegateGroupDescriptor : GroupDescriptorBase
    {
        public IKeyLookup KeyLookup { get; set; }

        public override object GetKey(object item) => KeyLookup?.GetKey(item);
    }
}

namespace Telerik.XamarinForms.DataControls.ListView
{
    public enum SelectionGesture { Tap, Hold }

    public abstract class FilterDescriptorBase : BindableObject
    {
        public abstract bool PassesFilter(object item);
    }

    public class DelegateFilterDescriptor : FilterDescriptorBase
    {
        public static readonly BindableProperty FilterProperty =
            BindableProperty.Create(nameof(Filter), typeof(System.Func<object, bool>), typeof(DelegateFilterDescriptor));

        public System.Func<object, bool> Filter
        {
            get => (System.Func<object, bool>)GetValue(FilterProperty);
            set => SetValue(FilterProperty, value);
        }

        public override bool PassesFilter(object item) => Filter?.Invoke(item) ?? true;
    }

    public class PropertyGroupDescriptor : GroupDescriptorBase
    {
        public string PropertyName { get; set; }

        public override object GetKey(object item) => item?.GetType().GetProperty(PropertyName)?.GetValue(item);
    }

    // The binding context of a group header.
    public class GroupHeaderContext
    {
        public GroupHeaderContext(object key, int level, bool isExpanded)
        {
            Key = key;
            Level = level;
            IsExpanded = isExpanded;
        }

        public object Key { get; }
        public int Level { get; }
        public bool IsExpanded { get; }

        public override string ToString() => Key?.ToString() ?? string.Empty;
    }

    public class ListViewTemplateCell : ViewCell
    {
    }

    public class ListViewGroupStyle
    {
        public Color BackgroundColor { get; set; } = Color.Default;
    }

    public class ListViewItemStyle
    {
        public Color BackgroundColor { get; set; } = Color.Default;
        public Color TextCellTextColor { get; set; } = Color.Default;
        public Color BorderColor { get; set; } = Color.Default;
        public Location BorderLocation { get; set; }
        public double BorderWidth { get; set; }
    }
}

namespace Telerik.XamarinForms.DataControls.ListView.Commands
{
    public enum CommandId { ItemTap, ItemHold, PullToRefreshRequested }

    public class ListViewUserCommand : BindableObject
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ListViewUserCommand));

        public CommandId Id { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}

namespace Telerik.XamarinForms.DataControls
{
    /// <summary>
    /// Unlike Telerik's RadListView, which virtualizes its rows, this stub puts a view for every
    /// shown item and group header into one StackLayout. It builds all of them again on each
    /// Refresh.
    /// </summary>
    public class RadListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(IEnumerable), null,
            (list, old, now) => list.OnItemsSourceChanged((IEnumerable)old, (IEnumerable)now));
        public static readonly BindableProperty ItemTemplateProperty = Create(nameof(ItemTemplate), typeof(DataTemplate), null, (list, _, __) => list.Refresh());
        public static readonly BindableProperty GroupHeaderTemplateProperty = Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), null, (list, _, __) => list.Refresh());
        public static readonly BindableProperty SelectedItemProperty = Create(nameof(SelectedItem), typeof(object), null,
            (list, old, now) => list.OnSelectedItemChanged(old, now), BindingMode.TwoWay);
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = Create(nameof(IsPullToRefreshEnabled), typeof(bool), false, null);
        public static readonly BindableProperty IsPullToRefreshActiveProperty = Create(nameof(IsPullToRefreshActive), typeof(bool), false,
            (list, _, now) => list.OnPullToRefreshActiveChanged((bool)now), BindingMode.TwoWay);

        private static BindableProperty Create(string name, System.Type type, object defaultValue,
            System.Action<RadListView, object, object> changed, BindingMode mode = BindingMode.OneWay)
            => BindableProperty.Create(name, type, typeof(RadListView), defaultValue, mode,
                propertyChanged: changed == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => changed((RadListView)b, o, n)));

        private readonly ScrollView _scroll;
        private readonly StackLayout _rows = new StackLayout { Spacing = 0 };
        private readonly Dictionary<object, View> _itemViews = new Dictionary<object, View>();
        private readonly HashSet<string> _collapsedGroups = new HashSet<string>();

        public RadListView()
        {
            Content = _scroll = new ScrollView { Content = _rows };
            Commands.CollectionChanged += (s, e) => Adopt(e.NewItems);
            GroupDescriptors.CollectionChanged += (s, e) => { Adopt(e.NewItems); Refresh(); };
            FilterDescriptors.CollectionChanged += (s, e) =>
            {
                Adopt(e.NewItems);
                foreach (BindableObject descriptor in e.NewItems ?? new object[0])
                    descriptor.PropertyChanged += (d, args) => Refresh();
                Refresh();
            };
        }

        public event NotifyCollectionChangedEventHandler SelectionChanged;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        /// <summary>
        /// Only one item can be selected here. The stub has no SelectedItems or selection mode,
        /// unlike Telerik.
        /// </summary>
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsPullToRefreshActive { get => (bool)GetValue(IsPullToRefreshActiveProperty); set => SetValue(IsPullToRefreshActiveProperty, value); }
        /// <summary>
        /// Only Tap selects in this stub. With Hold, no gesture selects an item, unlike Telerik,
        /// where a long press does.
        /// </summary>
        public SelectionGesture SelectionGesture { get; set; }
        public ListViewGroupStyle GroupHeaderStyle { get; set; }
        public ListViewItemStyle SelectedItemStyle { get; set; }
        /// <summary>
        /// Of the command ids, this stub only ever runs PullToRefreshRequested. An ItemTap or
        /// ItemHold command gets the binding context but is never executed, unlike Telerik, which
        /// runs it on a tap or a hold.
        /// </summary>
        public ObservableCollection<ListViewUserCommand> Commands { get; } = new ObservableCollection<ListViewUserCommand>();
        public ObservableCollection<FilterDescriptorBase> FilterDescriptors { get; } = new ObservableCollection<FilterDescriptorBase>();
        public ObservableCollection<GroupDescriptorBase> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptorBase>();

        public void ScrollItemIntoView(object item)
        {
            if (item != null && _itemViews.TryGetValue(item, out var view))
                _ = _scroll.ScrollToAsync(view, ScrollToPosition.MakeVisible, false);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Adopt(Commands.Cast<object>().Concat(FilterDescriptors).Concat(GroupDescriptors).ToList());
        }

        private void Adopt(IList bindables)
        {
            foreach (BindableObject bindable in bindables ?? new object[0])
                SetInheritedBindingContext(bindable, BindingContext);
        }

        private void OnItemsSourceChanged(IEnumerable old, IEnumerable now)
        {
            if (old is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnItemsChanged;
            if (now is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnItemsChanged;
            Refresh();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        private void OnSelectedItemChanged(object old, object now)
        {
            if (old != null)
                SelectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, old));
            if (now != null)
                SelectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, now));
            foreach (var pair in _itemViews)
                Highlight(pair.Key, pair.Value);
        }

        /// <summary>
        /// There is no pull gesture in this stub. The commands run only when code or a binding sets
        /// IsPullToRefreshActive to true while IsPullToRefreshEnabled is true.
        /// </summary>
        private void OnPullToRefreshActiveChanged(bool active)
        {
            if (!active || !IsPullToRefreshEnabled)
                return;
            foreach (var command in Commands.Where(c => c.Id == CommandId.PullToRefreshRequested).Select(c => c.Command).ToList())
                if (command?.CanExecute(null) == true)
                    command.Execute(null);
        }

        private void Refresh()
        {
            _rows.Children.Clear();
            _itemViews.Clear();
            var items = ItemsSource?.Cast<object>().Where(item => FilterDescriptors.All(filter => filter.PassesFilter(item))).ToList();
            AddGroups(items ?? new List<object>(), 0, string.Empty);
        }

        private void AddGroups(IEnumerable<object> items, int level, string path)
        {
            if (level >= GroupDescriptors.Count)
            {
                foreach (var item in items)
                    AddRow(ItemTemplate, item, () => { if (SelectionGesture == SelectionGesture.Tap) SelectedItem = item; });
                return;
            }
            // Groups always come in ascending key order here, as the stub's descriptors have no
            // sort order setting.
            foreach (var group in items.GroupBy(GroupDescriptors[level].GetKey).OrderBy(g => g.Key))
            {
                var groupPath = path + "/" + group.Key;
                var expanded = !_collapsedGroups.Contains(groupPath);
                var header = AddRow(GroupHeaderTemplate, new GroupHeaderContext(group.Key, level, expanded), () =>
                {
                    if (!_collapsedGroups.Remove(groupPath))
                        _collapsedGroups.Add(groupPath);
                    Refresh();
                });
                if (GroupHeaderStyle != null)
                    header.BackgroundColor = GroupHeaderStyle.BackgroundColor;
                if (expanded)
                    AddGroups(group, level + 1, groupPath);
            }
        }

        private View AddRow(DataTemplate template, object context, System.Action tapped)
        {
            var content = (template is DataTemplateSelector selector ? selector.SelectTemplate(context, this) : template)?.CreateContent();
            var view = (content as ViewCell)?.View ?? content as View ?? new Label { Text = context?.ToString() };
            view.BindingContext = context;
            view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(tapped) });
            _rows.Children.Add(view);
            if (!(context is GroupHeaderContext) && context != null)
                Highlight(context, _itemViews[context] = view);
            return view;
        }

        private void Highlight(object item, View view)
        {
            if (SelectedItemStyle != null)
                view.BackgroundColor = Equals(item, SelectedItem) ? SelectedItemStyle.BackgroundColor : Color.Default;
        }
    }
}
