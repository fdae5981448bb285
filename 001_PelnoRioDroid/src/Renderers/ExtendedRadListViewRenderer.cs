/*
 * Extends the Telerik RadListView renderer on Android so that a native long press on an item runs
 * the element's LongTapCommand, with that item as the parameter. The renderer registers itself as
 * the item click listener of the native list when an element attaches, and it removes itself on
 * dispose. Plain clicks are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Com.Telerik.Widget.List;
using MvvmCross;
using MvvmCross.Base;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControlsRenderer.Android;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms.Platform.Android;
using PelnoRio.UI.Views;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ExtendedRadListView), typeof(PelnoRio.Droid.Renderers.ExtendedRadListViewRenderer))]

namespace PelnoRio.Droid.Renderers
{
    public class ExtendedRadListViewRenderer : global::Telerik.XamarinForms.DataControlsRenderer.Android.ListViewRenderer, Com.Telerik.Widget.List.RadListView.IItemClickListener
    {
        public ExtendedRadListViewRenderer(Context context) : base(context)
        {
        }

        private ExtendedRadListView ExtendedElement => (ExtendedRadListView)Element;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Control.ListView.RemoveItemClickListener(this);
            }
            
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Telerik.XamarinForms.DataControls.RadListView> e)
        {
            base.OnElementChanged(e);
        
            Control.ListView.AddItemClickListener(this);
        }

        /// <summary>
        /// A plain click has no effect here; only the long-press callback does anything.
        /// </summary>
        public void OnItemClick(int p0, MotionEvent p1)
        {
        }

        public void OnItemLongClick(int p0, MotionEvent p1)
        {
            var command = ExtendedElement.LongTapCommand;
            if (command == null)
            {
                return;
            }

            // The position is used as an index into the source items that pass every filter
            // descriptor. For example, with items A, B and C and a filter that hides A, position 1
            // maps to C.
            var filteredItems = Element.ItemsSource
                .OfType<object>()
                .Where(next => Element.FilterDescriptors.All(filter => filter.PassesFilter(next)))
                .ToList();
            // A position past the end of the filtered list is ignored rather than throwing.
            if (filteredItems.Count > p0)
            {
                var tappedItem = filteredItems[p0];
                command.Execute(tappedItem);
            }
        }
    }
}
