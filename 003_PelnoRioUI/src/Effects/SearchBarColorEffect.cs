/*
 * Holds a background color and two style names as free-form strings; nothing here checks the style
 * values.
 */
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.Effects
{
    [Preserve(AllMembers = true)]
    public class SearchBarColorEffect : RoutingEffect
    {
        public Color BackgroundColor { get; set; }

        public string SearchBarStyle { get; set; }
        public string BarStyle { get; set; }

        public SearchBarColorEffect() : base("PelnoRio.SearchBarColorEffect")
        {
        }
    }
}
