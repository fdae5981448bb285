/*
 * Replaces the default Forms list view renderer on Android so that IsRefreshing drives the
 * pull-to-refresh spinner of the native SwipeRefreshLayout that wraps the list. The layout is
 * taken from the control's parent on each element change and cleared on dispose. Each update is
 * posted to the layout's message queue.
 */
using System;
using System.ComponentModel;
using Android.Content;
using AndroidX.SwipeRefreshLayout.Widget;
using MvvmCross;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using Android.Views;
using Java.Lang;
using Xamarin.Forms.Platform.Android;
using PelnoRio.UI.Views;
using Object = Java.Lang.Object;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(ListView), typeof(PelnoRio.Droid.Renderers.ExtendedListViewRenderer))]

namespace PelnoRio.Droid.Renderers
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class ExtendedListViewRenderer : global::Xamarin.Forms.Platform.Android.ListViewRenderer
    {
        private SwipeRefreshLayout _refreshLayout;

        public ExtendedListViewRenderer(Context context) : base(context)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _refreshLayout = null;
            }
            
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            // The cast expects the base renderer to have put the native list inside a
            // SwipeRefreshLayout; any other parent type throws here.
            _refreshLayout = (SwipeRefreshLayout)Control.Parent;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsRefreshing changes are not passed to the base renderer, so only UpdateIsRefreshing
            // sets the spinner.
            if (e.PropertyName == ListView.IsRefreshingProperty.PropertyName)
            {
                UpdateIsRefreshing();
            }
            else
            {
                base.OnElementPropertyChanged(sender, e);
            }
        }

        protected void UpdateIsRefreshing()
        {
            if (_refreshLayout == null)
            {
                return;
            }

            // The value is read now, not inside the posted action, so the queued update applies
            // the state seen at the time of this change.
            var isRefreshing = Element.IsRefreshing;

            _refreshLayout.Post(() =>
            {
                // The field is checked again because disposal may null it between posting and
                // running.
                if (_refreshLayout != null)
                {
                    _refreshLayout.Refreshing = isRefreshing;
                }
            });
        }
    }
}
