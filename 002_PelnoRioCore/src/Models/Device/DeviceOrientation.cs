using MvvmCross;

namespace PelnoRio.Core.Models.Device
{
    /// <summary>
    /// Orientation of the screen.
    /// </summary>
    [Preserve(AllMembers = true)]
    public enum DeviceOrientation
    {
        Portrait,
        Landscape
    }
}
