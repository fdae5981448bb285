using System;
using System.Collections.Generic;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.Views.GoogleMaps
{
	/// <summary>
	/// A Google map with markers, polygons and polylines, drawn by the platform renderer. The
	/// renderer follows the properties, moves the camera on OpenPositionRequested, opens a
	/// marker on OpenMarkerRequested, reports the zoom through SetZoomInternally and a tapped
	/// info window through RaiseInfoWindowTappedEvent.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class GoogleMapsView : View
	{
		public static readonly BindableProperty MarkersProperty = Create(nameof(Markers), typeof(IEnumerable<MapMarker>), null);
		public static readonly BindableProperty PolygonsProperty = Create(nameof(Polygons), typeof(IList<MapPolygon>), null);
		public static readonly BindableProperty PolylinesProperty = Create(nameof(Polylines), typeof(IList<MapPolyline>), null);
		public static readonly BindableProperty MapTypeProperty = Create(nameof(MapType), typeof(MapType), MapType.Normal);
		public static readonly BindableProperty TwoLineInfoWindowTitleProperty = Create(nameof(TwoLineInfoWindowTitle), typeof(string), null);
		public static readonly BindableProperty TwoLineInfoWindowSnippetProperty = Create(nameof(TwoLineInfoWindowSnippet), typeof(string), null);
		public static readonly BindableProperty SingleLineInfoWindowTitleProperty = Create(nameof(SingleLineInfoWindowTitle), typeof(string), null);

		private static BindableProperty Create(string name, Type type, object defaultValue)
			=> BindableProperty.Create(name, type, typeof(GoogleMapsView), defaultValue);

		public event EventHandler<MapMarker> InfoWindowTapped;
		public event EventHandler<MapMarker> OpenMarkerRequested;
		public event EventHandler<CameraMoveRequest> OpenPositionRequested;

		public IEnumerable<MapMarker> Markers { get => (IEnumerable<MapMarker>)GetValue(MarkersProperty); set => SetValue(MarkersProperty, value); }
		public IList<MapPolygon> Polygons { get => (IList<MapPolygon>)GetValue(PolygonsProperty); set => SetValue(PolygonsProperty, value); }
		public IList<MapPolyline> Polylines { get => (IList<MapPolyline>)GetValue(PolylinesProperty); set => SetValue(PolylinesProperty, value); }
		public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
		public string TwoLineInfoWindowTitle { get => (string)GetValue(TwoLineInfoWindowTitleProperty); set => SetValue(TwoLineInfoWindowTitleProperty, value); }
		public string TwoLineInfoWindowSnippet { get => (string)GetValue(TwoLineInfoWindowSnippetProperty); set => SetValue(TwoLineInfoWindowSnippetProperty, value); }
		public string SingleLineInfoWindowTitle { get => (string)GetValue(SingleLineInfoWindowTitleProperty); set => SetValue(SingleLineInfoWindowTitleProperty, value); }

		/// <summary>
		/// The camera zoom the map last settled at, as reported by the renderer.
		/// </summary>
		public float Zoom { get; private set; }

		public void OpenPosition(CameraMoveRequest request) => OpenPositionRequested?.Invoke(this, request);

		public void RaiseInfoWindowTappedEvent(MapMarker marker) => InfoWindowTapped?.Invoke(this, marker);

		public void SetZoomInternally(float zoom) => Zoom = zoom;

		/// <summary>
		/// Marker side in pixels for a camera zoom: small when zoomed out, growing by 8 per zoom
		/// level from zoom 10 on, at most 96.
		/// </summary>
		public int GetDesiredMarkerSize(float zoom) => (int)Math.Min(96, 32 + 8 * Math.Max(0, Math.Floor(zoom) - 10));
	}
}
