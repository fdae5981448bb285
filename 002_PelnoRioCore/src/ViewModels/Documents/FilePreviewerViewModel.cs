/*
 * Shows one downloaded local file under a title and offers a share action. Prepare takes the title
 * and path from a Data object, and ShareCommand passes the current FilePath to the sharing
 * adapter.
 */
using System;
using System.IO;
using System.Windows.Input;
using MvvmCross;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;

namespace PelnoRio.Core.ViewModels.Documents
{
    [Preserve(AllMembers = true)]
    public class FilePreviewerViewModel : ViewModelBase<FilePreviewerViewModel.Data>
    {
        public class Data
        {
            public string Title { get; }
            public string Path { get; }

            public Data(string title, string path)
            {
                // Null title or path is rejected when Data is built, so Prepare receives non-null
                // values.
                Title = title ?? throw new ArgumentNullException(nameof(title));
                Path = path ?? throw new ArgumentNullException(nameof(path));
            }
        }

        private ISharingAdapter _sharingAdapter;
        private string _title;
        public string _filePath;
        private ICommand _shareCommand;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string FilePath
        {
            get => _filePath;
            set => SetProperty(ref _filePath, value);
        }

        public ICommand ShareCommand => _shareCommand ?? (_shareCommand = new ExtendedMvxAsyncCommand(ShareFileAsync));

        public FilePreviewerViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter,
            ISharingAdapter sharingAdapter) : base(localeAdapter, deviceInfoAdapter)
        {
            _sharingAdapter = sharingAdapter;
        }

        /// <summary>
        /// Goes through the property setters so change notifications reach the bound view.
        /// </summary>
        public override void Prepare(Data parameter)
        {
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));

            Title = parameter.Title;

            FilePath = parameter.Path;
        }

        /// <summary>
        /// Shares whatever FilePath holds when the command runs.
        /// </summary>
        private async System.Threading.Tasks.Task ShareFileAsync()
        {
            await _sharingAdapter.ShareLocalFileAsync(FilePath);
        }
    }
}
