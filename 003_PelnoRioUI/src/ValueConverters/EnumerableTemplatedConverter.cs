using System;
using System.Collections;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class EnumerableTemplatedConverter<T> : IValueConverter
    {
        public T Empty { get; set; }

        public T NotEmpty { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A sequence with at least one element gives NotEmpty; null, an empty sequence and
            // non-sequences give Empty.
            if (value is IEnumerable sequence && sequence.GetEnumerator().MoveNext())
            {
                return NotEmpty;
            }

            return Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
