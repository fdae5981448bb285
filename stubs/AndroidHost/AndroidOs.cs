// Stand-in for Mono.Android's system side (Android.OS, Android.Net, Android.Util,
// Android.Content.Res, Android.Locations): the build facts, bundles, uris, the display and its
// configuration, the log, and the location service. The phone's facts are settable, so the host
// can play a phone or a tablet, an old or a new Android.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    public static class Build
    {
        public static string Manufacturer { get; set; } = "Stand-in";
        public static string Model { get; set; } = "Host phone";
        public static string Device { get; set; } = "host";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
            public static string Release { get; set; } = "13";
        }
    }

    public enum BuildVersionCodes
    {
        JellyBeanMr1 = 17, Lollipop = 21, N = 24, O = 26, Q = 29, R = 30, S = 31, Tiramisu = 33
    }

    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public void Put(string key, object value) => _values[key] = value;
        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;
        public Java.Lang.Object Get(string key) => _values.TryGetValue(key, out var v) ? v as Java.Lang.Object : null;
        public object GetValue(string key) => _values.TryGetValue(key, out var v) ? v : null;
    }

    // Named by a using alias in 001; none of its members is called.
    public static class Environment
    {
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.Content.IParcelable
    {
        private readonly string _text;

        private Uri(string text) => _text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.Path).AbsoluteUri);

        public static string Encode(string s) => System.Uri.EscapeDataString(s);

        public string Scheme => _text.Contains(':') ? _text.Substring(0, _text.IndexOf(':')) : null;

        /// <summary>
        /// A relative or unparsable uri gives null here, whereas Android's parsed Uri still yields
        /// its path part.
        /// </summary>
        public string Path => System.Uri.TryCreate(_text, UriKind.Absolute, out var u)
            ? (u.IsFile ? u.LocalPath : System.Uri.UnescapeDataString(u.AbsolutePath)) : null;

        public string LastPathSegment => Path?.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault();

        public override string ToString() => _text;
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }

        internal void CopyFrom(DisplayMetrics other)
        {
            Density = other.Density;
            WidthPixels = other.WidthPixels;
            HeightPixels = other.HeightPixels;
        }
    }

    public interface IAttributeSet : Android.Runtime.IJavaObject { }
}

namespace Android.Content.Res
{
    // The one screen of this phone (Resources.System); every context reads it.
    public class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();

        public Configuration Configuration { get; } = new Configuration();

        // A phone of 1080 x 2340 px at density 2.75 (392 x 850 dp), with a 24 dp status bar and a
        // 48 dp navigation bar below the usable area.
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics { Density = 2.75f, WidthPixels = 1080, HeightPixels = 2208 };
        /// <summary>
        /// The sizes are fixed rather than read from a device, and DisplayMetrics' height is this
        /// height less the 48 dp navigation bar: 2340 − 48 × 2.75 = 2340 − 132 = 2208.
        /// </summary>
        public int RealHeightPixels { get; set; } = 2340;
        public int RealWidthPixels { get; set; } = 1080;

        // The framework's own dimensions, in px.
        public IDictionary<string, int> Dimensions { get; } = new Dictionary<string, int> { ["status_bar_height"] = 66 };

        /// <summary>
        /// defPackage is ignored, and only "dimen" names present in Dimensions resolve, to ids that
        /// follow the names' order there.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var names = Dimensions.Keys.ToList();
            return defType == "dimen" && names.Contains(name) ? 0x01050000 + names.IndexOf(name) + 1 : 0;
        }

        public int GetDimensionPixelSize(int id)
        {
            var names = Dimensions.Keys.ToList();
            var index = id - 0x01050000 - 1;
            return index >= 0 && index < names.Count ? Dimensions[names[index]] : throw new NotFoundException($"Resource ID #0x{id:x}");
        }

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    public class Configuration : Java.Lang.Object
    {
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public int SmallestScreenWidthDp { get; set; } = 392;
    }

    [Flags]
    public enum ScreenLayout { SizeSmall = 1, SizeNormal = 2, SizeLarge = 3, SizeXlarge = 4, SizeMask = 0x0f }

    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2, Square = 3 }

    public class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(Graphics.Color color) => DefaultColor = color;
        public Graphics.Color DefaultColor { get; }
        public static ColorStateList ValueOf(Graphics.Color color) => new ColorStateList(color);
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) => Provider = provider;

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public float Accuracy { get; set; }
        public long Time { get; set; }
    }

    public interface ILocationListener : Android.Runtime.IJavaObject
    {
        void OnLocationChanged(Location location);
    }

    // The phone's geocoder. This host has no map data: it knows the addresses the host gives it
    // (AddTestAddress, as a test provider is given its fixes) and answers those within 5 km of a
    // point, nearest first.
    public class Geocoder
    {
        private static readonly List<Address> s_addresses = new List<Address>();

        public static void AddTestAddress(Address address)
        {
            lock (s_addresses)
                s_addresses.Add(address);
        }

        public static IList<Address> GetFromLocation(double latitude, double longitude, int maxResults)
        {
            lock (s_addresses)
                return s_addresses
                    .Select(a => (Address: a, Km: Xamarin.Essentials.Location.CalculateDistance(latitude, longitude, a.Latitude, a.Longitude, Xamarin.Essentials.DistanceUnits.Kilometers)))
                    .Where(a => a.Km <= 5).OrderBy(a => a.Km).Take(maxResults).Select(a => a.Address).ToList();
        }
    }

    public class Address : Java.Lang.Object
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string PostalCode { get; set; }
        public string Locality { get; set; }
        public string CountryName { get; set; }
    }

    // The location service. This host has no receiver: it knows only the providers and fixes a
    // test (the host) adds, as Android's mock locations do.
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        private readonly Dictionary<string, Location> _providers = new Dictionary<string, Location>();
        private readonly List<(string Provider, ILocationListener Listener)> _listeners = new List<(string, ILocationListener)>();

        /// <summary>
        /// enabledOnly is ignored and only providers added by AddTestProvider are listed, whereas
        /// Android also lists its built-in providers such as "passive".
        /// </summary>
        public IList<string> GetProviders(bool enabledOnly) { lock (_providers) return _providers.Keys.ToList(); }

        public Location GetLastKnownLocation(string provider) { lock (_providers) return _providers.TryGetValue(provider, out var l) ? l : null; }

        /// <summary>
        /// minTimeMs and minDistanceM are ignored, so every fix later set for the provider reaches
        /// the listener with no throttling.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            lock (_providers)
                _listeners.Add((provider, listener));
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (_providers)
                _listeners.RemoveAll(l => l.Listener == listener);
        }

        public void AddTestProvider(string provider)
        {
            lock (_providers)
                _providers.TryAdd(provider, null);
        }

        public void SetTestProviderLocation(string provider, Location location)
        {
            ILocationListener[] listeners;
            lock (_providers)
            {
                // The provider need not have been added first, as Android requires; listeners are
                // called on the caller's thread after the lock is released, not on their own
                // looper.
                _providers[provider] = location;
                listeners = _listeners.Where(l => l.Provider == provider).Select(l => l.Listener).ToArray();
            }
            foreach (var listener in listeners)
                listener.OnLocationChanged(location);
        }
    }
}

// Namespaces 001 imports without using a member of them.
namespace Android.Media { internal static class NamespaceMarker { } }
namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }

    public static class OpenableColumns
    {
        public const string DisplayName = "_display_name";
        public const string Size = "_size";
    }
}
