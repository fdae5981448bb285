/*
 * Returns one of two settable values of type T, depending on whether the bound value is a
 * non-empty string. Null, non-string values and "" all get EmptyString.
 */
using System;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class StringTemplatedConverter<T> : IValueConverter
    {
        public T EmptyString { get; set; }

        public T NotEmptyString { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A string of only whitespace still counts as not empty here.
            if (value is string text && !string.IsNullOrEmpty(text))
            {
                return NotEmptyString;
            }

            return EmptyString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
