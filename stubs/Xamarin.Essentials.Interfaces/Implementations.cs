// Stand-in for Xamarin.Essentials.Interfaces (not served here): the Implementation classes the app
// creates, answering from this host (.NET runtime and OS) without calling Xamarin.Essentials'
// statics, which throw on net10.0.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    /// <summary>Network state from the host's network interfaces.</summary>
    public class ConnectivityImplementation : IConnectivity
    {
        /// <summary>
        /// Internet when an operational non-loopback interface has a gateway, Local when one is up
        /// without a gateway, None otherwise.
        /// </summary>
        public NetworkAccess NetworkAccess
        {
            get
            {
                var up = UpInterfaces().ToList();
                if (up.Count == 0)
                    return NetworkAccess.None;
                return up.Any(n => n.GetIPProperties().GatewayAddresses.Any(g => !g.Address.Equals(System.Net.IPAddress.Any)
                                                                                 && !g.Address.Equals(System.Net.IPAddress.IPv6Any)))
                    ? NetworkAccess.Internet
                    : NetworkAccess.Local;
            }
        }

        public IEnumerable<ConnectionProfile> ConnectionProfiles =>
            UpInterfaces().Select(n => n.NetworkInterfaceType switch
            {
                NetworkInterfaceType.Ethernet or NetworkInterfaceType.Ethernet3Megabit or NetworkInterfaceType.FastEthernetT
                    or NetworkInterfaceType.FastEthernetFx or NetworkInterfaceType.GigabitEthernet => ConnectionProfile.Ethernet,
                NetworkInterfaceType.Wireless80211 => ConnectionProfile.WiFi,
                NetworkInterfaceType.Wwanpp or NetworkInterfaceType.Wwanpp2 => ConnectionProfile.Cellular,
                _ => ConnectionProfile.Unknown
            }).Distinct().ToList();

        private static IEnumerable<NetworkInterface> UpInterfaces()
        {
            NetworkInterface[] all;
            try
            {
                all = NetworkInterface.GetAllNetworkInterfaces();
            }
            catch (NetworkInformationException)
            {
                return Enumerable.Empty<NetworkInterface>();
            }

            return all.Where(n => n.OperationalStatus == OperationalStatus.Up
                                  && n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                                  && n.GetIPProperties().UnicastAddresses.Any(a =>
                                      a.Address.AddressFamily == AddressFamily.InterNetwork
                                      || a.Address.AddressFamily == AddressFamily.InterNetworkV6));
        }
    }

    /// <summary>
    /// Checks or requests (the bool) a permission through the platform's Platform, which the host
    /// sets when it has runtime permissions (the Android host's Platform.Init). A desktop host has
    /// no runtime permission prompts: the process may use whatever the OS lets it, so there every
    /// permission is reported as granted.
    /// </summary>
    public class PermissionsImplementation : IPermissions
    {
        public static Func<Permissions.BasePermission, bool, Task<PermissionStatus>> Platform { get; set; }

        public Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Permissions.BasePermission, new()
            => Platform?.Invoke(new TPermission(), false) ?? Task.FromResult(PermissionStatus.Granted);

        public Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Permissions.BasePermission, new()
            => Platform?.Invoke(new TPermission(), true) ?? Task.FromResult(PermissionStatus.Granted);
    }

    /// <summary>
    /// Asks the platform's geocoder, which the platform sets; without one, asking for an address
    /// fails as on a platform without a geocoder.
    /// </summary>
    public class GeocodingImplementation : IGeocoding
    {
        public static Func<Location, Task<IEnumerable<Placemark>>> Platform { get; set; }

        public Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location)
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));
            if (Platform == null)
                throw new FeatureNotSupportedException("No geocoder is available on this device.");
            return Platform(location);
        }
    }

    /// <summary>
    /// The device the app runs on: the app runs as its Android head on a stand-in phone, so the platform
    /// is Android and the idiom a phone; the rest describes the host machine.
    /// </summary>
    public class DeviceInfoImplementation : IDeviceInfo
    {
        public string Model { get; } = ReadDmi("product_name") ?? RuntimeInformation.OSArchitecture.ToString();
        public string Manufacturer { get; } = ReadDmi("sys_vendor") ?? "Unknown";
        public string Name { get; } = Environment.MachineName;
        public string VersionString => Version.ToString();
        public Version Version { get; } = Environment.OSVersion.Version;
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;

        private static string ReadDmi(string name)
        {
            try
            {
                var value = File.ReadAllText(Path.Combine("/sys/class/dmi/id", name)).Trim();
                return value.Length == 0 ? null : value;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return null;
            }
        }
    }

    /// <summary>The running app, read from the entry assembly.</summary>
    public class AppInfoImplementation : IAppInfo
    {
        private readonly Assembly _assembly = Assembly.GetEntryAssembly() ?? typeof(AppInfoImplementation).Assembly;

        public string Name => _assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product
                              ?? _assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title
                              ?? PackageName;

        public string PackageName => _assembly.GetName().Name;

        /// <summary>The informational version without build metadata (after '+'), else the assembly version.</summary>
        public string VersionString
        {
            get
            {
                var informational = _assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                if (!string.IsNullOrEmpty(informational))
                    return informational.Split('+')[0];
                return Version.ToString(3);
            }
        }

        public Version Version => _assembly.GetName().Version ?? new Version(1, 0, 0, 0);

        public string BuildString => _assembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version ?? Version.ToString();
    }

    /// <summary>
    /// Captures with the platform's camera, which the host sets when it has one (the Android host's
    /// Platform.Init); without one a capture always ends as cancelled (null).
    /// </summary>
    public class MediaPickerImplementation : IMediaPicker
    {
        public static Func<MediaPickerOptions, Task<FileResult>> Platform { get; set; }

        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Platform?.Invoke(options) ?? Task.FromResult<FileResult>(null);
    }
}
