using System;
using System.ComponentModel;
using MvvmCross;
using MvvmCross.Forms.Views;
using PelnoRio.Core.ViewModels.Maintenance;
using PelnoRio.Core.ViewModels.Trackers;
using PelnoRio.UI.Views.GoogleMaps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelnoRio.UI.Pages.Maintenance
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class MaintenanceDetailsView : ContentView
    {
        #region Fields and Properties

        bool _isMapRendered;
        double _lastDetailsWidth;

        MaintenanceDetailsViewModel _viewModel { get; set; }

        #endregion Fields and Properties

        #region Constructors

        public MaintenanceDetailsView()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region overrides

        /// <summary>
        /// Unhook the previous view model before hooking the new one, so a replaced context no
        /// longer redraws this map and a repeated context is never subscribed twice.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= Handle_ViewModelPropertyChanged;
                _viewModel = null;
            }

            if (this.BindingContext != null)
            {
                // BindingContext must be a MaintenanceDetailsViewModel; any other type throws
                // InvalidCastException here.
                _viewModel = (MaintenanceDetailsViewModel)this.BindingContext;
                _viewModel.PropertyChanged += Handle_ViewModelPropertyChanged;
            }

            base.OnBindingContextChanged();
        }

        void Handle_ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_viewModel.TrackerViewModel))
            {
                InvalidateMapIcon();
            }
        }

        void OnDetailsContainerSizeChanged(object sender, EventArgs e)
        {
            // Size events can fire with zero or negative width during layout; those are ignored.
            if (scrollViewDetails.Width <= 0)
                return;

            // Only a real width change re-centres the map, so repeated size events at the same
            // width do not restart the camera animation.
            if (_lastDetailsWidth == scrollViewDetails.Width)
                return;

            _lastDetailsWidth = scrollViewDetails.Width;
            InvalidateMapIcon();
        }

        void MapView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Renderer")
            {
                _isMapRendered = true;
                InvalidateMapIcon();
            }
        }

        void InvalidateMapIcon()
        {
            // Marker updates before the map's renderer exists are dropped; the Renderer property
            // change on the map sets the flag and replays this call, so data that arrived earlier
            // is still drawn.
            if (!_isMapRendered)
            {
                return;
            }

            TrackerItemViewModel endpoint = this._viewModel?.TrackerViewModel;

            // With no tracker, the old marker is cleared rather than left at a stale position.
            if (endpoint == null)
            {
                this.mapView.Markers = null;
                return;
            }

            MapMarker marker = new MapMarker
            {
                Position = endpoint.Position,
                Title = endpoint.Name,
                Snippet = endpoint.Time,
                Icon = endpoint.MarkerIcon,
                SubIcon = endpoint.StatusIcon,
                Id = endpoint.Id
            };

            // The whole array is replaced, so the map always shows exactly one marker.
            this.mapView.Markers = new MapMarker[]
            {
                marker
            };

            this.mapView.OpenPosition(new CameraMoveRequest(endpoint.Position, 12f, true, 0d, 0d));
        }

        void Handle_InfoWindowTapped(object sender, MapMarker e)
        {
            if (this._viewModel.TrackerViewModel == null)
                return;

            bool isSelected = e.Id == this._viewModel.TrackerViewModel.Id;
        }

        void OnCenterMapButtonClicked(object sender, EventArgs e)
        {
            TrackerItemViewModel loc = this._viewModel.TrackerViewModel;

            if (loc == null)
                return;

            this.mapView.OpenPosition(new CameraMoveRequest(loc.Position, 12f, true, 0d, 0d));
        }

        #endregion
    }
}
