/*
 * Keeps a Telerik list view's selection and the view model's SelectedItem in step in both
 * directions, and builds the list's item cells in code. When the binding context changes, the view
 * subscribes to the view model's PropertyChanged, and a SelectedItem change is pushed into the
 * list only if that item is in ItemsSource and passes every filter descriptor. Selection changes
 * flow back the other way: an Add sets the view model at once, while a Remove clears it only after
 * a 50 ms delay that a following Add cancels. Size allocation applies phone safe-area insets once
 * per new size, and cells pick a phone or tablet layout.
 */
using System;
using System.ComponentModel;

using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using MvvmCross;

using PelnoRio.Core.ViewModels.Reports;

using Telerik.XamarinForms.DataControls.ListView;

using Xamarin.Forms;
using NameScope = Xamarin.Forms.Internals.NameScope;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile), Preserve(AllMembers = true)]
    public partial class ReportsListView : ContentView
    {
        /// <summary>
        /// Last positive size handled by OnSizeAllocated, kept so that repeated calls with the same
        /// size skip recomputing margins.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;

        /// <summary>
        /// Typed copy of BindingContext, or null while there is none; InvalidateSelectedItem and
        /// OnSizeAllocated dereference it without a null check.
        /// </summary>
        private ReportsListViewModel ViewModel { get; set; }

        public ReportsListView()
        {
            InitializeComponent();
            // The template is built by LoadDataTemplate rather than XAML, and the factory runs
            // once for each cell the list creates.
            listView.ItemTemplate = new DataTemplate(LoadDataTemplate);
        }

        protected override void OnBindingContextChanged()
        {
            // Unsubscribing from the old view model first stops it from still calling this view
            // after the context has moved on.
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= Handle_ViewModelPropertyChanged;
                ViewModel = null;
            }

            if (BindingContext != null)
            {
                // A direct cast, so a binding context of any other type throws
                // InvalidCastException here.
                ViewModel = (ReportsListViewModel)BindingContext;

                ViewModel.PropertyChanged += Handle_ViewModelPropertyChanged;
            }

            base.OnBindingContextChanged();
        }

        private void Handle_ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
            // Only SelectedItem changes matter; any other property change is ignored.
            if (e.PropertyName == nameof(ReportsListViewModel.SelectedItem))
            {
                InvalidateSelectedItem();
            }
        }

        /// <summary>
        /// Token for the delayed clear started on a Remove; the next Add cancels it so the view
        /// model keeps its selection.
        /// </summary>
        private CancellationTokenSource _listViewCts;

        private void Handle_FilterDescriptorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == DelegateFilterDescriptor.FilterProperty.PropertyName)
            {
                // Posted to the main thread, so after a filter change the view model's selection
                // is checked again against the new filter.
                Device.BeginInvokeOnMainThread(InvalidateSelectedItem);
            }
        }

        private void InvalidateSelectedItem()
        {
            // Decides whether the view model's item may be shown as selected: it must be non-null,
            // the list must have an ItemsSource containing it, and every filter descriptor must
            // accept it.
            bool CanUpdateSelectedItem(ReportItemViewModel selection)
            {
                if (selection == null)
                {
                    return false;
                }
                if (listView.ItemsSource == null)
                {
                    return false;
                }

                // Only items contained in the source and passing the FilterDescriptors can be selected
                if (!listView.ItemsSource.Cast<ReportItemViewModel>().Contains(selection))
                {
                    return false;
                }
                if (listView.FilterDescriptors != null)
                {
                    foreach (var filter in listView.FilterDescriptors)
                    {
                        // The first failing descriptor rejects the item, so an item filtered out
                        // of view is never selected.
                        if (filter.PassesFilter(selection) == false)
                        {
                            return false;
                        }
                    }
                }


                return true;
            }

            // Only proceed if the content changed
            var selectedItem = ViewModel.SelectedItem;
            // Returning early on reference-equal items stops a loop: when Handle_SelectionChanged
            // writes the list's item into the view model, the PropertyChanged that follows lands
            // here and stops.
            if (listView.SelectedItem == selectedItem)
            {
                return;
            }

            // Example: the view model selects item B, which is in the source and passes all
            // filters, so the list scrolls to B and selects it; if B were filtered out, any
            // current list selection is cleared instead.
            if (CanUpdateSelectedItem(selectedItem))
            {
                // Scrolling first brings the item on screen before it is marked selected.
                listView.ScrollItemIntoView(selectedItem);

                listView.SelectedItem = selectedItem;
            }
            else if (listView.SelectedItem != null)
            {
                listView.SelectedItem = null;
            }
        }

        private async void Handle_SelectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
                if (args.Action == NotifyCollectionChangedAction.Add)
                {
                    // An Add right after a Remove cancels that Remove's pending clear.
                    _listViewCts?.Cancel();
                    if (args.NewItems != null && args.NewItems.Count > 0)
                    {
                        // The view model takes the list's current SelectedItem rather than
                        // NewItems, and only when it is a ReportItemViewModel.
                        if (listView.SelectedItem is ReportItemViewModel item)
                        {
                            ViewModel.SelectedItem = item;
                        }
                    }
                }
                else if (args.Action == NotifyCollectionChangedAction.Remove)
                {
                    // A new source is stored for each Remove, so the next Add cancels the clear
                    // that was scheduled most recently.
                    _listViewCts = new CancellationTokenSource();
                    try
                    {
                        // Example: switching from A to B raises Remove A, then Add B; the Add
                        // cancels this delay, Task.Delay throws TaskCanceledException, which is
                        // caught, and the view model goes straight to B without passing through
                        // null.
                        await Task.Delay(50, _listViewCts.Token);
                        ViewModel.SelectedItem = null;
                    }
                    catch (TaskCanceledException) { }
                }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Zero or negative sizes are passed on to the base class without replacing the cached
            // size.
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            // An unchanged size needs no new margins, but the base call is still made.
            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            // Only phones get safe-area insets; tablet margins and padding are left as they are.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                // Device horizontal safe zones
                var safeArea = ViewModel.DeviceInfoAdapter.SafeAreaInsets;
                listView.Margin = new Thickness(safeArea.Left, 0, safeArea.Right, 0);
                // Example: insets left 44, right 44, bottom 34 give padding (52, 8, 52, 42),
                // keeping the base 8 on each side.
                gridSubmitAll.Padding = new Thickness(8 + safeArea.Left, 8, 8 + safeArea.Right, 8 + safeArea.Bottom);
            }

            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Returns a new cell on each call; its labels bind by property name to the item set as the
        /// cell's BindingContext.
        /// </summary>
        private object LoadDataTemplate() {
            var template = new ListViewTemplateCell();
            // Each cell gets its own name scope, separate from the page's names.
            NameScope.SetNameScope(template, new NameScope());

            // OnIdiom is converted to View when it is assigned, choosing the phone or tablet
            // layout for the current idiom.
            var view = new OnIdiom<View>
            {
                Phone = new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(4, 8),
                    Children =
                    {
                        new Label { Style = StaticResource<Style>("SelectedIdicatorLabelStyle") },

                        new StackLayout
                        {
                            Spacing = 4,
                            Orientation = StackOrientation.Vertical,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Children =
                            {
                                new StackLayout
                                {
                                    // The phone row puts date (width 90), activity (expanding
                                    // between) and status (width 80, end-aligned) on one line,
                                    // with details indented 24 below.
                                    Padding = 0,
                                    Spacing = 4,
                                    Orientation = StackOrientation.Horizontal,
                                    Children =
                                    {
                                        new Label { Style = StaticResource<Style>("TransmittedIdicatorLabelStyle") },

                                        WithTextBinding(new Label
                                        {
                                            WidthRequest = 90,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            TextColor = StaticResource<Color>("ColorTextPrimary"),
                                        }, "Date", "{0:dd.MM.yyyy}"),

                                        WithTextBinding(new Label
                                        {
                                            HorizontalOptions = LayoutOptions.StartAndExpand,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            TextColor = StaticResource<Color>("ColorTextPrimary"),
                                        }, "Activity"),

                                        WithTextBinding(new Label
                                        {
                                            WidthRequest = 80,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            TextColor = StaticResource<Color>("ColorTextPrimary"),
                                            HorizontalTextAlignment = TextAlignment.End,
                                        }, "StatusText"),
                                    },
                                },

                                WithTextBinding(new Label
                                {
                                    Margin = new Thickness(24, 0, 0, 0),
                                    VerticalTextAlignment = TextAlignment.Center,
                                    TextColor = StaticResource<Color>("ColorTextPrimary"),
                                    FontSize = (Double)new FontSizeConverter().ConvertFromInvariantString("Small"),
                                }, "Details"),
                            }
                        },
                    },
                },
                Tablet = new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(4, 8),
                    Children =
                    {
                        new Label { Style = StaticResource<Style>("SelectedIdicatorLabelStyle") },

                        new StackLayout
                        {
                            Spacing = 4,
                            Orientation = StackOrientation.Vertical,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Children =
                            {
                                new StackLayout
                                {
                                    // The tablet row holds only date and status, with status
                                    // pushed right; activity and details each take their own line
                                    // below.
                                    Padding = 0,
                                    Spacing = 4,
                                    Orientation = StackOrientation.Horizontal,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Children =
                                    {
                                        new Label { Style = StaticResource<Style>("TransmittedIdicatorLabelStyle") },

                                        WithTextBinding(new Label
                                        {
                                            VerticalTextAlignment = TextAlignment.Center,
                                            TextColor = StaticResource<Color>("ColorTextPrimary"),
                                        }, "Date", "{0:dd.MM.yyyy}"),

                                        WithTextBinding(new Label
                                        {
                                            HorizontalOptions = LayoutOptions.EndAndExpand,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            TextColor = StaticResource<Color>("ColorTextPrimary"),
                                        }, "StatusText"),
                                    },
                                },

                                WithTextBinding(new Label
                                {
                                    VerticalTextAlignment = TextAlignment.Center,
                                    TextColor = StaticResource<Color>("ColorTextPrimary"),
                                }, "Activity"),

                                WithTextBinding(new Label
                                {
                                    VerticalTextAlignment = TextAlignment.Center,
                                    TextColor = StaticResource<Color>("ColorTextPrimary"),
                                    FontSize = (Double)new FontSizeConverter().ConvertFromInvariantString("Small"),
                                }, "Details"),
                            }
                        },
                    },
                }
            };
            template.View = view;
            return template;
        }

        /// <summary>
        /// Looks in this view's resources first, then falls back to the application's; a key found
        /// in neither fails at the indexer, and a value of another type fails at the cast.
        /// </summary>
        private T StaticResource<T>(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// The binding path is relative to the cell's BindingContext; a null format shows the
        /// value's default text, while "{0:dd.MM.yyyy}" shows a day.month.year date. The same label
        /// is returned, so calls can sit inside collection initializers.
        /// </summary>
        private static Label WithTextBinding(Label label, string path, string stringFormat = null) {
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            return label;
        }
    }
}
