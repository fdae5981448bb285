using Android.App;
using Android.Content;
using PelnoRio.Core.Adapters;

namespace PelnoRio.Droid.Adapters
{
    /// <summary>
    /// Puts the text on the system clipboard as plain text, replacing what was there.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class ClipboardAdapter : IClipboardAdapter
    {
        public void CopyToClipboard(string text)
        {
            var clipboard = (ClipboardManager)Application.Context.GetSystemService(Context.ClipboardService);
            clipboard.PrimaryClip = ClipData.NewPlainText("text", text);
        }
    }
}
