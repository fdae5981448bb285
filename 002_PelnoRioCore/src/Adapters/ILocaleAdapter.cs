/*
 * Exposes the culture chosen for the app; LocaleAdapter derives it from the device language.
 */
using MvvmCross;
using System.Globalization;

namespace PelnoRio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface ILocaleAdapter
    {
        CultureInfo CurrentCultureInfo { get; }
    }
}
