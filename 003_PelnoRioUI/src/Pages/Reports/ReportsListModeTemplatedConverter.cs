using System;
using System.Globalization;
using PelnoRio.Core.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PelnoRio.UI.Pages.Reports
{
    /// <summary>
    /// Converts ReportsListMode into other types
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ReportsListModeTemplatedConverter<T> : IValueConverter
    {
        /// <summary>
        /// Returned for ReportsListMode.Default, for any other enum value, and for a value that is
        /// not a ReportsListMode at all, including null.
        /// </summary>
        public T Default { get; set; }

        public T Active { get; set; }

        /// <summary>
        /// Returned only when the bound mode is ReportsListMode.NonActive.
        /// </summary>
        public T NonActive { get; set; }

        /// <summary>
        /// Convert using the specified value, targetType, parameter and culture.
        /// </summary>
        /// <returns>The convert.</returns>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture) =>
                value is ReportsListMode mode ? mode switch {
                    ReportsListMode.Default => Default,
                    ReportsListMode.Active => Active,
                    ReportsListMode.NonActive => NonActive,
                    _ => Default
                } : Default;

        /// <summary>
        /// Convert back using the specified value, targetType, parameter and culture.
        /// </summary>
        /// <returns>The convert back.</returns>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        public object ConvertBack (object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one-way only, so a TwoWay binding that writes back through this
            // converter will throw.
            throw new NotSupportedException ();
        }
    }
}
