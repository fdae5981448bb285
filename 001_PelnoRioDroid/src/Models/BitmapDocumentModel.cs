/*
 * Presents an Android bitmap as a local document named after the local time it was wrapped. Each
 * open re-encodes the bitmap to JPEG at full quality into a new memory stream, and encoding errors
 * come back as a faulted task.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Android.Graphics;

using PelnoRio.Core.Models;

namespace PelnoRio.Droid.Models
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class BitmapDocumentModel : ILocalDocumentModel
    {   
        private readonly Bitmap _bitmap;

        public BitmapDocumentModel(Bitmap bitmap)
        {
            _bitmap = bitmap ?? throw new ArgumentNullException(nameof(bitmap));

            Name = DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss") + ".jpeg";
        }

        public string Name { get; }

        public Task<Stream> OpenAsync()
        {
            try
            {
                var memoryStream = new MemoryStream();
                _bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, memoryStream);
                // Compress leaves the position at the end of the written bytes, so without
                // rewinding a reader would get an empty stream.
                memoryStream.Position = 0;
                return Task.FromResult((Stream)memoryStream);
            }
            catch (Exception ex)
            {
                return Task.FromException<Stream>(ex);
            }
        }
    }
}
