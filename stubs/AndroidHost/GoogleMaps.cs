// Stand-in for Google Play Services Maps (Android.Gms.Maps*) and the Maps Android Utils'
// clustering (Com.Google.Maps.Android.Clustering*). Nothing is drawn: the map keeps its camera,
// markers, polygons and polylines, and calls its listeners as a user's taps and camera moves would.
// The cluster manager puts items at the same spot into one cluster when the renderer says so.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Com.Google.Maps.Android.Clustering;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback : Android.Runtime.IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class MapView : Android.Widget.FrameLayout
    {
        private GoogleMap _map;

        public MapView(Context context) : base(context) { }

        public bool IsResumed { get; private set; }

        public void OnCreate(Android.OS.Bundle savedInstanceState) => _map ??= new GoogleMap();
        public void OnResume() => IsResumed = true;
        public void OnPause() => IsResumed = false;

        // The map is handed over on the main thread once created.
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            var map = _map ??= new GoogleMap();
            Post(() => callback.OnMapReady(map));
        }
    }

    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1, MapTypeSatellite = 2, MapTypeTerrain = 3, MapTypeHybrid = 4;

        private readonly List<Marker> _markers = new List<Marker>();
        private IOnCameraIdleListener _idle;
        private IOnCameraMoveListener _move;
        private IOnMarkerClickListener _markerClick;
        private IOnInfoWindowClickListener _infoWindowClick;
        private IOnPolygonClickListener _polygonClick;

        public int MapType { get; set; } = MapTypeNormal;
        public bool MyLocationEnabled { get; set; }
        public UiSettings UiSettings { get; } = new UiSettings();
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2, 0, 0);
        /// <summary>
        /// These limits are fixed here, while the real map reports a maximum zoom that depends on
        /// map type and location.
        /// </summary>
        public float MaxZoomLevel => 21;
        public float MinZoomLevel => 2;
        public IReadOnlyList<Marker> Markers => _markers.ToList();
        public List<Polygon> Polygons { get; } = new List<Polygon>();
        public List<Polyline> Polylines { get; } = new List<Polyline>();

        /// <summary>
        /// The update is applied at once, and the move and idle listeners are called synchronously
        /// inside this call, whereas the real map delivers them later on the main thread.
        /// </summary>
        public void MoveCamera(CameraUpdate update)
        {
            var p = update.Apply(CameraPosition);
            CameraPosition = new CameraPosition(p.Target, Math.Clamp(p.Zoom, MinZoomLevel, MaxZoomLevel), p.Tilt, p.Bearing);
            _move?.OnCameraMove();
            _idle?.OnCameraIdle();
        }

        /// <summary>
        /// The camera jumps exactly as in MoveCamera, unlike the real map, which animates the
        /// change over time.
        /// </summary>
        public void AnimateCamera(CameraUpdate update) => MoveCamera(update);

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, options);
            _markers.Add(marker);
            return marker;
        }

        public Polygon AddPolygon(PolygonOptions options)
        {
            var polygon = new Polygon(this, options);
            Polygons.Add(polygon);
            return polygon;
        }

        public Polyline AddPolyline(PolylineOptions options)
        {
            var polyline = new Polyline(this, options);
            Polylines.Add(polyline);
            return polyline;
        }

        internal void Remove(Java.Lang.Object shape)
        {
            _markers.Remove(shape as Marker);
            Polygons.Remove(shape as Polygon);
            Polylines.Remove(shape as Polyline);
        }

        /// <summary>
        /// The polygon listener is stored, but nothing in this stub ever invokes it.
        /// </summary>
        public void SetOnPolygonClickListener(IOnPolygonClickListener listener) => _polygonClick = listener;
        public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener listener) => _infoWindowClick = listener;
        public void SetOnMarkerClickListener(IOnMarkerClickListener listener) => _markerClick = listener;
        public void SetOnCameraIdleListener(IOnCameraIdleListener listener) => _idle = listener;
        public void SetOnCameraMoveListener(IOnCameraMoveListener listener) => _move = listener;
        /// <summary>
        /// These three listeners are dropped, so map taps, long presses and location-button taps
        /// never reach them, unlike on the real map.
        /// </summary>
        public void SetOnMapClickListener(IOnMapClickListener listener) { }
        public void SetOnMapLongClickListener(IOnMapLongClickListener listener) { }
        public void SetOnMyLocationButtonClickListener(IOnMyLocationButtonClickListener listener) { }

        // A tap on a marker: an unhandled one opens its info window, as the map does.
        public void PerformMarkerClick(Marker marker)
        {
            // The real map also moves the camera to the marker when the click is unhandled, but
            // this stub only opens the info window.
            if (_markerClick?.OnMarkerClick(marker) != true)
                marker.ShowInfoWindow();
        }

        public void PerformInfoWindowClick(Marker marker) => _infoWindowClick?.OnInfoWindowClick(marker);

        public interface IOnPolygonClickListener : Android.Runtime.IJavaObject { void OnPolygonClick(Polygon polygon); }
        public interface IOnInfoWindowClickListener : Android.Runtime.IJavaObject { void OnInfoWindowClick(Marker marker); }
        public interface IOnMarkerClickListener : Android.Runtime.IJavaObject { bool OnMarkerClick(Marker marker); }
        public interface IOnCameraIdleListener : Android.Runtime.IJavaObject { void OnCameraIdle(); }
        public interface IOnCameraMoveListener : Android.Runtime.IJavaObject { void OnCameraMove(); }
        public interface IOnMapClickListener : Android.Runtime.IJavaObject { void OnMapClick(LatLng point); }
        public interface IOnMapLongClickListener : Android.Runtime.IJavaObject { void OnMapLongClick(LatLng point); }
        public interface IOnMyLocationButtonClickListener : Android.Runtime.IJavaObject { bool OnMyLocationButtonClick(); }
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool MyLocationButtonEnabled { get; set; } = true;
        public bool CompassEnabled { get; set; } = true;
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(Func<CameraPosition, CameraPosition> apply) => Apply = apply;
        internal Func<CameraPosition, CameraPosition> Apply { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate(p => new CameraPosition(latLng, p.Zoom, p.Tilt, p.Bearing));
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(p => new CameraPosition(latLng, zoom, p.Tilt, p.Bearing));
        public static CameraUpdate NewCameraPosition(CameraPosition position) => new CameraUpdate(_ => position);
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) => (Latitude, Longitude) = (latitude, longitude);
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing) => (Target, Zoom, Tilt, Bearing) = (target, zoom, tilt, bearing);
        public LatLng Target { get; }
        public float Zoom { get; }
        public float Tilt { get; }
        public float Bearing { get; }
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(Android.Graphics.Bitmap bitmap) => Bitmap = bitmap;
        public Android.Graphics.Bitmap Bitmap { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image) => new BitmapDescriptor(image);
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public string Title { get; private set; }
        public string Snippet { get; private set; }
        public LatLng Position { get; private set; }
        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        private readonly Maps.GoogleMap _map;

        internal Marker(Maps.GoogleMap map, MarkerOptions options)
        {
            _map = map;
            (Title, Snippet, Position, Icon) = (options.Title, options.Snippet, options.Position, options.Icon);
        }

        public string Id { get; } = Guid.NewGuid().ToString();
        public string Title { get; }
        public string Snippet { get; }
        public LatLng Position { get; }
        public BitmapDescriptor Icon { get; }
        public bool IsInfoWindowShown { get; private set; }

        public void ShowInfoWindow()
        {
            foreach (var m in _map.Markers)
                m.IsInfoWindowShown = false;
            IsInfoWindowShown = true;
        }

        public void Remove() => _map.Remove(this);
    }

    public abstract class Shape : Java.Lang.Object
    {
        private readonly Maps.GoogleMap _map;

        protected Shape(Maps.GoogleMap map, ShapeOptions options) => (_map, Points) = (map, options.Points.ToList());

        public string Id { get; } = Guid.NewGuid().ToString();
        public IReadOnlyList<LatLng> Points { get; }

        public void Remove() => _map.Remove(this);
    }

    public sealed class Polygon : Shape { internal Polygon(Maps.GoogleMap map, PolygonOptions o) : base(map, o) { } }
    public sealed class Polyline : Shape { internal Polyline(Maps.GoogleMap map, PolylineOptions o) : base(map, o) { } }

    public abstract class ShapeOptions : Java.Lang.Object
    {
        internal List<LatLng> Points { get; } = new List<LatLng>();
        public bool IsClickable { get; protected set; }
    }

    public class PolygonOptions : ShapeOptions
    {
        public int FillColor { get; private set; }
        public int StrokeColor { get; private set; }
        public float StrokeWidth { get; private set; }

        public PolygonOptions Clickable(bool clickable) { IsClickable = clickable; return this; }
        /// <summary>
        /// Only a Java.Util.ArrayList is accepted here, and any other Iterable throws
        /// InvalidCastException, while the real AddAll takes any Iterable.
        /// </summary>
        public PolygonOptions AddAll(Java.Lang.IIterable points) { Points.AddRange(((Java.Util.ArrayList)points).Items.Cast<LatLng>()); return this; }
        public PolygonOptions InvokeFillColor(int color) { FillColor = color; return this; }
        public PolygonOptions InvokeStrokeColor(int color) { StrokeColor = color; return this; }
        public PolygonOptions InvokeStrokeWidth(float width) { StrokeWidth = width; return this; }
    }

    public class PolylineOptions : ShapeOptions
    {
        public int Color { get; private set; }
        public float Width { get; private set; }
        public bool IsGeodesic { get; private set; }

        public PolylineOptions Clickable(bool clickable) { IsClickable = clickable; return this; }
        public PolylineOptions AddAll(Java.Lang.IIterable points) { Points.AddRange(((Java.Util.ArrayList)points).Items.Cast<LatLng>()); return this; }
        public PolylineOptions InvokeColor(int color) { Color = color; return this; }
        public PolylineOptions InvokeWidth(float width) { Width = width; return this; }
        public PolylineOptions Geodesic(bool geodesic) { IsGeodesic = geodesic; return this; }
    }
}

