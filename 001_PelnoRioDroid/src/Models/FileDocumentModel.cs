/*
 * Presents a file on disk as a local document, named either by the file-name part of its path or
 * by a caller-supplied display name. Each open returns a new read-only file stream, and failures
 * such as a missing file come back as a faulted task rather than a thrown exception.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using PelnoRio.Core.Models;

namespace PelnoRio.Droid.Models
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class FileDocumentModel : ILocalDocumentModel
    {
        private readonly string _filePath;

        public FileDocumentModel(string filePath)
        {
            _filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));

            Name = Path.GetFileName(filePath);
        }

        public FileDocumentModel(string filePath, string displayedName)
        {
            _filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            
            Name = displayedName ?? throw new ArgumentNullException(nameof(displayedName));
        }

        public string Name { get; }

        public Task<Stream> OpenAsync()
        {
            try
            {
                return Task.FromResult((Stream)File.OpenRead(_filePath));
            }
            catch (Exception ex)
            {
                return Task.FromException<Stream>(ex);
            }
        }
    }
}
