using MvvmCross;

namespace PelnoRio.Core.Adapters
{
    /// <summary>
    /// Sub-folders of the app's local storage.
    /// </summary>
    [Preserve(AllMembers = true)]
    public enum LocalStorageDirectory
    {
        Downloads
    }
}