namespace Com.Google.Android.Gms.Maps { internal static class NamespaceMarker { } }

namespace Com.Google.Maps.Android.Clustering
{
    public interface IClusterItem : global::Android.Runtime.IJavaObject
    {
        LatLng Position { get; }
        string Snippet { get; }
        string Title { get; }
    }

    public interface ICluster : global::Android.Runtime.IJavaObject
    {
        LatLng Position { get; }
        int Size { get; }
        ICollection<IClusterItem> Items { get; }
    }

    public class ClusterManager : Java.Lang.Object
    {
        private readonly List<IClusterItem> _items = new List<IClusterItem>();
        private IOnClusterItemInfoWindowClickListener _itemInfoWindowClick;
        private IOnClusterClickListener _clusterClick;

        public ClusterManager(Context context, global::Android.Gms.Maps.GoogleMap map)
        {
            Map = map;
            Renderer = new View.DefaultClusterRenderer(context, map, this);
        }

        internal global::Android.Gms.Maps.GoogleMap Map { get; }
        public View.IClusterRenderer Renderer { get; set; }
        public bool Animation { get; private set; }

        public void SetAnimation(bool animate) => Animation = animate;
        public void SetOnClusterItemInfoWindowClickListener(IOnClusterItemInfoWindowClickListener listener) => _itemInfoWindowClick = listener;
        public void SetOnClusterClickListener(IOnClusterClickListener listener) => _clusterClick = listener;

