using Android.Graphics;
using PelnoRio.UI.Views.GoogleMaps;

namespace PelnoRio.Droid.Helpers
{
    [MvvmCross.Preserve(AllMembers = true)]
    public static class MapMarkerExtensions
    {
        /// <summary>
        /// The marker's icon scaled to sizePx, with its sub-icon at half that size in the
        /// bottom-right corner. Null (the map's default marker) when the marker has no icon or it
        /// cannot be decoded. The caller owns the bitmap.
        /// </summary>
        public static Bitmap GenerateImageIcon(this MapMarker marker, int sizePx)
        {
            if (marker.Icon == null || marker.Icon.Length == 0)
                return null;

            var icon = Decode(marker.Icon, sizePx);
            if (icon == null || marker.SubIcon == null || marker.SubIcon.Length == 0)
                return icon;

            using var subIcon = Decode(marker.SubIcon, sizePx / 2);
            if (subIcon == null)
                return icon;

            var composed = icon.Copy(Bitmap.Config.Argb8888, true);
            icon.Dispose();
            new Canvas(composed).DrawBitmap(subIcon, composed.Width - subIcon.Width, composed.Height - subIcon.Height, null);
            return composed;
        }

        // The image scaled so its longer side is sidePx; null when the data is no image.
        private static Bitmap Decode(byte[] data, int sidePx)
        {
            using var decoded = BitmapFactory.DecodeByteArray(data, 0, data.Length);
            if (decoded == null)
                return null;
            var ratio = sidePx / (float)System.Math.Max(decoded.Width, decoded.Height);
            return Bitmap.CreateScaledBitmap(decoded, (int)(decoded.Width * ratio), (int)(decoded.Height * ratio), true);
        }
    }
}
