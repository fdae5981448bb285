/*
 * Keeps a Telerik list view and a MachinesListViewModel in step, for both the selection and how
 * many levels the list is grouped by. When the binding context is set, the view subscribes to the
 * view model's PropertyChanged. A new SelectedItem is pushed into the list only if the item is
 * present and passes every filter. A new Machines collection recomputes LevelDepth, whose change
 * callback rebuilds the group descriptors. Selections made in the list flow back to the view
 * model, and a deselection waits 50 ms so that a selection arriving right after it can cancel it.
 */
using Xamarin.Forms.Xaml;
using PelnoRio.Core.ViewModels.Machines;
using System.ComponentModel;
using System.Collections.Specialized;
using Xamarin.Forms;
using System;
using Telerik.XamarinForms.DataControls.ListView;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;

namespace PelnoRio.UI.Pages.Machines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Preserve(AllMembers = true)]
    public partial class MachinesListView : ContentView
    {
        #region Constructor
        public MachinesListView()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Last size allocated, so OnSizeAllocated can skip work when it is called again with the
        /// same dimensions.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;

        /// <summary>
        /// TwoWay bindable property for the number of grouping levels; InvalidateLevelDepth
        /// computes it as 0 to 5, and OnLevelDepthChanged turns it into group descriptors.
        /// </summary>
        public static readonly BindableProperty LevelDepthProperty = BindableProperty.Create(
            nameof(LevelDepth),
            typeof(int),
            typeof(MachinesListView),
            0,
            BindingMode.TwoWay,
            propertyChanged: OnLevelDepthChanged
            );

        public int LevelDepth
        {
            get => (int)GetValue(LevelDepthProperty);
            set => SetValue(LevelDepthProperty, value);
        }

        private MachinesListViewModel ViewModel { get; set; }

        /// <summary>
        /// Token source for the pending delayed deselection, cancelled when a new item is added to
        /// the selection.
        /// </summary>
        CancellationTokenSource _listViewCts;
        #endregion

        #region Methods
        #region Overrides
        /// <summary>
        /// The old view model is unsubscribed before the new one is attached, so a replaced context
        /// stops driving this view; the cast throws if the context is of another type.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= Handle_ViewModelPropertyChanged;
                ViewModel = null;
            }

            if (BindingContext != null)
            {
                ViewModel = (MachinesListViewModel)BindingContext;
                ViewModel.PropertyChanged += Handle_ViewModelPropertyChanged;
            }

            base.OnBindingContextChanged();
        }
        #endregion

        #region Handlers
        private void Handle_ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case nameof(MachinesListViewModel.SelectedItem):
                    InvalidateSelectedItem();
                    break;
                case nameof(MachinesListViewModel.Machines):
                    InvalidateLevelDepth();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// A changed filter may hide the current selection, so the selection is rechecked on the
        /// main thread.
        /// </summary>
        void Handle_FilterDescriptorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == DelegateFilterDescriptor.FilterProperty.PropertyName) {
                Device.BeginInvokeOnMainThread(() => {
                    InvalidateSelectedItem();
                });
            }
        }

        /// <summary>
        /// Each level counts if any machine has a non-empty value for it, and the levels are
        /// counted independently. For example, if Level1 and Level3 occur but Level2 never does,
        /// the depth is 2, and grouping uses GroupKeyFirst and GroupKeySecond.
        /// </summary>
        void InvalidateLevelDepth()
        {
            // A missing, empty or non-groupable collection turns grouping off.
            if (ViewModel.Machines == null || ViewModel.Machines.Count == 0 || !ViewModel.Machines.IsGroupable)
            {
                LevelDepth = 0;
                return;
            }

            var shouldGroupByLevelOne = ViewModel.Machines.Any(next => !string.IsNullOrEmpty(next.Model.Level1));
            var shouldGroupByLevelTwo = ViewModel.Machines.Any(next => !string.IsNullOrEmpty(next.Model.Level2));
            var shouldGroupByLevelThree = ViewModel.Machines.Any(next => !string.IsNullOrEmpty(next.Model.Level3));
            var shouldGroupByLevelFour = ViewModel.Machines.Any(next => !string.IsNullOrEmpty(next.Model.Level4));
            var shouldGroupByLevelFive = ViewModel.Machines.Any(next => !string.IsNullOrEmpty(next.Model.Level5));
            LevelDepth = (shouldGroupByLevelOne ? 1 : 0) + (shouldGroupByLevelTwo ? 1 : 0) + (shouldGroupByLevelThree ? 1 : 0) + (shouldGroupByLevelFour ? 1 : 0) + (shouldGroupByLevelFive ? 1 : 0);                                
        }
        
        static void OnLevelDepthChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var newDepth = (int)newValue;

            var list = (MachinesListView)bindable;

            // Compares only the number of descriptors, so an unchanged depth does not force the
            // list to regroup.
            if (newDepth == list.listView.GroupDescriptors.Count)
            {
                return;
            }

            // Descriptors are added cumulatively from outermost to innermost; depth 3 yields
            // First, Second and Third in that order.
            list.listView.GroupDescriptors.Clear();

            if (newDepth >= 1)
            {
                list.listView.GroupDescriptors.Add(new PropertyGroupDescriptor() { PropertyName = "GroupKeyFirst" });
            }
            if (newDepth >= 2)
            {
                list.listView.GroupDescriptors.Add(new PropertyGroupDescriptor() { PropertyName = "GroupKeySecond" });
            }
            if (newDepth >= 3)
            {
                list.listView.GroupDescriptors.Add(new PropertyGroupDescriptor() { PropertyName = "GroupKeyThird" });
            }
            if (newDepth >= 4)
            {
                list.listView.GroupDescriptors.Add(new PropertyGroupDescriptor() { PropertyName = "GroupKeyFourth" });
            }
            if (newDepth >= 5)
            {
                list.listView.GroupDescriptors.Add(new PropertyGroupDescriptor() { PropertyName = "GroupKeyFifth" });
            }
        }

        async void Handle_SelectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Add)
            {
                // When the user switches items, Remove arrives first and starts the delayed
                // deselect; this Add cancels it, so the view model never briefly sees null.
                _listViewCts?.Cancel();

                if (args.NewItems == null || args.NewItems.Count <= 0)
                {
                    return;
                }

                // Reads the list's current SelectedItem rather than NewItems; items of any other
                // type are ignored.
                if (listView.SelectedItem is MachineItemViewModel item)
                {
                    ViewModel.SelectedItem = item;
                }
            }
            else if (args.Action == NotifyCollectionChangedAction.Remove)
            {
                _listViewCts = new CancellationTokenSource();
                try
                {
                    // If an Add cancels the delay, Task.Delay throws TaskCanceledException, which
                    // is swallowed so SelectedItem keeps the value the Add set.
                    await Task.Delay(50, _listViewCts.Token);
                    ViewModel.SelectedItem = null;
                }
                catch (TaskCanceledException) { }
            }
        }

        #endregion

        #region OnSizeAllocated
        protected override void OnSizeAllocated(
          double width, double height)
        {
            // Non-positive sizes, such as those from early layout passes, are passed to the base
            // class without recording them or touching the margin.
            if (width <= 0 ||
              height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            // check if the size has really changed and
            // ignore otherwise
            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            // On phones the left and right safe-area insets become the list's horizontal margin,
            // so rows stay inside the safe area; this is recalculated on every real size change,
            // such as a rotation.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                var insets = ViewModel.DeviceInfoAdapter.SafeAreaInsets;
                listView.Margin = new Thickness(insets.Left, 0, insets.Right, 0);
            }

            base.OnSizeAllocated(width, height);
        }
        #endregion

        #region ListView Intern
        /// <summary>
        /// Does nothing when both sides already agree. If the view model's item can be shown, the
        /// list scrolls to it and then selects it; otherwise any list selection is cleared so the
        /// list does not show an item the view model no longer holds.
        /// </summary>
        void InvalidateSelectedItem()
        {
            var selectedItem = this.ViewModel.SelectedItem;
            if (listView.SelectedItem == selectedItem)
            {
                return;
            }

            if (CanUpdateSelectedItem(selectedItem))
            {
                listView.ScrollItemIntoView(selectedItem);
                listView.SelectedItem = selectedItem;
            }
            else if (listView.SelectedItem != null)
            {
                listView.SelectedItem = null;
            }
        }
        /// <summary>
        /// Requires a non-null item that is present in ItemsSource and passes every filter
        /// descriptor. The Cast throws if the source holds an element of another type.
        /// </summary>
        bool CanUpdateSelectedItem(MachineItemViewModel selection)
        {
            if (selection == null)
            {
                return false;
            }
            if (listView.ItemsSource == null)
            {
                return false;
            }
            if (!listView.ItemsSource.Cast<MachineItemViewModel>().Contains(selection))
            {
                return false;
            }

            if (listView.FilterDescriptors != null)
            {
                foreach (var next in listView.FilterDescriptors)
                {
                    if (!next.PassesFilter(selection))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion
        #endregion
    }
}