        public void AddItem(IClusterItem item) => _items.Add(item);
        public void ClearItems() => _items.Clear();

        /// <summary>
        /// Clustering runs synchronously and only through a DefaultClusterRenderer, so any other
        /// renderer makes this do nothing; the real manager clusters asynchronously with a
        /// zoom-dependent algorithm.
        /// </summary>
        public void Cluster() => (Renderer as View.DefaultClusterRenderer)?.Render(_items);

        public void OnCameraIdle() => Cluster();

        public void OnInfoWindowClick(global::Android.Gms.Maps.Model.Marker marker)
        {
            if ((Renderer as View.DefaultClusterRenderer)?.ItemOf(marker) is Java.Lang.Object item)
                _itemInfoWindowClick?.OnClusterItemInfoWindowClick(item);
        }

        /// <summary>
        /// Only cluster markers are handled here, so a tap on a single item marker always returns
        /// false.
        /// </summary>
        public bool OnMarkerClick(global::Android.Gms.Maps.Model.Marker marker)
            => (Renderer as View.DefaultClusterRenderer)?.ClusterOf(marker) is ICluster cluster && _clusterClick?.OnClusterClick(cluster) == true;

        public interface IOnClusterItemInfoWindowClickListener : global::Android.Runtime.IJavaObject { void OnClusterItemInfoWindowClick(Java.Lang.Object item); }
        public interface IOnClusterClickListener : global::Android.Runtime.IJavaObject { bool OnClusterClick(ICluster cluster); }
    }
}

