/*
 * Turns drags on a grid splitter into calls to its UpdateGrid method, passing the distance moved
 * since the previous touch event converted from pixels to Forms units. Every touch event is
 * consumed, so the view keeps receiving the whole gesture.
 */
using Android.Content;
using MvvmCross;
using Xamarin.Forms;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using PelnoRio.UI.Views;

[assembly: ExportRenderer(typeof(GridSplitter), typeof(PelnoRio.Droid.Renderers.GridSplitterRenderer))]

namespace PelnoRio.Droid.Renderers
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class GridSplitterRenderer : VisualElementRenderer<GridSplitter>
    {
        private Point _lastPoint;

        public GridSplitterRenderer(Context context) : base(context)
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // Raw screen coordinates are used, so the deltas do not depend on where the
                    // splitter itself sits during the drag.
                    _lastPoint = new Point(e.RawX, e.RawY);
                    break;
                case MotionEventActions.Move:
                    // For example, a move from raw X 300 to 340 passes FromPixels(40) as the
                    // horizontal change, and the stored point then advances so the next move is
                    // measured from 340.
                    Element.UpdateGrid(Context.FromPixels(e.RawX - _lastPoint.X), Context.FromPixels(e.RawY - _lastPoint.Y));
                    _lastPoint = new Point(e.RawX, e.RawY);
                    break;
            }
            return true;
        }
    }
}
