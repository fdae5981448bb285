/*
 * Picks one of two values of type T, Default or NonDefault, by whether the bound value is null or
 * its type's default. It works one way only: ConvertBack gives null.
 */
using System;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class ObjectDefaultTemplatedConverter<T> : IValueConverter
    {
        public T Default { get; set; }

        public T NonDefault { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and the default of a value type (0, false, ...) give Default.
            if (value == null || (value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType()))))
            {
                return Default;
            }

            return NonDefault;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
