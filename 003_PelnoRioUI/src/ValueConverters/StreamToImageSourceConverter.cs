/*
 * Wraps a bound Stream in an image source for display; any other value gives null, and converting
 * back is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class StreamToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Stream stream)
            {
                // The factory lambda hands back the same captured stream every time it is invoked,
                // rather than opening a new one.
                return ImageSource.FromStream(() => stream);
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
