using System;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class EnumViewModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True when the enum value's name is one of the comma-separated names in the
            // parameter, e.g. ConstructionTime for "ConstructionTime,ConstructionTimeDirect".
            var name = value?.ToString();
            return name != null && Array.IndexOf((parameter?.ToString() ?? string.Empty).Split(','), name) >= 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
