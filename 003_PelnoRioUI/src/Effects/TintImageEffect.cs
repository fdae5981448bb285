/*
 * Holds a single tint color, set as a plain property, for the platform effect routed by ID.
 */
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.Effects
{
    [Preserve(AllMembers = true)]
    public class TintImageEffect : RoutingEffect
    {
        public Color TintColor { get; set; }

        public TintImageEffect() : base("PelnoRio.TintImageEffect")
        {
        }
    }
}
