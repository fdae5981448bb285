/*
 * Routes to a platform drop effect and gives shared code two events: Drop carries the dropped
 * local documents and Working carries a busy flag. RaiseDrop and RaiseWorking are the only way to
 * fire them from outside the class, and with no subscribers they do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MvvmCross;
using PelnoRio.Core.Models;
using Xamarin.Forms;

namespace PelnoRio.UI.Effects
{
    [Preserve(AllMembers = true)]
    public class MultitaskingDropEffect : RoutingEffect
    {
        public event EventHandler<IEnumerable<ILocalDocumentModel>> Drop;
        public event EventHandler<bool> Working;

        public MultitaskingDropEffect() : base("PelnoRio.MultitaskingDropEffect")
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RaiseDrop(IEnumerable<ILocalDocumentModel> files)
        {
            Drop?.Invoke(this, files);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RaiseWorking(bool working)
        {
            Working?.Invoke(this, working);
        }
    }
}
