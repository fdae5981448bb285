using System;
using System.Globalization;

using Microsoft.Extensions.Logging;

using MvvmCross;
using PelnoRio.Core;
using PelnoRio.Core.Models.Locale;

namespace PelnoRio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public class LocaleAdapter : ILocaleAdapter
    {
        private readonly ILogger<LocaleAdapter> _log;

        /// <summary>
        /// Source of the raw platform language string.
        /// </summary>
        private readonly IDeviceInfoAdapter _deviceInfoAdapter;
        /// <summary>
        /// Receives the exception when even the fallback culture cannot be created.
        /// </summary>
        private readonly IExceptionReporterAdapter _exceptionReporterAdapter;

        /// <summary>
        /// Null until CurrentCultureInfo is first read; later reads reuse it, so a device language
        /// change is not picked up for the lifetime of this instance.
        /// </summary>
        private CultureInfo _cachedCulture = null;

        /// <summary>
        /// Runs FindCurrentCultureInfo only while nothing is cached, stores the result and returns
        /// it.
        /// </summary>
        public CultureInfo CurrentCultureInfo
        {
            get => _cachedCulture = _cachedCulture ?? FindCurrentCultureInfo();
        }

        public LocaleAdapter(
            IDeviceInfoAdapter deviceInfoAdapter,
            IExceptionReporterAdapter exceptionReporterAdapter,
            ILogger<LocaleAdapter> log)
        {
            _deviceInfoAdapter = deviceInfoAdapter;
            _exceptionReporterAdapter = exceptionReporterAdapter;
            _log = log;
        }

        public CultureInfo FindCurrentCultureInfo()
        {
            // Obtain value from device
            var applicationCultureInfo = "en";
            applicationCultureInfo = ToDotnetLanguage(_deviceInfoAdapter.DeviceLanguage);

            // Create CultureInfo based on .NET language
            CultureInfo currentCultureInfo = null;

            // Only CultureNotFoundException is caught; any other exception from the constructor
            // propagates to the caller.
            try
            {
                currentCultureInfo = new CultureInfo(applicationCultureInfo);
            }
            catch (CultureNotFoundException ex)
            {
                try
                {
                    // The fallback is built from PlatformCulture's LanguageCode only, e.g. a code
                    // "pt" is retried as "pt-PT".
                    var cultureFallback = ToDotnetFallbackLanguage(new PlatformCulture(applicationCultureInfo));
                    _log.LogDebug(applicationCultureInfo + " failed, trying " + cultureFallback + " (" + ex.Message + ")");

                    currentCultureInfo = new CultureInfo(cultureFallback);
                }
                catch (CultureNotFoundException ex2)
                {
                    // Last resort after both names failed; the second error is logged, reported
                    // with no tags, and English is used.
                    _log.LogError(applicationCultureInfo + " couldn't be set, using 'en' (" + ex2.Message + ")");
                    _exceptionReporterAdapter.Log(ex2);
                    currentCultureInfo = new CultureInfo("en");
                }
            }

            return currentCultureInfo;
        }

        /// <summary>
        /// Turns a platform locale name into a .NET culture name: underscores become hyphens, e.g.
        /// "ms_MY" becomes "ms-MY" and then "ms", and four specific names are rewritten; anything
        /// else is returned after the hyphen change only.
        /// </summary>
        public string ToDotnetLanguage(string platformLanguage)
        {
            _log.LogDebug("Platform Language:" + platformLanguage);

            platformLanguage = platformLanguage.Replace("_", "-");

            // Comparisons are exact and case-sensitive, so e.g. "MS-my" passes through unchanged.
            if (platformLanguage == "ms-BN" || platformLanguage == "ms-MY" || platformLanguage == "ms-SG")
            {
                platformLanguage = "ms";
            }
            else if (platformLanguage == "in-ID" || platformLanguage == "in")
            {
                platformLanguage = "id-ID"; // Indonesian language/region (in old .NET for Android)
            }
            else if (platformLanguage == "gsw-CH")
            {
                platformLanguage = "de-CH"; // satisfy .NET culture by turning gsw-CH (Windows/.NET) into de-CH (German Switzerland)
            }
            else if (platformLanguage == "ae")
            {
                platformLanguage = "ar-AE"; // satisfy .NET culture by turning "ae" into "ar-AE" as Xamarin.iOS is populating [ar-AE] as "ae" only
            }

            _log.LogDebug(".NET Language/Locale: " + platformLanguage);

            return platformLanguage;
        }

        /// <summary>
        /// Builds the second-try culture name from the language code alone, dropping any region
        /// part except in the two cases below, which pick a fixed region.
        /// </summary>
        public string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            _log.LogDebug(".NET Fallback Language: " + platCulture.LanguageCode);

            var text = string.Empty;
            if (platCulture.LanguageCode == "pt")
            {
                text = "pt-PT"; // Fallback to Portuguese (Portugal)
            }
            else if (platCulture.LanguageCode == "gsw")
            {
                text = "de-CH"; // satisfy .NET culture by turning gsw (Xamarin.Android) into de-CH (German Switzerland)
            }
            else
            {
                // E.g. code "fr" gives "fr", a neutral culture name that can succeed where the
                // full name with a region failed.
                text = platCulture.LanguageCode;
            }

            _log.LogDebug(".NET Fallback Language/Locale: " + text + " (application-specific)");

            return text;
        }
    }
}
