/*
 * Creates Android bitmaps, either as a solid-colour bitmap of a given pixel size or by decoding a
 * byte array, synchronously with BitmapFactory or asynchronously through FFImageLoading's
 * ImageService. Both decoders can scale the result so its longer side equals sideSizePx while
 * keeping the aspect ratio, and the default of -1 returns the decoded bitmap unscaled.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Graphics.Drawables;
using FFImageLoading;
using MvvmCross;
using Android.OS;
using FFImageLoading.Drawables;
using Microsoft.Extensions.Logging;

namespace PelnoRio.Droid.Helpers
{
	[MvvmCross.Preserve(AllMembers = true)]
	public static class BitmapHelper
	{
		public static Bitmap BitmapWithPixelSize(int width, int height, Color color)
		{
			// No extensions calls since it is here from inside extensions :)
			Bitmap bmp = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
			Canvas c = new Canvas(bmp);
			var p = new Paint { Color = color };
			c.DrawRect(new Rect(0, 0, width, height), p);

			return bmp;
		}

		public static Bitmap? BitmapFromData(byte[] data, int sideSizePx = -1)
		{
			var bmp = BitmapFactory.DecodeByteArray(data, 0, data.Length);
			if (sideSizePx == -1)
				return bmp;

			// resize required
			var ratio = sideSizePx / (float)Math.Max(bmp.Width, bmp.Height);
			// Example: a 400×200 image with sideSizePx 100 gives a ratio of 0.25 and a 100×50
			// result. The int casts truncate fractional pixels, and filtering is off.
			return Bitmap.CreateScaledBitmap(bmp, (int)(bmp.Width * ratio), (int)(bmp.Height * ratio), false);
		}

		public static async Task<Bitmap?> BitmapFromDataAsync(byte[] data, int sideSizePx = -1)
		{
#pragma warning disable CA2000
			var bmp = ((BitmapDrawable)await ImageService.Instance.LoadStream(_ => Task.FromResult<Stream>(new MemoryStream(data))).AsBitmapDrawableAsync()).Bitmap;
#pragma warning restore CA2000
			if (sideSizePx == -1)
				return bmp;

			// resize required
			var ratio = sideSizePx / (float)Math.Max(bmp.Width, bmp.Height);
			return Bitmap.CreateScaledBitmap(bmp, (int)(bmp.Width * ratio), (int)(bmp.Height * ratio), false);
		}
	}
}
