using System;
using MvvmCross;
using PelnoRio.Core.Models;

namespace PelnoRio.UI.Views.GoogleMaps
{
	/// <summary>
	/// A marker on a GoogleMapsView; Icon and SubIcon are image bytes, the sub icon drawn over the
	/// icon's corner.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class MapMarker
	{
		public Guid Id { get; set; }
		public GeoPosition Position { get; set; }
		public string Title { get; set; }
		public string Snippet { get; set; }
		public byte[] Icon { get; set; }
		public byte[] SubIcon { get; set; }
	}
}
