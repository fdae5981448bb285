/*
 * Holds indicator and background colors as plain, non-bindable properties for the platform effect
 * routed by ID.
 */
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.Effects
{
    [Preserve(AllMembers = true)]
    public class RadListViewColorEffect : RoutingEffect
    {
        public Color IndicatorColor { get; set; }
        public Color BackgroundColor { get; set; }
        
        public RadListViewColorEffect() : base("PelnoRio.RadListViewColorEffect")
        {
        }
    }
}
