using System.Collections.Generic;
using MvvmCross;
using PelnoRio.Core.Models;

namespace PelnoRio.UI.Views.GoogleMaps
{
	/// <summary>
	/// An area on a GoogleMapsView, with its title shown at its northernmost point.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class MapPolygon
	{
		public string Title { get; set; }
		public IEnumerable<GeoPosition> Points { get; set; }
	}

	/// <summary>
	/// A line through Points on a GoogleMapsView.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class MapPolyline
	{
		public IEnumerable<GeoPosition> Points { get; set; }
	}
}
