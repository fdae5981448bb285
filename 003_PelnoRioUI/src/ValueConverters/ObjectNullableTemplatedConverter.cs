/*
 * Picks Null or NotNull, two values of type T, by whether the bound value is null. A value type's
 * default such as 0 still counts as not null, and ConvertBack gives null.
 */
using System;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class ObjectNullableTemplatedConverter<T> : IValueConverter
    {
        public T Null { get; set; }

        public T NotNull { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? Null : NotNull;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
