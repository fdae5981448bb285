/*
 * Empty SegmentedControl subclass whose members the Preserve attribute keeps from linker
 * stripping.
 */
using Xamarin.Forms;

using Plugin.Segmented.Control;

namespace PelnoRio.UI.Views
{
	[MvvmCross.Preserve(AllMembers = true)]
	public class ExtendedSegmentedControl : SegmentedControl
	{
	}
}
