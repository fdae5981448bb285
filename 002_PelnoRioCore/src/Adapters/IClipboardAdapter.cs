/*
 * Declares one operation that places the given text on the clipboard.
 */
using MvvmCross;

namespace PelnoRio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IClipboardAdapter
    {
        void CopyToClipboard(string text);
    }
}
