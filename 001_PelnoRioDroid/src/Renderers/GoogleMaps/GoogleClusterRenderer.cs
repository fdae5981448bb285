namespace PelnoRio.Droid.Renderers.GoogleMaps
{
	using System;
	using Android.Content;
	using Android.Gms.Maps;
	using Android.Gms.Maps.Model;
	using Android.Graphics;
	using Android.Runtime;

	using Com.Google.Maps.Android.Clustering;
	using Com.Google.Maps.Android.Clustering.View;

	using MvvmCross;

	/// <summary>
	/// Custom cluster item compatible with Google Maps lib.
	/// </summary>
	[MvvmCross.Preserve(AllMembers = true)]
	public class GoogleClusterItem : Java.Lang.Object, IClusterItem
	{
		public GoogleClusterItem(IntPtr handle, JniHandleOwnership transfer)
			: base(handle, transfer)
		{
		}

		public GoogleClusterItem()
		{
		}

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		public Guid Id { get; set; }

		/// <inheritdoc />
		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		public LatLng Position { get; set; }

		/// <inheritdoc />
		/// <summary>
		/// Gets or sets the snippet.
		/// </summary>
		public string Snippet { get; set; }

		/// <inheritdoc />
		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Gets or sets the icon.
		/// </summary>
		public Bitmap Icon { get; set; }

		/// <inheritdoc />
		/// <summary>
		/// Releases the unmanaged resources used by the cluster item and optionally releases the managed resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The bitmap is disposed with the item, so it must not be shared with an item that
				// is still in use.
				Icon?.Dispose();
				Icon = null;
			}

			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Google Map cluster renderer.
	/// </summary>
	[MvvmCross.Preserve(AllMembers = true)]
	public class GoogleClusterRenderer : DefaultClusterRenderer
	{
		private readonly GoogleMap _map;
		/// <summary>
		/// Volatile, so readers see new values written by RefreshZoomLevel.
		/// </summary>
		private volatile float _currentZoom;
		private volatile float _maxZoom;
		private readonly object _lastSelectedMarkerLock = new object();

		private Guid _lastSelectedMarkerId;

		/// <summary>
		/// Gets or sets the id of last selected marker.
		/// </summary>
		public Guid LastSelectedMarkerId
		{
			get
			{
				lock (_lastSelectedMarkerLock)
				{
					return _lastSelectedMarkerId;
				}
			}

			set
			{
				lock (_lastSelectedMarkerLock)
				{
					_lastSelectedMarkerId = value;
				}
			}
		}

		public GoogleClusterRenderer(IntPtr handle, JniHandleOwnership transfer)
			: base(handle, transfer)
		{
		}

		public GoogleClusterRenderer(Context context, GoogleMap map, ClusterManager clusterManager)
			: base(context, map, clusterManager)
		{
			_map = map;

			_currentZoom = map.CameraPosition.Zoom;
			_maxZoom = map.MaxZoomLevel;
		}

		/// <inheritdoc />
		/// <summary>
		/// Before cluster item is rendered.
		/// </summary>
		protected override void OnBeforeClusterItemRendered(Java.Lang.Object item, MarkerOptions markerOptions)
		{
			// Other item types get the default marker.
			if (!(item is GoogleClusterItem googleClusterItem))
			{
				base.OnBeforeClusterItemRendered(item, markerOptions);
				return;
			}

			markerOptions.SetTitle(googleClusterItem.Title)
				.SetSnippet(googleClusterItem.Snippet)
				.SetPosition(googleClusterItem.Position);

			// Without an icon, the default marker icon stays.
			if (googleClusterItem.Icon != null)
			{
				markerOptions.SetIcon(BitmapDescriptorFactory.FromBitmap(googleClusterItem.Icon));
			}
		}

		/// <inheritdoc />
		/// <summary>
		/// When cluster item is already rendered.
		/// </summary>
		protected override void OnClusterItemRendered(Java.Lang.Object clusterItem, Marker marker)
		{
			base.OnClusterItemRendered(clusterItem, marker);

			var lastSelectedMarkerId = LastSelectedMarkerId;

			// The default Guid means no marker is selected.
			if (lastSelectedMarkerId == default)
			{
				return;
			}

			if (!(clusterItem is GoogleClusterItem googleClusterItem))
			{
				return;
			}

			if (googleClusterItem.Id != LastSelectedMarkerId)
			{
				return;
			}

			// Cleared before the window opens, so only the first rendering of the selected item
			// reopens it; later re-renders leave it closed.
			LastSelectedMarkerId = default;
			marker.ShowInfoWindow();
		}

		/// <inheritdoc />
		/// <summary>
		/// Define whether this cluster should be rendered as a cluster; never at the maximum zoom level.
		/// </summary>
		protected override bool ShouldRenderAsCluster(ICluster cluster)
		{
			// Clusters are never drawn once the zoom reaches the maximum, so items at the same
			// spot can still be told apart. Both values are cached, so RefreshZoomLevel must run
			// after the camera moves or the old zoom decides.
			return _currentZoom < _maxZoom && base.ShouldRenderAsCluster(cluster);
		}

		/// <summary>
		/// Refresh the zoom level.
		/// </summary>
		public void RefreshZoomLevel()
		{
			_currentZoom = _map.CameraPosition.Zoom;
			_maxZoom = _map.MaxZoomLevel;
		}
	}
}
