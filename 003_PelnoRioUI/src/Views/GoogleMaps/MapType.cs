/*
 * Three map display modes; Normal is value zero and so the default.
 */
using MvvmCross;

namespace PelnoRio.UI.Views.GoogleMaps
{
    [Preserve(AllMembers = true)]
    public enum MapType
    {
        Normal,
        Satellite,
        Hybrid,
    }
}
