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
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile), Preserve(AllMembers = true)]
    public partial class ReportsListView : ContentView
    {
        private double _lastWidth;
        private double _lastHeight;

        private ReportsListViewModel ViewModel { get; set; }

        public ReportsListView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            // Unhooks the previous view model so a replaced binding context no longer drives this
            // view.
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= Handle_ViewModelPropertyChanged;
                ViewModel = null;
            }

            if (BindingContext != null)
            {
                // The cast throws if the binding context is not a ReportsListViewModel.
                ViewModel = (ReportsListViewModel)BindingContext;

                ViewModel.PropertyChanged += Handle_ViewModelPropertyChanged;
            }

            base.OnBindingContextChanged();
        }

        private void Handle_ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
            if (e.PropertyName == nameof(ReportsListViewModel.SelectedItem))
            {
                InvalidateSelectedItem();
            }
        }

        private CancellationTokenSource _listViewCts;

        private void Handle_FilterDescriptorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == DelegateFilterDescriptor.FilterProperty.PropertyName)
            {
                // Filter changes can hide or reveal the chosen report, so the highlight is
                // re-evaluated; it is posted to the main thread because the list is touched.
                Device.BeginInvokeOnMainThread(InvalidateSelectedItem);
            }
        }

        private void InvalidateSelectedItem()
        {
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
            // Returning early when both already match keeps the view model and list from echoing
            // selection changes back and forth.
            if (listView.SelectedItem == selectedItem)
            {
                return;
            }

            if (CanUpdateSelectedItem(selectedItem))
            {
                // Scrolls before selecting so the highlighted entry is visible.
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
                    // Cancels any pending delayed clear from a preceding Remove so the new
                    // selection wins.
                    _listViewCts?.Cancel();
                    if (args.NewItems != null && args.NewItems.Count > 0)
                    {
                        if (listView.SelectedItem is ReportItemViewModel item)
                        {
                            ViewModel.SelectedItem = item;
                        }
                    }
                }
                else if (args.Action == NotifyCollectionChangedAction.Remove)
                {
                    // A deselect is applied only after a 50 ms delay; an Add event arriving
                    // meanwhile cancels this token, so a selection change (remove then add) never
                    // briefly clears the view model's choice.
                    _listViewCts = new CancellationTokenSource();
                    try
                    {
                        await Task.Delay(50, _listViewCts.Token);
                        ViewModel.SelectedItem = null;
                    }
                    catch (TaskCanceledException) { }
                }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if (width <= 0 || height <= 0)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            // Margins are recomputed only when the size really changes; zero or negative sizes
            // from early layout passes are skipped.
            if (_lastWidth == width && _lastHeight == height)
            {
                base.OnSizeAllocated(width, height);
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            if (Device.Idiom == TargetIdiom.Phone)
            {
                // Device horizontal safe zones
                var safeArea = ViewModel.DeviceInfoAdapter.SafeAreaInsets;
                listView.Margin = new Thickness(safeArea.Left, 0, safeArea.Right, 0);
                // Keeps the fixed 8-unit padding and adds the insets, e.g. a 44-unit left inset
                // gives 52 on the left.
                gridSubmitAll.Padding = new Thickness(8 + safeArea.Left, 8, 8 + safeArea.Right, 8 + safeArea.Bottom);
            }

            base.OnSizeAllocated(width, height);
        }
    }
}
