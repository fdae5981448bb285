using MvvmCross;

namespace PelnoRio.Core.Models.Device
{
    /// <summary>
    /// Platform of the device. The names are sent to the server as they are.
    /// </summary>
    [Preserve(AllMembers = true)]
    public enum OSType
    {
        Android,
        iOS
    }
}
