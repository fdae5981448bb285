/*
 * Maps a bound boolean to one of two values of type T, such as two colours or two texts, set as
 * True and False on the converter's instance. It works one way only: ConvertBack gives null.
 */
using System;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class BooleanTemplatedConverter<T> : IValueConverter
    {
        /// <summary>
        /// Until set, True and False hold T's default, so an unset one gives null or zero.
        /// </summary>
        public T True { get; set; }

        public T False { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives True; false, null and non-booleans give False.
            return value is bool flag && flag ? True : False;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
