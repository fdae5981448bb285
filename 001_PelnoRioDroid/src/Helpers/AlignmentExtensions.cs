/*
 * Converts Xamarin.Forms TextAlignment values into Android text alignment and gravity flags. There
 * are separate horizontal and vertical variants because Start and End mean left and right on one
 * axis but top and bottom on the other.
 */
using Android.Views;
using MvvmCross;
using Xamarin.Forms;
using TextAlignment = Xamarin.Forms.TextAlignment;
using Microsoft.Extensions.Logging;

namespace PelnoRio.Droid.Helpers
{
	[MvvmCross.Preserve(AllMembers = true)]
	public static class AlignmentExtensions
	{
		internal static Android.Views.TextAlignment ToTextAlignment(this Xamarin.Forms.TextAlignment alignment)
		{
			switch (alignment)
			{
				case TextAlignment.Center:
					return Android.Views.TextAlignment.Center;
				case TextAlignment.End:
					return Android.Views.TextAlignment.ViewEnd;
				default:
					return Android.Views.TextAlignment.ViewStart;
			}
		}

		internal static GravityFlags ToHorizontalGravityFlags(this Xamarin.Forms.TextAlignment alignment)
		{
			switch (alignment)
			{
				case TextAlignment.Center:
					return GravityFlags.CenterHorizontal;
				case TextAlignment.End:
					return GravityFlags.End;
				default:
					return GravityFlags.Start;
			}
		}

		/// <summary>
		/// Unlike the horizontal mapping, Start here becomes Top and End becomes Bottom, while
		/// Center and any other value fall back to vertical centering.
		/// </summary>
		internal static GravityFlags ToVerticalGravityFlags(this Xamarin.Forms.TextAlignment alignment)
		{
			switch (alignment)
			{
				case TextAlignment.Start:
					return GravityFlags.Top;
				case TextAlignment.End:
					return GravityFlags.Bottom;
				default:
					return GravityFlags.CenterVertical;
			}
		}
	}
}
