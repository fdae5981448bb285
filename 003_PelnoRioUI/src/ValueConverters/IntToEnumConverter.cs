using System;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class IntToEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An enum value becomes its number, e.g. for a segment index.
            return value is Enum ? System.Convert.ToInt32(value) : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The number becomes the enum value of the bound property's type.
            var enumType = Nullable.GetUnderlyingType(targetType) ?? targetType;
            return value == null || !enumType.IsEnum ? null : Enum.ToObject(enumType, System.Convert.ToInt32(value));
        }
    }
}
