/*
 * Carries no settings; it only routes to the effect registered under its ID.
 */
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.Effects
{
    [Preserve(AllMembers = true)]
    public class NoBordersEffect : RoutingEffect
    {
        public NoBordersEffect() : base("PelnoRio.NoBordersEffect")
        {
        }
    }
}
