using System.Collections.Generic;
using System.Linq;
using Android.Views;
using PelnoRio.Core.Models;
using PelnoRio.Droid.Helpers;
using PelnoRio.Droid.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(PelnoRio.Droid.Effects.MultitaskingDropEffect), "MultitaskingDropEffect")]

namespace PelnoRio.Droid.Effects
{
    /// <summary>
    /// Platform side of PelnoRio.UI.Effects.MultitaskingDropEffect: files dragged from another app
    /// (split screen, API 24 and up) and dropped on the element's view are handed to the effect's
    /// Drop as documents, between Working(true) and Working(false).
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class MultitaskingDropEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            if (ApiHelper.HasDragAndDrop)
                Container.Drag += OnDrag;
        }

        protected override void OnDetached()
        {
            if (ApiHelper.HasDragAndDrop)
                Container.Drag -= OnDrag;
        }

        private void OnDrag(object sender, Android.Views.View.DragEventArgs e)
        {
            // Accepting the drag at its start is what lets the drop arrive here.
            if (e.Event.Action != DragAction.Drop)
            {
                e.Handled = e.Event.Action == DragAction.Started || e.Event.Action == DragAction.Entered;
                return;
            }

            var effect = Element.Effects.OfType<UI.Effects.MultitaskingDropEffect>().FirstOrDefault();
            var clip = e.Event.ClipData;
            if (effect == null || clip == null)
            {
                e.Handled = false;
                return;
            }

            effect.RaiseWorking(true);
            var documents = new List<ILocalDocumentModel>();
            for (var i = 0; i < clip.ItemCount; i++)
            {
                var uri = clip.GetItemAt(i).Uri;
                if (uri != null)
                    documents.Add(new UriDocumentModel(Container.Context, uri));
            }
            effect.RaiseDrop(documents);
            effect.RaiseWorking(false);
            e.Handled = true;
        }
    }
}
