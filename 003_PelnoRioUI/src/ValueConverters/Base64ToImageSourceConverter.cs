/*
 * Turns a bound base64 string into an image source for Xamarin.Forms bindings. It works one way
 * only: ConvertBack always gives null.
 */
using System;
using System.Globalization;
using System.IO;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class Base64ToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, empty or malformed text gives no image.
            if (value is string text && !string.IsNullOrEmpty(text))
            {
                try
                {
                    var bytes = System.Convert.FromBase64String(text);
                    // The stream factory wraps the same decoded bytes in a new MemoryStream on
                    // each call, so the image can be loaded more than once from one decode.
                    return ImageSource.FromStream(() => new MemoryStream(bytes));
                }
                catch (FormatException)
                {
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
