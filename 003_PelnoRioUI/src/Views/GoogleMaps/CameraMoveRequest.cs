using MvvmCross;
using PelnoRio.Core.Models;

namespace PelnoRio.UI.Views.GoogleMaps
{
	/// <summary>
	/// Where to move a map's camera: position, zoom level, tilt and bearing in degrees, animated
	/// or not.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class CameraMoveRequest
	{
		public CameraMoveRequest(GeoPosition position, float zoom, bool animated, double viewingAngle, double bearing)
		{
			Position = position;
			Zoom = zoom;
			Animated = animated;
			ViewingAngle = viewingAngle;
			Bearing = bearing;
		}

		public GeoPosition Position { get; }
		public float Zoom { get; }
		public bool Animated { get; }
		public double ViewingAngle { get; }
		public double Bearing { get; }
	}
}
