using System;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class CellFitWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Splits a container width into as many equal cells as fit: cells are at least 360
            // wide, or 160 for large tiles (parameter True). A 1000 wide container gives two cells
            // of 500, or six large tiles of 166; a container narrower than one cell gives one.
            if (!(value is double width) || width <= 0)
            {
                return -1d;
            }

            var minimumWidth = string.Equals(parameter?.ToString(), "True", StringComparison.OrdinalIgnoreCase) ? 160d : 360d;
            var cells = Math.Max(1, Math.Floor(width / minimumWidth));
            return Math.Floor(width / cells);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
