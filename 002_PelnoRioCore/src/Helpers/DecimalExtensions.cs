using System;
using System.Globalization;

namespace PelnoRio.Core.Helpers
{
    using MvvmCross;

    [Preserve(AllMembers = true)]
    public static class DecimalExtensions
    {
        /// <summary>
        /// Accepts a comma or a dot as the decimal separator, whatever the device culture, so
        /// "1,5" and "1.5" both give 1.5.
        /// </summary>
        public static bool TryParse(this string value, out decimal result) =>
            decimal.TryParse(value?.Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out result);

        /// <summary>
        /// Up to three decimals with a dot and no trailing zeros: 5 becomes "5", 1.250 "1.25".
        /// </summary>
        public static string ToShorterHumanizedString(this decimal value) =>
            value.ToString("0.###", CultureInfo.InvariantCulture);

        /// <summary>
        /// Rounds to cents, halves away from zero.
        /// </summary>
        public static decimal ToCurrencyRound(this decimal value) =>
            Math.Round(value, 2, MidpointRounding.AwayFromZero);
    }
}
