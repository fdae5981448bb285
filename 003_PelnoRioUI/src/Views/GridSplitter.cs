using System;
using MvvmCross;
using Xamarin.Forms;

namespace PelnoRio.UI.Views
{
	/// <summary>
	/// A bar in its own column (or row) of a Grid; dragging it by dx (dy) widens the column (row)
	/// before it, which the star columns after it give up. The platform renderer reports the drag.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class GridSplitter : View
	{
		public void UpdateGrid(double dx, double dy)
		{
			if (!(Parent is Grid grid))
				return;
			int column = Grid.GetColumn(this), row = Grid.GetRow(this);
			// A star or auto column before the splitter ends where the splitter starts.
			if (dx != 0 && column > 0)
			{
				var before = grid.ColumnDefinitions[column - 1];
				before.Width = new GridLength(Math.Max(0, (before.Width.IsAbsolute ? before.Width.Value : X) + dx));
			}
			if (dy != 0 && row > 0)
			{
				var before = grid.RowDefinitions[row - 1];
				before.Height = new GridLength(Math.Max(0, (before.Height.IsAbsolute ? before.Height.Value : Y) + dy));
			}
		}
	}
}
