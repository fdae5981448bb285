/*
 * Represents one node of a document tree, either a file or a directory. Prepare fills the node
 * from an InData object. Reading ImagePath on an image file starts a background download, and the
 * getter returns null until it finishes. When the download succeeds, the local path is stored
 * through the property setter so bindings refresh. A one-slot semaphore makes overlapping getter
 * calls download at most once per successful result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Services.Documents;

namespace PelnoRio.Core.ViewModels.Documents
{
    [Preserve(AllMembers = true)]
    public class DocumentViewModel : ViewModelBase<DocumentViewModel.InData>
    {
        private readonly IDocumentsService _documentsService;
        /// <summary>
        /// Created with a count of 1, so only one DownloadImageAsync body runs at a time per
        /// instance. The re-check inside depends on this.
        /// </summary>
        private readonly SemaphoreSlim _imageDownloadedSemaphore;
        /// <summary>
        /// null means not yet resolved, empty means there is no image to show, and any other value
        /// is the downloaded local path.
        /// </summary>
        private string _imagePath;

        public string FullPath { get; private set; }
        public string Name { get; private set; }
        public string FileExtension { get; private set; }
        public IList<DocumentViewModel> Children { get; private set; }
        /// <summary>
        /// An empty Children list still counts as a directory; only null marks a file.
        /// </summary>
        public bool IsDirectory => Children != null;

        public string ImagePath
        {
            get
            {
                if (_imagePath == null)
                {
                    // The first read for an image returns null and starts the download. If the
                    // download fails, the field stays null, so a later read tries again.
                    if (FullPath != null && FullPath.IsImagePath())
                    {
                        // we don't have a value yet, download needed
                        DownloadImageAsync().DiscardTask();
                    }
                    else
                    {
                        // Non-image files get an empty string so later reads skip this check.
                        _imagePath = string.Empty;
                    }
                }

                return _imagePath;
            }
            set => SetProperty(ref _imagePath, value);
        }

        public DocumentViewModel(IDocumentsService documentsService)
            : base(null, null)
        {
            _documentsService = documentsService;
            _imageDownloadedSemaphore = new SemaphoreSlim(1);
        }

        public override void Prepare(InData parameter)
        {
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));

            FullPath = parameter.FullPath;
            Name = parameter.Name;
            Children = parameter.Children;

            if (IsDirectory)
            {
                FileExtension = null;
            }
            else
            {
                // For example, the name "Plan.PDF" gives ".pdf", and a name with no extension
                // gives an empty string.
                FileExtension = Path.GetExtension(Name).ToLower();
            }
        }

        private async Task DownloadImageAsync()
        {
            await _imageDownloadedSemaphore.WaitAsync();

            try
            {
                // first check again in case task was in queue before
                if (_imagePath != null)
                    return;

                // Only a successful result is stored. On failure nothing is assigned and the image
                // stays unresolved.
                var result = await _documentsService.DownloadDocumentAsync(FullPath, false);
                if (result.IsOk)
                {
                    ImagePath = result.Data;
                }
            }
            finally
            {
                // Released in finally, so a throwing download does not block later attempts.
                _imageDownloadedSemaphore.Release();
            }
        }

        /// <summary>
        /// Immutable values that Prepare copies into the node.
        /// </summary>
        [Preserve(AllMembers = true)]
        public class InData
        {
            public string FullPath { get; }
            public string Name { get; }
            public IList<DocumentViewModel> Children { get; }

            public InData(string fullPath, string name, IList<DocumentViewModel> children)
            {
                FullPath = fullPath;
                Name = name;
                Children = children;
            }
        }
    }
}
