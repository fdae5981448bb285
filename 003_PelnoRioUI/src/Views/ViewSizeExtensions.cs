using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.Views
{
	[Preserve(AllMembers = true)]
	public static class ViewSizeExtensions
	{
		/// <summary>
		/// Width of the list column of a tablet master/detail page: a third of the page, at least
		/// the 300 the XAML starts with, at most 400.
		/// </summary>
		public static GridLength CalculateMenuWidth(this double width)
		{
			return new GridLength(System.Math.Max(300, System.Math.Min(400, width / 3)));
		}
	}
}
