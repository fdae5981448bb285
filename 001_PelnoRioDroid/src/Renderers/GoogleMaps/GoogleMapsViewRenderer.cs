/*
 * Renders a Xamarin.Forms GoogleMapsView as an Android MapView, turning the element's markers,
 * polygons, polylines and map type into native map objects and routing map events back to the
 * element. OnElementChanged builds the MapView and registers this renderer as the map's listener.
 * It also sets _ready, while OnLayout sets _onLayout, and InitializeLogic positions the camera
 * once both have happened. Markers go through a ClusterManager and a GoogleClusterRenderer, which
 * are rebuilt when the markers change or when the camera settles at a zoom that needs a different
 * marker size. Polygons are paired by index with invisible title markers so that tapping a polygon
 * can open its title, and OnMapReadyCallback adapts a delegate to the Java map-ready interface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Com.Google.Maps.Android.Clustering;
using Com.Google.Maps.Android.Clustering.View;
using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Microsoft.Extensions.Logging;
using MvvmCross.Binding.BindingContext;
using Seldenor.FormsKit.Android;
using PelnoRio.Core.Models;
using PelnoRio.Droid.Helpers;
using PelnoRio.UI.Views.GoogleMaps;
using Guid = System.Guid;
using Object = Java.Lang.Object;

[assembly: ExportRenderer(typeof(GoogleMapsView), typeof(PelnoRio.Droid.Renderers.GoogleMaps.GoogleMapsViewRenderer))]

namespace PelnoRio.Droid.Renderers.GoogleMaps
{
    /// <summary>
    /// Implements the map and cluster listener interfaces itself, so one instance is registered on
    /// the native map in OnElementChanged and on the ClusterManager in UpdateMarkers. Uninitialize
    /// clears the map registrations again.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class GoogleMapsViewRenderer: ViewRenderer<GoogleMapsView, MapView>,
        GoogleMap.IOnPolygonClickListener,
        GoogleMap.IOnInfoWindowClickListener,
        GoogleMap.IOnMarkerClickListener,
        GoogleMap.IOnCameraIdleListener,
        GoogleMap.IOnCameraMoveListener,
        ClusterManager.IOnClusterItemInfoWindowClickListener,
        ClusterManager.IOnClusterClickListener
    {
        private readonly ILogger<GoogleMapsViewRenderer> _log;
        /// <summary>
        /// Shared by every renderer instance. The value last assigned through Bundle is passed to
        /// MapView.OnCreate for each new map view, and it stays null if never assigned.
        /// </summary>
        private static Bundle? s_bundle;
        /// <summary>
        /// _ready is set once the new map has its listeners, and _onLayout on each layout pass.
        /// InitializeLogic runs only when both are true and then clears both, so the camera is
        /// positioned once per new map rather than on every layout.
        /// </summary>
        private bool _ready;
        private bool _onLayout;
        /// <summary>
        /// Holds the marker size of the last cluster rebuild, so a camera-idle update can skip
        /// rebuilding when the zoom still maps to the same size.
        /// </summary>
        private int _markersLastRenderedSize;
        /// <summary>
        /// Native shapes currently on the map, kept so the next update can remove them before
        /// adding new ones.
        /// </summary>
        private IEnumerable<Polygon>? _currentPolygons;
        private IEnumerable<Polyline>? _currentPolylines;
        /// <summary>
        /// Invisible title markers, one per polygon, each stored at the same index as its polygon
        /// in _currentPolygons; OnPolygonClick depends on this pairing.
        /// </summary>
        private IEnumerable<Marker>? _currentPolygonMarkers;
        private ClusterManager? _clusterManager;
        private GoogleClusterRenderer? _cluseterRenderer;
        private bool _isDisposed;
        /// <summary>
        /// Set in InitializeLogic, which lets Dispose unhook that map directly instead of
        /// requesting it again through GetGoogleMap.
        /// </summary>
        private GoogleMap? _initializedNativeMap;

        /// <summary>
        /// Write-only. It is read only when OnElementChanged creates a new MapView, so it must be
        /// assigned before that to take effect.
        /// </summary>
        internal static Bundle Bundle
        {
            set => s_bundle = value;
        }
        
        public GoogleMapsViewRenderer(Context context) : base(context)
        {
            _log = Mvx.IoCProvider.Resolve<ILoggerFactory>().CreateLogger<GoogleMapsViewRenderer>();
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _isDisposed = true;
                
                // If the map was never initialized, the native map is requested from the control
                // and unhooked whenever the callback delivers it.
                if (_initializedNativeMap is not null)
                {
                    Uninitialize(_initializedNativeMap);
                    _initializedNativeMap = null;
                }
                else if (Control is not null)
                {
                    Control.GetGoogleMap(nativeMap => Uninitialize(nativeMap));
                }
                
                GoogleMapsView? view = Element;
                if (view is not null)
                {
                    view.OpenMarkerRequested -= Element_OpenMarkerRequested;
                    view.OpenPositionRequested -= Element_OpenPositionRequested;
                }
                
                _currentPolylines = null;
                _currentPolygons = null;
                _currentPolygonMarkers = null;

                // Cleared and disposed the same way as in OnElementChanged. Nulling both fields
                // makes UpdateMarkers build a new manager and renderer if it runs again.
                if (_clusterManager is not null)
                {
                    _clusterManager.ClearItems();
                    _clusterManager.Dispose();
                    _clusterManager = null;
                    _cluseterRenderer = null;
                }
            }

            base.Dispose(disposing);
        }


        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            _onLayout = true;
            // If the map callback has already set _ready, this layout pass completes the pair and
            // triggers initialization; otherwise the map callback does it later.
            if (_ready && _onLayout)
                InitializeLogic();
        }

        public override bool DispatchTouchEvent(global::Android.Views.MotionEvent? e)
        {
            // Do not remove: Fixes clash with ScrollView
            Parent.RequestDisallowInterceptTouchEvent(true);
            // Asking the parent not to intercept before dispatching keeps a scrolling parent from
            // claiming drag gestures, so they reach the map.
            return base.DispatchTouchEvent(e);
        }

        public void OnPolygonClick(Polygon polygon)
        {
            // The tapped polygon's position in _currentPolygons selects its title marker. An id
            // that is not found gives -1 and is only logged.
            int index = _currentPolygons.IndexOf(arg => arg.Id == polygon.Id);
            if (index == -1)
            {
                _log.LogWarning("Unexpected polygon tap: {0}", polygon.Id);
                return;
            }
            // ReSharper disable once PossibleMultipleEnumeration
            Marker polygonMarker = _currentPolygonMarkers.ElementAt(index);
            
            // Centres the camera on the polygon's title marker and opens its info window, which
            // shows the polygon title.
            Control.GetGoogleMap(nativeMap =>
            {
                nativeMap.AnimateCamera(CameraUpdateFactory.NewLatLng(polygonMarker.Position));
                polygonMarker.ShowInfoWindow();
            });
        }

        public void OnInfoWindowClick(Marker marker)
        {
            // Info-window taps are forwarded to the cluster manager, which passes taps on cluster
            // items to OnClusterItemInfoWindowClick.
            _clusterManager?.OnInfoWindowClick(marker);
        }
        
        public void OnClusterItemInfoWindowClick(Object? cluster)
        {
            // identify tapped marker
            if (cluster is GoogleClusterItem gci)
            {
                // The item's Id was copied from a MapMarker in UpdateMarkers, so it identifies the
                // element marker that produced this item.
                Guid id = gci.Id;
                if (Element?.Markers is null)
                {
                    _log.LogError("Trying to tap a marker when there is no marker in the Element");
                    return;
                }

                MapMarker? m = Element.Markers.FirstOrDefault(marker => marker.Id == id);
                if (m is null)
                {
                    _log.LogWarning("Cannot find a marker of tapped InfoWindow with id {0}. Probably a polygon marker is pressed?", id);
                    return;
                }

                Element.RaiseInfoWindowTappedEvent(m);
            }
        }

        /// <summary>
        /// Returning false when no cluster manager exists lets the map apply its default marker-tap
        /// handling.
        /// </summary>
        public bool OnMarkerClick(Marker? marker) => _clusterManager?.OnMarkerClick(marker) ?? false;

        public bool OnClusterClick(Com.Google.Maps.Android.Clustering.ICluster? cluster)
        {
            Control.GetGoogleMap(nativeMap =>
            {
                // Zooms one level closer on the cluster. For example, at zoom 14 it animates to
                // 15, but at 20.5 with a maximum of 21 the target 21.5 is not below the maximum,
                // so the camera only pans to the cluster.
                float newZoom = nativeMap.CameraPosition.Zoom + 1.0f;
                if (newZoom < nativeMap.MaxZoomLevel)
                    nativeMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(cluster!.Position, newZoom));
                else
                    nativeMap.AnimateCamera(CameraUpdateFactory.NewLatLng(cluster!.Position));
            });
            // True marks the tap as handled, so the map skips its default behaviour.
            return true;
        }

        public void OnCameraIdle()
        {
            // Runs after each camera movement settles. The cluster manager reclusters, the element
            // receives the current zoom, and markers are rebuilt only if the zoom now needs a
            // different marker size.
            _clusterManager?.OnCameraIdle();
            Control.GetGoogleMap(nativeMap =>
            {
                Element?.SetZoomInternally(nativeMap.CameraPosition.Zoom);
            });
            UpdateMarkers(false);
        }

        public void OnCameraMove()
        {
            // Called repeatedly while the camera moves, before OnCameraIdle; only the cluster
            // renderer is notified here.
            _cluseterRenderer?.RefreshZoomLevel();
        }


        protected override async void OnElementChanged(ElementChangedEventArgs<GoogleMapsView> e)
        {
            // Setting the same element again requires no work.
            if (e.OldElement == e.NewElement)
                return;
            
            MapView? oldMapView = null;
            if (e.OldElement is not null)
            {
                // Cleanup
                e.OldElement.OpenMarkerRequested -= Element_OpenMarkerRequested;
                e.OldElement.OpenPositionRequested -= Element_OpenPositionRequested;

                if (_clusterManager is not null)
                {
                    _clusterManager.ClearItems();
                    _clusterManager.Dispose();
                    _clusterManager = null;
                    _cluseterRenderer = null;
                }
                
                // Unsubscribe
                oldMapView = Control;
                // The old map is awaited so its listeners are removed before a new MapView is
                // created. Because the method is async void, the caller can continue before this
                // completes.
                GoogleMap nativeMapOld = await oldMapView.GetGoogleMapAsync();
                Uninitialize(nativeMapOld);
                _initializedNativeMap = null;
            }

            // Configure new element
            if (e.NewElement is not null && (Control is null || Control == oldMapView))
            {
                // Subscribes to the new element's requests. A new MapView is created only for the
                // first element or when the old element's view is being replaced.
                Element.OpenMarkerRequested += Element_OpenMarkerRequested;
                Element.OpenPositionRequested += Element_OpenPositionRequested;
                
                // Subscribe
                MapView mapView = new MapView(Context);
                // OnCreate receives the shared static bundle, and OnResume follows immediately
                // after.
                mapView.OnCreate(s_bundle);
                mapView.OnResume();
                
                SetNativeControl(mapView);
                if (oldMapView is not null)
                {
                    // The previous MapView is removed and disposed only after the new one has
                    // become the native control.
                    RemoveView(oldMapView);
                    oldMapView.Dispose();
                }

                Control.GetGoogleMap(nativeMap =>
                {
                    // Registers this renderer for every map event it handles; Uninitialize clears
                    // each of these.
                    nativeMap.SetOnPolygonClickListener(this);
                    nativeMap.SetOnInfoWindowClickListener(this);
                    nativeMap.SetOnMarkerClickListener(this);
                    nativeMap.SetOnCameraIdleListener(this);
                    nativeMap.SetOnCameraMoveListener(this);

                    nativeMap.MapType = GoogleMap.MapTypeNormal;
                    nativeMap.MyLocationEnabled = false;
                    nativeMap.UiSettings.MyLocationButtonEnabled = false;
                    nativeMap.UiSettings.CompassEnabled = false;
                    
                    // The map is now configured. If a layout pass has already happened, camera
                    // initialization runs now; otherwise OnLayout triggers it.
                    _ready = true;
                    if (_ready && _onLayout)
                        InitializeLogic();
                });
            }
            
            // Update properties
            UpdateMapType();
            // These run for the new element straight away, and each reaches the native map through
            // GetGoogleMap or returns early when there is no control.
            UpdateMarkers();
            UpdatePolygons();
            UpdatePolylines();
            
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only the four bound properties trigger a native refresh; every change is still
            // passed to the base class.
            if (e.PropertyName == GoogleMapsView.MarkersProperty.PropertyName)
                UpdateMarkers();
            else if (e.PropertyName == GoogleMapsView.PolygonsProperty.PropertyName)
                UpdatePolygons();
            else if (e.PropertyName == GoogleMapsView.PolylinesProperty.PropertyName)
                UpdatePolylines();
            else if (e.PropertyName == GoogleMapsView.MapTypeProperty.PropertyName)
                UpdateMapType();
            
            base.OnElementPropertyChanged(sender, e);
        }

        /// <summary>
        /// Detaches every listener this renderer sets, plus the map-click, long-click and
        /// my-location listeners. It then disables the location layer and disposes the managed map
        /// wrapper. A null map is ignored.
        /// </summary>
        private void Uninitialize(GoogleMap? nativeMap)
        {
            if (nativeMap is null)
                return;
            
            nativeMap.SetOnPolygonClickListener(null);
            nativeMap.SetOnInfoWindowClickListener(null);
            nativeMap.SetOnMarkerClickListener(null);
            nativeMap.SetOnCameraIdleListener(null);
            nativeMap.SetOnCameraMoveListener(null);
            nativeMap.SetOnMapClickListener(null);
            nativeMap.SetOnMapLongClickListener(null);
            nativeMap.SetOnMyLocationButtonClickListener(null);
            nativeMap.MyLocationEnabled = false;
            nativeMap.Dispose();
        }

        private void InitializeLogic()
        {
            Control.GetGoogleMap(nativeMap =>
            {
                // This is when controls are initialized and ready to use
                _initializedNativeMap = nativeMap;
                // Sets the initial camera to a fixed position at zoom level 6, with no tilt and no
                // bearing.
                nativeMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(new LatLng(47.424167, 9.370833), 6, 0, 0)));
                // Clearing both flags stops later layout passes from moving the camera again until
                // OnElementChanged sets up a new map.
                _ready = false;
                _onLayout = false;
            });
            
        }

        private void Element_OpenPositionRequested(object? sender, CameraMoveRequest e)
        {
            Control.GetGoogleMap(nativeMap =>
            {
                if (nativeMap is null)
                    return;
                
                // Viewing angle and bearing are cast to float for CameraPosition's tilt and
                // bearing. Animated chooses between a smooth move and an instant one.
                CameraUpdate c = CameraUpdateFactory.NewCameraPosition(new CameraPosition(
                    new LatLng(e.Position.Latitude, e.Position.Longitude),
                    e.Zoom, (float)e.ViewingAngle, (float)e.Bearing));
                
                if (e.Animated)
                    nativeMap.AnimateCamera(c);
                else
                    nativeMap.MoveCamera(c);
            });
        }
        
        private void Element_OpenMarkerRequested(object? sender, MapMarker e)
        {
            Control.GetGoogleMap(nativeMap =>
            {
                if (_cluseterRenderer is null)
                {
                    _log.LogError("Element_OpenMarkerRequested called when _cluseterRenderer is null");
                    return;
                }
                _log.LogDebug("Element_OpenMarkerRequested");
                
                // The marker id is handed to the cluster renderer before the camera zooms to the
                // maximum level at the marker's position.
                _cluseterRenderer.LastSelectedMarkerId = e.Id;
                // Post queues the animation on the view's message queue, so it runs after this map
                // callback has returned.
                Control.Post(() =>
                {
                    nativeMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(
                        new LatLng(e.Position.Latitude, e.Position.Longitude), nativeMap.MaxZoomLevel));
                });
            });
        }
        
        private void UpdateMapType()
        {
            Control.GetGoogleMap(nativeMap =>
            {
                // Values not listed here leave the current native map type unchanged.
                switch (Element.MapType)
                {
                    case MapType.Normal:
                        nativeMap.MapType = GoogleMap.MapTypeNormal;
                        break;
                    case MapType.Satellite:
                        nativeMap.MapType = GoogleMap.MapTypeSatellite;
                        break;
                    case MapType.Hybrid:
                        nativeMap.MapType = GoogleMap.MapTypeHybrid;
                        break;
                }
            });
        }

        private void UpdatePolylines()
        {
            if (Control is null)
                return;
            
            // Old polylines are removed even when the element now has none, so a null Polylines
            // list clears them from the map.
            if (_currentPolylines is not null)
            {
                foreach (Polyline p in _currentPolylines)
                    p.Remove();
                _currentPolylines = null;
            }
            
            GoogleMapsView element = Element;
            if (element?.Polylines is null)
                return;
            
            Control.GetGoogleMap(nativeMap =>
            {
                int length = element.Polylines.Count();
                Polyline[] array = new Polyline[length];
                // Android.Graphics.Color takes red, green, blue and alpha in that order; an alpha
                // of 128 makes the stroke about half opaque.
                Android.Graphics.Color colorMarkerStroke = new Android.Graphics.Color(187, 16, 16, 128);
                for (int i = 0; i < length; i++)
                {
                    MapPolyline polyline = element.Polylines[i];

                    var points = new Java.Util.ArrayList();
                    foreach (Core.Models.GeoPosition point in polyline.Points)
                        points.Add(new LatLng(point.Latitude, point.Longitude));

                    // Polylines are drawn geodesic and not clickable, with width
                    // 2.DpToPx(Context).
                    array[i] = nativeMap.AddPolyline(new PolylineOptions()
                        .Clickable(false)
                        .AddAll(points)
                        .InvokeColor(colorMarkerStroke)
                        .Geodesic(true)
                        .InvokeWidth(2.DpToPx(Context)));
                }

                _currentPolylines = array;
            });
        }


        private void UpdatePolygons()
        {
            if (Control is null)
                return;
            
            if (_currentPolygons is not null)
            {
                foreach (Polygon p in _currentPolygons)
                    p.Remove();
                _currentPolygons = null;
                // Title markers are removed together with their polygons, so the index pairing is
                // rebuilt from scratch.
                if (_currentPolygonMarkers is not null)
                    foreach (Marker m in _currentPolygonMarkers)
                        m.Remove();
                _currentPolygonMarkers = null;
            }
            
            GoogleMapsView element = Element;
            if (element?.Polygons is null)
                return;
            
            Control.GetGoogleMap(nativeMap =>
            {
                int length = element.Polygons.Count();
                Marker[] markers = new Marker[length];
                Polygon[] array = new Polygon[length];
                // An alpha of 0 makes colorClear fully transparent. It hides the polygon outline
                // and is the single pixel of each title marker's icon.
                var colorClear = new Android.Graphics.Color(1, 0, 0, 0);
                var colorMarkerFill = new Android.Graphics.Color(187, 16, 16, 77);
                for (int i = 0; i < length; i++)
                {
                    // empirically determine point for polygon title: top corner
                    double polygonLat = double.MinValue;
                    double polygonLon = double.MinValue;

                    MapPolygon polygon = element.Polygons[i];

                    var points = new Java.Util.ArrayList();
                    foreach (Core.Models.GeoPosition point in polygon.Points)
                    {
                        points.Add(new LatLng(point.Latitude, point.Longitude));
                        // Keeps the first point with the highest latitude. For example, points at
                        // latitudes 1, 3 and 3 give the first point at latitude 3, together with
                        // its longitude.
                        if (point.Latitude > polygonLat)
                        {
                            polygonLat = point.Latitude;
                            polygonLon = point.Longitude;
                        }
                    }
                    
                    // Create polygon in a neat way
                    array[i] = nativeMap.AddPolygon(new PolygonOptions()
                        .Clickable(true)
                        .AddAll(points)
                        .InvokeFillColor(colorMarkerFill)
                        .InvokeStrokeWidth(2.DpToPx(Context))
                        .InvokeStrokeColor(colorClear));
                    
                    using Android.Graphics.Bitmap bitmap = BitmapHelper.BitmapWithPixelSize(1, 1, colorClear);
                    
                    // A marker with a 1×1 transparent icon at that point carries the polygon
                    // title: it is invisible but can still show an info window.
                    markers[i] = nativeMap.AddMarker(new MarkerOptions()
                        .SetPosition(new LatLng(polygonLat, polygonLon))
                        .SetTitle(polygon.Title)
                        .SetSnippet(string.Empty)
                        .SetIcon(BitmapDescriptorFactory.FromBitmap(bitmap)));
                }
                
                // Both arrays are stored together, so index i in each refers to the same polygon.
                _currentPolygons = array;
                _currentPolygonMarkers = markers;
            });

        }

        private void UpdateMarkers(bool invalidateZoomCache = true)
        {
            MapView? controlRef = Control;
            if (controlRef is null)
                return;
            controlRef.GetGoogleMap(nativeMap =>
            {
                // With no markers, the cluster items are cleared and reclustered so none remain on
                // the map.
                GoogleMapsView? element = Element;
                if (element?.Markers is null)
                {
                    _clusterManager?.ClearItems(); _clusterManager?.Cluster();
                    return;
                }

                // Example: on camera idle (invalidateZoomCache false), if the new zoom yields the
                // same size as _markersLastRenderedSize, the rebuild is skipped; every other call
                // rebuilds regardless.
                int markerSize = element.GetDesiredMarkerSize(nativeMap.CameraPosition.Zoom);
                if (!invalidateZoomCache && _markersLastRenderedSize == markerSize)
                    return; // These are same markers with same size!
                
                _markersLastRenderedSize = markerSize;
                
                if (_clusterManager is not null)
                    _clusterManager.ClearItems();
                else
                {
                    // Created lazily on the first marker update, using the map from the callback.
                    // It is wired to this renderer's cluster listeners and to a
                    // GoogleClusterRenderer that is also kept in _cluseterRenderer.
                    _clusterManager = new ClusterManager(Context, nativeMap);
                    _clusterManager.SetAnimation(true);
                    _clusterManager.SetOnClusterItemInfoWindowClickListener(this);
                    _clusterManager.SetOnClusterClickListener(this);
                    _clusterManager.Renderer = _cluseterRenderer = new GoogleClusterRenderer(Context, nativeMap, _clusterManager);
                }
                
                // Each MapMarker becomes a cluster item with an icon generated at the current
                // marker size. The item keeps the marker's Id, which OnClusterItemInfoWindowClick
                // uses to find the marker again.
                foreach (MapMarker mapMarker in element.Markers)
                {
                    var gci = new GoogleClusterItem
                    {
                        Position = new LatLng(mapMarker.Position.Latitude, mapMarker.Position.Longitude),
                        Title = mapMarker.Title,
                        Snippet = mapMarker.Snippet,
                        Icon = mapMarker.GenerateImageIcon(markerSize),
                        Id = mapMarker.Id
                    };
                    _clusterManager.AddItem(gci);
                }
                
                // force cluster
                _clusterManager.Cluster();
            });
        }
    }

    /// <summary>
    /// Adapts a .NET delegate to the Java IOnMapReadyCallback interface.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class OnMapReadyCallback : Object, IOnMapReadyCallback
    {
        private readonly Action<GoogleMap> _handler;


        /// <summary>
        /// Used when the Java side creates the managed wrapper. _handler stays null in that case,
        /// and OnMapReady's null-conditional call then does nothing.
        /// </summary>
        public OnMapReadyCallback(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public OnMapReadyCallback(Action<GoogleMap> handler)
        {
            _handler = handler;
        }

        void IOnMapReadyCallback.OnMapReady(GoogleMap googleMap)
        {
            _handler?.Invoke(googleMap);
        }
    }
}
