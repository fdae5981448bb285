using MvvmCross;
using System;

namespace PelnoRio.Core.Adapters
{
    /// <summary>
    /// Reports when the on-screen keyboard appears or hides, and its height.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IVirtualKeyboardAdapter
    {
        event EventHandler<bool> Appearing;
        float Height { get; }
    }
}
