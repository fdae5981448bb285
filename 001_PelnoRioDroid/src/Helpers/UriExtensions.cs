using System;
using Android.Content;
using Android.Provider;
using Uri = Android.Net.Uri;

namespace PelnoRio.Droid.Helpers
{
    [MvvmCross.Preserve(AllMembers = true)]
    public static class UriExtensions
    {
        /// <summary>
        /// The name the content's provider gives it (its display name), else the last segment of
        /// the uri's path, else a name made from the current time.
        /// </summary>
        public static string GetSuggestedFileName(this Uri uri, ContentResolver contentResolver)
        {
            var cursor = contentResolver.Query(uri, new[] { OpenableColumns.DisplayName }, null, null, null);
            try
            {
                if (cursor != null && cursor.MoveToFirst())
                {
                    var index = cursor.GetColumnIndex(OpenableColumns.DisplayName);
                    var name = index >= 0 ? cursor.GetString(index) : null;
                    if (!string.IsNullOrWhiteSpace(name))
                        return name;
                }
            }
            finally
            {
                cursor?.Close();
            }

            return uri.LastPathSegment ?? DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss");
        }
    }
}
