// Stand-in for Plugin.Segmented (Plugin.SegmentedControl, not served here): a row of segments, one
// of them selected. Selecting a segment sets SelectedSegment (its index) and runs
// SegmentSelectedCommand; the options get the control's binding context, so their Text can be
// bound. Drawing is left to the platform renderer.
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Plugin.Segmented.Control
{
    [ContentProperty(nameof(Children))]
    public class SegmentedControl : View
    {
        public static readonly BindableProperty SelectedSegmentProperty = BindableProperty.Create(nameof(SelectedSegment), typeof(int),
            typeof(SegmentedControl), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SegmentedControl)b).SegmentSelectedCommand?.Execute(n));
        public static readonly BindableProperty SegmentSelectedCommandProperty = Create<ICommand>(nameof(SegmentSelectedCommand), null);
        public static readonly BindableProperty TintColorProperty = Create(nameof(TintColor), Color.Default);
        public static readonly BindableProperty SelectedTextColorProperty = Create(nameof(SelectedTextColor), Color.Default);
        public static readonly BindableProperty TextColorProperty = Create(nameof(TextColor), Color.Default);
        public static readonly BindableProperty BorderColorProperty = Create(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = Create(nameof(BorderWidth), 1d);
        public static readonly BindableProperty FontSizeProperty = Create(nameof(FontSize), 14d);

        private static BindableProperty Create<T>(string name, T defaultValue)
            => BindableProperty.Create(name, typeof(T), typeof(SegmentedControl), defaultValue);

        public SegmentedControl()
        {
            Children.CollectionChanged += (s, e) =>
            {
                foreach (SegmentedControlOption option in e.NewItems ?? new SegmentedControlOption[0])
                    SetInheritedBindingContext(option, BindingContext);
            };
        }

        public ObservableCollection<SegmentedControlOption> Children { get; } = new ObservableCollection<SegmentedControlOption>();

        public int SelectedSegment { get => (int)GetValue(SelectedSegmentProperty); set => SetValue(SelectedSegmentProperty, value); }
        public ICommand SegmentSelectedCommand { get => (ICommand)GetValue(SegmentSelectedCommandProperty); set => SetValue(SegmentSelectedCommandProperty, value); }
        public Color TintColor { get => (Color)GetValue(TintColorProperty); set => SetValue(TintColorProperty, value); }
        public Color SelectedTextColor { get => (Color)GetValue(SelectedTextColorProperty); set => SetValue(SelectedTextColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var option in Children)
                SetInheritedBindingContext(option, BindingContext);
        }
    }

    public class SegmentedControlOption : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SegmentedControlOption));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }
}
