/*
 * Holds a color and a borderless flag for the platform effect routed by ID; IsBorderless stays
 * false unless set.
 */
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.Effects
{
    [Preserve(AllMembers = true)]
    public class TransparentSelectableEffect : RoutingEffect
    {
        public Color Color { get; set; }
        public bool IsBorderless { get; set; }

        public TransparentSelectableEffect() : base("PelnoRio.TransparentSelectableEffect")
        {
        }
    }
}
