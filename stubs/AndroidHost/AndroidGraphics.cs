// Stand-in for Mono.Android's graphics (Android.Graphics): bitmaps as ARGB pixel arrays, a canvas
// that fills rectangles, colours, rectangles and drawables. PNG and JPEG are decoded (StbImageSharp);
// there is no encoder, so compressing throws, as Android does for a format it cannot handle.
using System;
using System.IO;
using StbImageSharp;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a) => Argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff);
        private Color(int argb) => Argb = argb;

        public int Argb { get; }
        public byte A => (byte)(Argb >> 24);
        public byte R => (byte)(Argb >> 16);
        public byte G => (byte)(Argb >> 8);
        public byte B => (byte)Argb;

        public static readonly Color Transparent = new Color(0);

        // "#RRGGBB" or "#AARRGGBB".
        public static Color ParseColor(string colorString)
        {
            // Colour names such as "red" are not understood here, and the leading # is optional; a
            // bad string throws from Convert, where Android throws IllegalArgumentException.
            var hex = colorString.TrimStart('#');
            var value = Convert.ToUInt32(hex, 16);
            return new Color((int)(hex.Length == 6 ? value | 0xff000000 : value));
        }

        public static implicit operator int(Color color) => color.Argb;
        public static Color FromArgb(int argb) => new Color(argb);
    }

    public class Bitmap : Java.Lang.Object
    {
        private Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
            Pixels = new int[width * height];
        }

        public int Width { get; }
        public int Height { get; }
        internal int[] Pixels { get; }

        public int GetPixel(int x, int y) => Pixels[y * Width + x];

        /// <summary>
        /// config and isMutable are ignored, and the result is always a plain copy of the pixels,
        /// whereas Android converts to the given config and can return an immutable bitmap.
        /// </summary>
        public Bitmap Copy(Config config, bool isMutable)
        {
            var copy = new Bitmap(Width, Height);
            Pixels.CopyTo(copy.Pixels, 0);
            return copy;
        }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);

        // Nearest-neighbour scaling.
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            // The filter argument is ignored, whereas Android filters bilinearly when it is true.
            var bmp = new Bitmap(dstWidth, dstHeight);
            for (var y = 0; y < dstHeight; y++)
                for (var x = 0; x < dstWidth; x++)
                    bmp.Pixels[y * dstWidth + x] = src.GetPixel(x * src.Width / dstWidth, y * src.Height / dstHeight);
            return bmp;
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
            => throw new NotSupportedException($"No {format} encoder on this host");

        public sealed class Config
        {
            private Config() { }
            public static readonly Config Argb8888 = new Config();
        }

        public sealed class CompressFormat
        {
            private readonly string _name;
            private CompressFormat(string name) => _name = name;
            public static readonly CompressFormat Jpeg = new CompressFormat("JPEG");
            public static readonly CompressFormat Png = new CompressFormat("PNG");
            public override string ToString() => _name;
        }
    }

    public static class BitmapFactory
    {
        // The image's pixels; null when the data is no image it can decode.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data[offset..(offset + length)], ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return null; }
            var bitmap = Bitmap.CreateBitmap(image.Width, image.Height, Bitmap.Config.Argb8888);
            for (var i = 0; i < bitmap.Pixels.Length; i++)
                bitmap.Pixels[i] = new Color(image.Data[4 * i], image.Data[4 * i + 1], image.Data[4 * i + 2], image.Data[4 * i + 3]);
            return bitmap;
        }
    }

    public class Canvas : Java.Lang.Object
    {
        private readonly Bitmap _bitmap;

        public Canvas(Bitmap bitmap) => _bitmap = bitmap;

        public void DrawRect(Rect r, Paint paint)
        {
            // The paint's colour overwrites each pixel in the clipped rectangle, whereas Android
            // blends it in using the paint's alpha and transfer mode.
            for (var y = Math.Max(0, r.Top); y < Math.Min(_bitmap.Height, r.Bottom); y++)
                for (var x = Math.Max(0, r.Left); x < Math.Min(_bitmap.Width, r.Right); x++)
                    _bitmap.Pixels[y * _bitmap.Width + x] = paint.Color;
        }

        // Copies the bitmap's pixels with its top-left corner at (left, top); no blending.
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            for (var y = 0; y < bitmap.Height; y++)
                for (var x = 0; x < bitmap.Width; x++)
                {
                    int tx = x + (int)left, ty = y + (int)top;
                    if (tx >= 0 && ty >= 0 && tx < _bitmap.Width && ty < _bitmap.Height)
                        _bitmap.Pixels[ty * _bitmap.Width + tx] = bitmap.GetPixel(x, y);
                }
        }
    }

    public class Paint : Java.Lang.Object
    {
        /// <summary>
        /// Starts as transparent (0), whereas Android's Paint starts as opaque black.
        /// </summary>
        public Color Color { get; set; }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) => Set(left, top, right, bottom);

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }

        public void Set(int left, int top, int right, int bottom) => (Left, Top, Right, Bottom) = (left, top, right, bottom);

        public string FlattenToString() => $"{Left} {Top} {Right} {Bottom}";
    }

    public class Point : Java.Lang.Object
    {
        public Point() { }
        public Point(int x, int y) => (X, Y) = (x, y);

        public int X;
        public int Y;
    }

    public class ColorFilter : Java.Lang.Object { }

    public enum BlendMode { SrcIn = 5 }

    public class BlendModeColorFilter : ColorFilter
    {
        public BlendModeColorFilter(int color, BlendMode mode) => (Color, Mode) = (color, mode);
        public int Color { get; }
        public BlendMode Mode { get; }
    }

    public static class PorterDuff
    {
        public enum Mode { SrcIn = 5 }
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) => (Color, Mode) = (color, mode);
        public Color Color { get; }
        public PorterDuff.Mode Mode { get; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public ColorFilter ColorFilter { get; private set; }

        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) => Bitmap = bitmap;
        public Bitmap Bitmap { get; }
    }
}
