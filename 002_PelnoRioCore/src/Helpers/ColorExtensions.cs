using System.Drawing;

namespace PelnoRio.Core.Helpers
{
    using MvvmCross;

    [Preserve(AllMembers = true)]
    public static class ColorExtensions
    {
        /// <summary>
        /// The same text always gives the same colour: a stable hash of the characters picks the
        /// hue, saturation and lightness stay fixed.
        /// </summary>
        public static Color GetUniqueColor(this string text)
        {
            var hash = 17;
            foreach (var c in text ?? string.Empty)
            {
                hash = unchecked(hash * 31 + c);
            }

            return FromHsl((hash & 0x7fffffff) % 360, 0.55, 0.5);
        }

        /// <summary>
        /// Black on light colours, white on dark ones, by the perceived brightness.
        /// </summary>
        public static Color GetContrastColor(this Color color) =>
            (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255 > 0.5 ? Color.Black : Color.White;

        private static Color FromHsl(double hue, double saturation, double lightness)
        {
            var chroma = (1 - System.Math.Abs(2 * lightness - 1)) * saturation;
            var x = chroma * (1 - System.Math.Abs(hue / 60 % 2 - 1));
            var m = lightness - chroma / 2;
            var (r, g, b) = hue < 60 ? (chroma, x, 0d) : hue < 120 ? (x, chroma, 0d) : hue < 180 ? (0d, chroma, x)
                : hue < 240 ? (0d, x, chroma) : hue < 300 ? (x, 0d, chroma) : (chroma, 0d, x);
            return Color.FromArgb((int)((r + m) * 255), (int)((g + m) * 255), (int)((b + m) * 255));
        }
    }
}
