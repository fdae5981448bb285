/*
 * Stores Guids in preferences as text and parses them back.
 */
using System;
using Xamarin.Essentials.Interfaces;


namespace PelnoRio.Core.Helpers
{
    using MvvmCross;

    [Preserve(AllMembers = true)]
    public static class PreferencesExtensions
    {
        public static Guid Get(this IPreferences self, string key, Guid defaultValue)
        {
            var strValue = self.Get(key, default(string));
            if (strValue == null)
            {
                return defaultValue;
            }

            // A missing key returns defaultValue, but text that does not parse returns Guid.Empty,
            // not defaultValue.
            return Guid.TryParse(strValue, out var guidValue) ? guidValue : default;
        }

        public static void Set(this IPreferences self, string key, Guid value)
        {
            // Guid.ToString() uses the hyphenated 8-4-4-4-12 hex form, which Guid.TryParse reads
            // back.
            self.Set(key, value.ToString());
        }
    }
}