namespace Com.Google.Maps.Android.Clustering.View
{
    public interface IClusterRenderer : global::Android.Runtime.IJavaObject { }

    // Draws each item as a marker, and items at one spot as one cluster marker when
    // ShouldRenderAsCluster says so (by default from four items on).
    public class DefaultClusterRenderer : Java.Lang.Object, IClusterRenderer
    {
        private readonly global::Android.Gms.Maps.GoogleMap _map;
        private readonly Dictionary<global::Android.Gms.Maps.Model.Marker, Java.Lang.Object> _itemMarkers = new Dictionary<global::Android.Gms.Maps.Model.Marker, Java.Lang.Object>();
        private readonly Dictionary<global::Android.Gms.Maps.Model.Marker, ICluster> _clusterMarkers = new Dictionary<global::Android.Gms.Maps.Model.Marker, ICluster>();

        public DefaultClusterRenderer(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public DefaultClusterRenderer(Context context, global::Android.Gms.Maps.GoogleMap map, ClusterManager clusterManager) => _map = map;

        public int MinClusterSize { get; set; } = 4;

        protected virtual void OnBeforeClusterItemRendered(Java.Lang.Object item, MarkerOptions markerOptions) { }
        protected virtual void OnClusterItemRendered(Java.Lang.Object clusterItem, global::Android.Gms.Maps.Model.Marker marker) { }
        protected virtual bool ShouldRenderAsCluster(ICluster cluster) => cluster.Size >= MinClusterSize;

        internal Java.Lang.Object ItemOf(global::Android.Gms.Maps.Model.Marker marker) => _itemMarkers.TryGetValue(marker, out var item) ? item : null;
        internal ICluster ClusterOf(global::Android.Gms.Maps.Model.Marker marker) => _clusterMarkers.TryGetValue(marker, out var cluster) ? cluster : null;

        internal void Render(IReadOnlyCollection<IClusterItem> items)
        {
            foreach (var marker in _itemMarkers.Keys.Concat(_clusterMarkers.Keys).ToList())
                marker.Remove();
            _itemMarkers.Clear();
            _clusterMarkers.Clear();
            // Items are grouped only when their coordinates match to five decimals, at any zoom,
            // so nearby but distinct points never cluster here, unlike the real distance-based
            // algorithm.
            foreach (var spot in items.GroupBy(i => (Math.Round(i.Position.Latitude, 5), Math.Round(i.Position.Longitude, 5))))
            {
                var cluster = new Cluster(spot.First().Position, spot.ToList());
                if (cluster.Size > 1 && ShouldRenderAsCluster(cluster))
                {
                    // A cluster marker gets the size as its title and no icon, and no
                    // cluster-render hooks run, unlike the real renderer, which draws a count
                    // icon.
                    _clusterMarkers[_map.AddMarker(new MarkerOptions().SetPosition(cluster.Position).SetTitle(cluster.Size.ToString()))] = cluster;
                    continue;
                }
                foreach (var item in spot.Cast<Java.Lang.Object>())
                {
                    var options = new MarkerOptions().SetPosition(((IClusterItem)item).Position);
                    OnBeforeClusterItemRendered(item, options);
                    var marker = _map.AddMarker(options);
                    _itemMarkers[marker] = item;
                    OnClusterItemRendered(item, marker);
                }
            }
        }

        private sealed class Cluster : Java.Lang.Object, ICluster
        {
            public Cluster(LatLng position, ICollection<IClusterItem> items) => (Position, Items) = (position, items);
            public LatLng Position { get; }
            public int Size => Items.Count;
            public ICollection<IClusterItem> Items { get; }
        }
    }
}
