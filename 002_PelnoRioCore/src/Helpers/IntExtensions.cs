/*
 * Integer helpers: one formats a value with three fixed decimals in the invariant culture, and the
 * other raises a value to a power by repeated squaring.
 */
using System.Globalization;


namespace PelnoRio.Core.Helpers
{
    using MvvmCross;

    [Preserve(AllMembers = true)]
    public static class IntExtensions
    {
        public static string ToHumanizedString(this int intValue) =>
            intValue.ToString("0.000", CultureInfo.InvariantCulture);

        public static int Pow(this int x, uint pow)
        {
            int ret = 1;
            while (pow != 0)
            {
                // Example: 3.Pow(5), where 5 is binary 101. The first pass gives ret=3 and x=9.
                // The second pass skips the multiply and gives x=81. The third pass gives ret=243.
                if ((pow & 1) == 1)
                    ret *= x;
                x *= x;
                pow >>= 1;
            }
            return ret;
        }
    }
}
