/*
 * Describes the operating system by type, version name and Version, and adds extension checks for
 * minimum Android and iOS versions. The version name must not be null, but Version may be.
 */
using System;

namespace PelnoRio.Core.Models.Device
{
    [MvvmCross.Preserve(AllMembers = true)]
    public sealed class OSInfo
    {
        public OSType Type { get; }

        public string VersionName { get; }

        public Version Version { get; }

        public OSInfo(OSType osType, string versionName, Version version)
        {
            Type = osType;
            VersionName = versionName ?? throw new ArgumentNullException(nameof(versionName));
            Version = version;
        }
    }

    [MvvmCross.Preserve(AllMembers = true)]
    public static class OSInfoExtensions
    {
        /// <summary>
        /// Lollipop / 5.0 and above
        /// </summary>
        public static bool IsAndroidLollipopOrNewer(this OSInfo info) => info.Type == OSType.Android && info.Version?.Major >= 21;

        /// <summary>
        /// With a null Version, Major becomes null, and null &gt;= 11 is false, so the check
        /// returns false rather than throwing.
        /// </summary>
        public static bool Is_iOS11_OrNewer(this OSInfo info) => info.Type == OSType.iOS && info.Version?.Major >= 11;
    }
}
