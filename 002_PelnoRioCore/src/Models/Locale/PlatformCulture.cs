using System;

namespace PelnoRio.Core.Models.Locale
{
    using MvvmCross;

    /// <summary>
    /// A platform culture name split into its language part and the rest: "pt-XX" gives "pt".
    /// </summary>
    [Preserve(AllMembers = true)]
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            if (string.IsNullOrEmpty(platformCultureString))
            {
                throw new ArgumentException("Expected culture identifier", nameof(platformCultureString));
            }

            var dashIndex = platformCultureString.Replace("_", "-").IndexOf("-", StringComparison.Ordinal);
            LanguageCode = dashIndex > 0 ? platformCultureString.Substring(0, dashIndex) : platformCultureString;
        }

        public string LanguageCode { get; }
    }
}
