using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace PelnoRio.Droid.Helpers
{
    [MvvmCross.Preserve(AllMembers = true)]
    public static class AndroidExtensions
    {
        /// <summary>
        /// Device-independent units to pixels at the screen's density, e.g. 4 dp at 2.75 is 11 px.
        /// </summary>
        public static float DpToPx(this int dp, Context context)
            => dp * context.Resources.DisplayMetrics.Density;

        /// <summary>
        /// Tints the drawable with the colour where it is drawn (SRC_IN), through a blend-mode
        /// filter from API 29 on and the older Porter-Duff filter below.
        /// </summary>
        public static void SetSrcInColorFilter(this Drawable drawable, Color color)
        {
            if (ApiHelper.HasBlendModeColorFilter)
                drawable.SetColorFilter(new BlendModeColorFilter(color, BlendMode.SrcIn));
            else
                drawable.SetColorFilter(color, PorterDuff.Mode.SrcIn);
        }
    }
}
