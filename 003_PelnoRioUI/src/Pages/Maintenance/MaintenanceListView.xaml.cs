/*
 * Keeps a Telerik list view's selection in step with the view model's SelectedItem in both
 * directions. Each new binding context is cast to the view model and watched; a SelectedItem
 * change, or a filter change on a descriptor, pushes that item into the list only when it is in
 * the items source and passes every filter, and otherwise clears the list selection. List
 * selection events flow back: an Add copies the list's selection to the view model and cancels any
 * pending clear, while a Remove clears the view model after a short delay.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Forms.Views;
using PelnoRio.Core.ViewModels;
using PelnoRio.Core.ViewModels.Maintenance;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Maintenance
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers=true)]
    public partial class MaintenanceListView : ContentView
    {
        /// <summary>
        /// Last size handled, so repeated allocations of the same size skip the margin update.
        /// </summary>
        double _lastWidth;
        double _lastHeight;

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Made on each Remove and cancelled by the next Add, so a Remove followed closely by an
        /// Add keeps the selection.
        /// </summary>
        CancellationTokenSource _listViewCts;
#pragma warning restore IDE1006 // Naming Styles

        MaintenanceListViewModel ViewModel { get; set; }

        public MaintenanceListView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            // The old view model is unsubscribed first, so the handler never reacts to a stale
            // context; a BindingContext of another type throws at the cast.
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= Handle_ViewModelPropertyChanged;
                ViewModel = null;
            }
            if (BindingContext != null)
            {
                ViewModel = (MaintenanceListViewModel)BindingContext;
                ViewModel.PropertyChanged += Handle_ViewModelPropertyChanged;
            }
            base.OnBindingContextChanged();
        }

        void Handle_ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.SelectedItem))
            {
                this.InvalidateSelectedItem();
            }
        }

        void Handle_FilterDescriptorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == DelegateFilterDescriptor.FilterProperty.PropertyName)
            {
                // Posted to the main thread so the re-check, which reads the list and may set its
                // selection, runs there.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.InvalidateSelectedItem();
                });
            }
        }

        void InvalidateSelectedItem()
        {
            // A candidate is selectable only if it is non-null, present in the items source and
            // accepted by every filter descriptor; the first failed check returns false.
            bool CanUpdateSelectedItem(MaintenanceItemViewModel candidate)
            {
                if (candidate == null)
                {
                    return false;
                }
                if (listView.ItemsSource == null)
                {
                    return false;
                }
                if (!listView.ItemsSource.Cast<MaintenanceItemViewModel>().Contains(candidate))
                {
                    return false;
                }
                if (listView.FilterDescriptors != null)
                {
                    foreach (var predicate in listView.FilterDescriptors)
                    {
                        if (!predicate.PassesFilter(candidate))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }

            var selection = ViewModel.SelectedItem;

            // Returning when both already match keeps a selection that came from the list from
            // being applied to it again.
            if (listView.SelectedItem == selection)
            {
                return;
            }

            if (CanUpdateSelectedItem(selection))
            {
                // Scrolling first brings the row into view before it becomes selected.
                listView.ScrollItemIntoView(selection);
                listView.SelectedItem = selection;
            }
            else if (listView.SelectedItem != null)
            {
                // The list is cleared only when it holds a selection, so an already empty list is
                // left alone.
                listView.SelectedItem = null;
            }
        }

        async void Handle_SelectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Cancels the delayed clear started by a preceding Remove.
                    _listViewCts?.Cancel();
                    if (args.NewItems != null && args.NewItems.Count > 0)
                    {
                        if (listView.SelectedItem is MaintenanceItemViewModel selection)
                        {
                            ViewModel.SelectedItem = selection;
                        }
                    }
                    break;

                // This section is necessary for the pull to refresh list view to restore to the long list where no item is selected.
                // This is a work around since the radlistview has an issue where the items unselect because of a new list being set
                // which triggers the Remove action then Add action
                case NotifyCollectionChangedAction.Remove:
                    // With a Remove and then an Add within 50 ms, the Add cancels the delay and
                    // the selection stays; a Remove alone clears the view model after 50 ms, which
                    // then clears the list through the property handler.
                    _listViewCts = new CancellationTokenSource();
                    try
                    {
                        await Task.Delay(50, _listViewCts.Token); // Force the following to be executed in a next iteration of the main thread
                        ViewModel.SelectedItem = null;
                    }
                    catch (TaskCanceledException)
                    {
                        // A new selection was added in the meantime
                    }
                    break;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Zero, negative and unchanged sizes go straight to the base class, so the margin is
            // recomputed only once for each new real size.
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }
            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }
            _lastWidth = width;
            _lastHeight = height;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                // Keep the list clear of the horizontal safe area insets
                var safeAreaInsets = ViewModel.DeviceInfoAdapter.SafeAreaInsets;
                // Only the left and right insets are used; top and bottom margins stay zero.
                listView.Margin = new Thickness(safeAreaInsets.Left, 0, safeAreaInsets.Right, 0);
            }

            base.OnSizeAllocated(width, height);
        }
    }
}
