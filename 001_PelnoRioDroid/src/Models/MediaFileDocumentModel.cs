using System;
using System.IO;
using System.Threading.Tasks;

using Xamarin.Essentials;

using PelnoRio.Core.Models;

namespace PelnoRio.Droid.Models
{
    /// <summary>
    /// Name and file are both taken from the Essentials FileResult, so this model adds only a
    /// null check.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class MediaFileDocumentModel : ILocalDocumentModel
    {
        private readonly FileResult _mediaFile;

        public MediaFileDocumentModel(FileResult mediaFile)
        {
            _mediaFile = mediaFile ?? throw new ArgumentNullException(nameof(mediaFile));
        }

        public string Name => _mediaFile.FileName;

        public Task<Stream> OpenAsync()
        {
            // The captured photo is a file; Essentials' OpenReadAsync is platform code, which the
            // Essentials this builds against does not have.
            return Task.FromResult<Stream>(File.OpenRead(_mediaFile.FullPath));
        }
    }
}
