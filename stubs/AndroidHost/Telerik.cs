// Stand-in for Telerik UI for Xamarin's Android part: the native RadListView (item click listeners)
// and the Forms RadListView's renderer, whose control holds the native list. The host presses
// items with PerformItemClick / PerformItemLongClick, as a touch on a row would.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Telerik.XamarinForms.DataControls.RadListView), typeof(Telerik.XamarinForms.DataControlsRenderer.Android.ListViewRenderer))]

namespace Com.Telerik.Widget.List
{
    public class RadListView : global::Android.Widget.FrameLayout
    {
        private readonly List<IItemClickListener> _listeners = new List<IItemClickListener>();

        public RadListView(Context context) : base(context) { }

        public void AddItemClickListener(IItemClickListener listener) => _listeners.Add(listener);
        public void RemoveItemClickListener(IItemClickListener listener) => _listeners.Remove(listener);

        public void PerformItemClick(int position, MotionEvent e = null) { foreach (var l in _listeners.ToList()) l.OnItemClick(position, e); }
        public void PerformItemLongClick(int position, MotionEvent e = null) { foreach (var l in _listeners.ToList()) l.OnItemLongClick(position, e); }

        public interface IItemClickListener : global::Android.Runtime.IJavaObject
        {
            void OnItemClick(int p0, MotionEvent p1);
            void OnItemLongClick(int p0, MotionEvent p1);
        }
    }
}

namespace Telerik.XamarinForms.DataControlsRenderer.Android
{
    public class RadListViewContainer : global::Android.Widget.FrameLayout
    {
        public RadListViewContainer(Context context) : base(context) => AddView(ListView = new Com.Telerik.Widget.List.RadListView(context));

        public Com.Telerik.Widget.List.RadListView ListView { get; }
    }

    public class ListViewRenderer : Xamarin.Forms.Platform.Android.ViewRenderer<Telerik.XamarinForms.DataControls.RadListView, RadListViewContainer>
    {
        public ListViewRenderer(Context context) : base(context) { }

        protected override RadListViewContainer CreateNativeControl() => new RadListViewContainer(Context);

        /// <summary>
        /// This stub only creates the container with an empty native list and copies nothing from
        /// the Forms element into it, unlike Telerik's renderer, which fills the native list with
        /// the element's items.
        /// </summary>
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Telerik.XamarinForms.DataControls.RadListView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(CreateNativeControl());
        }
    }
}
