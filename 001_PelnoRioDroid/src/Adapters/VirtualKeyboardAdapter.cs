/*
 * Android keyboard adapter that always reports zero animation duration and zero height, and never
 * raises Appearing itself.
 */
using System;
using Android.Content;
using MvvmCross;
using PelnoRio.Core.Adapters;

namespace PelnoRio.Droid.Adapters
{
    [Preserve(AllMembers = true)]
    public class VirtualKeyboardAdapter : IVirtualKeyboardAdapter
    {
        public event EventHandler<bool> Appearing;
        public float AnimationDuration => 0.0F;
        public float Height => 0.0F;
    }
}
