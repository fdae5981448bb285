/*
 * Holds shadow radius, color and X/Y offset as plain properties, so changing them after attaching
 * raises no change notification.
 */
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.Effects
{
    [Preserve(AllMembers = true)]
    public class ShadowEffect : RoutingEffect
    {
        public float Radius { get; set; }
        public Color Color { get; set; }
        public float DistanceX { get; set; }
        public float DistanceY { get; set; }

        public ShadowEffect() : base("PelnoRio.ShadowEffect")
        {
        }
    }
}
