namespace PelnoRio.Droid.Renderers.GoogleMaps
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Threading.Tasks;
	using Android.Gms.Maps;

	/// <summary>
	/// Google Maps extensions.
	/// </summary>
	[MvvmCross.Preserve(AllMembers = true)]
	public static class GoogleMapsExtensions
	{
		/// <summary>
		/// Get the Google Map instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Task<GoogleMap> GetGoogleMapAsync(this MapView self)
		{
			var comp = new TaskCompletionSource<GoogleMap>();

			self.GetMapAsync(new OnMapReadyCallback(map =>
			{
				// Completes the task when the map is ready; a second callback would make SetResult
				// throw.
				comp.SetResult(map);
			}));

			return comp.Task;
		}

		/// <summary>
		/// Get the google map instance.
		/// </summary>
		internal static void GetGoogleMap(
			this MapView self,
			Action<GoogleMap> callback)
		{
			// Checked at once, so a null fails at the call rather than later inside the map-ready
			// callback.
			if (callback == null)
			{
				throw new ArgumentNullException(nameof(callback));
			}

			self.GetMapAsync(new OnMapReadyCallback(map =>
			{
				callback(map);
			}));
		}
	}
}
