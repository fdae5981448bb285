/*
 * Shows a single map marker for the view model's tracker and centers the map on it. Binding to a
 * MachineDetailsViewModel subscribes to its property changes. A new TrackerViewModel, a change in
 * the details scroll width or the map gaining its renderer all funnel into InvalidateMapIcon. That
 * method does nothing until the renderer flag is set, so earlier triggers only take effect once
 * the map reports its renderer.
 */
using System;
using System.ComponentModel;
using MvvmCross;
using MvvmCross.ViewModels;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.ViewModels.Machines;
using PelnoRio.UI.Views.GoogleMaps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelnoRio.Core.ViewModels.Trackers;

namespace PelnoRio.UI.Pages.Machines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class MachineDetailsView : ContentView
    {
        private GoogleStaticMapUriBuilder _googleMapUriBuilder;
        private MachineDetailsViewModel ViewModel { get; set; }

        private bool _isMapRendered;

        public MachineDetailsView()
        {
            InitializeComponent();
            // The template builds a fresh MachineDetailItemView for each item bound into
            // stackLayoutDetails.
            BindableLayout.SetItemTemplate(stackLayoutDetails, MachineDetailItemTemplate);
            _googleMapUriBuilder = Mvx.IoCProvider.Resolve<GoogleStaticMapUriBuilder>();
        }

        private DataTemplate MachineDetailItemTemplate
        {
            get { return new DataTemplate(() => new MachineDetailItemView()); }
        }

        protected override void OnBindingContextChanged()
        {
            // Detaching the previous view model first keeps an old context from still driving this
            // map after the binding is replaced.
            if (this.ViewModel != null) {
                this.ViewModel.PropertyChanged -= Handle_ViewModelPropertyChanged;
                this.ViewModel = null;
            }

            if (this.BindingContext != null)
            {
                // The cast throws if the context is any type other than MachineDetailsViewModel.
                this.ViewModel = (MachineDetailsViewModel)this.BindingContext;
                this.ViewModel.PropertyChanged += Handle_ViewModelPropertyChanged;
            }
            base.OnBindingContextChanged();
        }

        private void Handle_ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only replacing the whole TrackerViewModel redraws; changes to properties inside the
            // existing tracker are not observed here.
            if (e.PropertyName == nameof(MachineDetailsViewModel.TrackerViewModel)) {
                InvalidateMapIcon();
            }
        }

        double _lastDetailsWidth = 0;
        void OnDetailsContainerSizeChanged(object sender, EventArgs e)
        {
            // A zero width during early layout is ignored, and a repeated width such as 360 then
            // 360 redraws only once.
            if (scrollViewDetails.Width <= 0)
            {
                return;
            }

            if (_lastDetailsWidth == scrollViewDetails.Width)
            {
                return;
            }

            _lastDetailsWidth = scrollViewDetails.Width;
            InvalidateMapIcon();
        }

        void MapView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The renderer appearing is the only thing that sets the flag, so the first real draw
            // happens here.
            if (e.PropertyName != "Renderer")
            {
                return;
            }

            this._isMapRendered = true;
            this.InvalidateMapIcon();
        }

        void InvalidateMapIcon()
        {
            if (!this._isMapRendered)
            {
                return;
            }

            var trackerViewModel = ViewModel?.TrackerViewModel;
            if (trackerViewModel == null)
            {
                // With no tracker, clearing Markers removes any marker left from a previous
                // tracker.
                mapView.Markers = null;
                return;
            }

            // The marker list is replaced wholesale with a one-element array rather than edited in
            // place.
            mapView.Markers = new[]
            {
                new MapMarker()
                {
                    Position = trackerViewModel.Position,
                    Title = trackerViewModel.Name,
                    Snippet = trackerViewModel.Time,
                    Icon = trackerViewModel.MarkerIcon,
                    SubIcon = trackerViewModel.StatusIcon,
                    Id = trackerViewModel.Id,
                }
            };

            // Zoom 12 with animation, matching the center button.
            mapView.OpenPosition(new CameraMoveRequest(trackerViewModel.Position, 12, true, 0, 0));
        }

        void Handle_InfoWindowTapped(object sender, MapMarker e)
        {
            var trackerViewModel = ViewModel.TrackerViewModel;
            if (trackerViewModel == null)
            {
                return;
            }

            if(e.Id == trackerViewModel.Id) {} else {
                return;
            }
        }

        void OnCenterMapButtonClicked(object sender, EventArgs e)
        {
            // Re-centers on the current tracker without rebuilding the marker.
            var trackerViewModel = ViewModel.TrackerViewModel;
            if (trackerViewModel == null)
            {
                return;
            }

            mapView.OpenPosition(new CameraMoveRequest(trackerViewModel.Position, 12, true, 0, 0));
        }

    }
}
