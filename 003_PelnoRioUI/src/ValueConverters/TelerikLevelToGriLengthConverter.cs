using System;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class TelerikLevelToGriLengthConverter : IValueConverter
    {
        public GridLength Step { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A (group) level of n indents by n steps, e.g. level 2 with a step of 8 gives 16.
            var level = value is int number ? Math.Max(0, number) : 0;
            return new GridLength(Step.Value * level, Step.GridUnitType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
