/*
 * Chooses between two settable colors for a bound number. Negative decimal, double or float values
 * get NegativeColor. Anything else gets DefaultColor, including zero, other numeric types such as
 * int, and null.
 */
using System;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class NumberToColorConverter : IValueConverter
    {
        public Color NegativeColor { get; set; }

        public Color DefaultColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is decimal d)
            {
                return d < 0 ? NegativeColor : DefaultColor;
            }
            else if (value is double doubleValue)
            {
                // NaN compares false against zero, so a NaN double gets DefaultColor.
                return doubleValue < (double)0 ? NegativeColor : DefaultColor;
            }
            else if (value is float s)
            {
                return s < (float)0 ? NegativeColor : DefaultColor;
            }

            return DefaultColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }
    }
}
