/*
 * Converts a System.Drawing colour held by a view model into a Xamarin.Forms colour for binding.
 * It works one way only: ConvertBack gives null.
 */
using System;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class ColorToFormsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // View models hold System.Drawing colours; anything else gives the default colour.
            if (value is System.Drawing.Color color)
            {
                // The byte channels widen to the int overload of FromRgba, which takes 0 to 255
                // per channel; e.g. R = 255 becomes red 1.0 and A = 128 about 0.5.
                return Color.FromRgba(color.R, color.G, color.B, color.A);
            }

            return Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
