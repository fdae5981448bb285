/*
 * Declares read-only device facts for shared code: screen size and bar sizes in points,
 * orientation, safe-area insets, device and OS details, and the device language. LocaleAdapter
 * reads DeviceLanguage and turns it into the app's CultureInfo.
 */
using MvvmCross;
using PelnoRio.Core.Models.Device;

namespace PelnoRio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IDeviceInfoAdapter
    {
        float ScreenWidthInPoints { get; }
        float ScreenHeightInPoints { get; }
        // iOS => iPhone and iPod
        float StatusBarHeightInPoints { get; }
        // iOS => iPhone without home button
        float SoftButtonsBarHeightInPoints { get; }
        // iOS => iPhone in landscape
        float SoftButtonsBarWidthInPoints { get; }
        DeviceOrientation Orientation { get; }
        Thickness<float> SafeAreaInsets { get; }
        DeviceInfo DeviceInfo { get; }
        OSInfo OSInfo { get; }
        /// <summary>
        /// LocaleAdapter replaces underscores with hyphens in this value, so platform forms such as
        /// "de_CH" are accepted.
        /// </summary>
        string DeviceLanguage { get; }
    }
}
