/*
 * Lets the user edit the base names of a set of local documents before handing them back to the
 * caller, and rejects names that two documents share. Prepare wraps each incoming document in an
 * ItemViewModel built by the view-model loader. Every item's FileName gets the same
 * DocumentFileNameRule, which keeps a reference to the shared item collection, so each check sees
 * the current names of all items. Upload validates every name and closes with the collection only
 * when all are valid. Removing the last item, or cancelling, closes without passing a result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.Validations.Base;

namespace PelnoRio.Core.ViewModels.Documents
{
    /// <summary>
    /// Allows the batch rename of document files.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class DocumentBatchRenameViewModel : ViewModelBase<IEnumerable<ILocalDocumentModel>, ObservableCollection<DocumentBatchRenameViewModel.ItemViewModel>>
    {
        private readonly IMvxViewModelLoader _viewModelLoader;

        #region Properties

        private ICommand _removeDocumentCommand;
        public ICommand RemoveDocumentCommand => _removeDocumentCommand ?? (_removeDocumentCommand = new MvxAsyncCommand<ItemViewModel>(RemoveDocumentsAsync));

        private ICommand _cancelCommand;
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new MvxAsyncCommand(CancelAsync));

        private ICommand _uploadDocumentsCommand;
        public ICommand UploadDocumentsCommand => _uploadDocumentsCommand ?? (_uploadDocumentsCommand = new MvxAsyncCommand(UploadDocumentsAsync));

        private ObservableCollection<ItemViewModel> _documentModels;
        /// <summary>
        /// Documents to be uploaded.
        /// </summary>
        public ObservableCollection<ItemViewModel> DocumentModels
        {
            get => _documentModels;
            set => SetProperty(ref _documentModels, value);
        }
        #endregion

        #region Constructor

        public DocumentBatchRenameViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            IMvxViewModelLoader viewModelLoader,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _viewModelLoader = viewModelLoader;
        }
        #endregion

        #region Lifecycle

        public override void Prepare(IEnumerable<ILocalDocumentModel> parameter)
        {
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));

            _documentModels = new ObservableCollection<ItemViewModel>();
            // One rule instance is shared by all items and holds a reference to _documentModels.
            // Items added later in this loop, or removed later by RemoveDocumentsAsync, are
            // therefore counted whenever any name is checked.
            var rule = new DocumentFileNameRule(_documentModels);
            foreach (var next in parameter)
            {
                // The loader runs the item's Prepare with the document, and Prepare creates
                // FileName, so the rule can only be added after this call.
                var item = (ItemViewModel)_viewModelLoader.LoadViewModel(new MvxViewModelRequest<ItemViewModel>(), next, null);
                item.FileName.Validations.Add(rule);

                _documentModels.Add(item);
            }

            // The backing field was assigned directly, so the change notification is raised here
            // once the collection is filled.
            RaisePropertyChanged(nameof(DocumentModels));
        }
        #endregion

        #region Commands

        private async Task RemoveDocumentsAsync(ItemViewModel model)
        {
            // Because the shared rule holds this same collection, removing an item also drops its
            // name from the duplicate comparison.
            DocumentModels.Remove(model);

            // With nothing left to rename, the view closes without passing a result, the same as
            // CancelAsync.
            if (!DocumentModels.Any())
                await CloseAsync();
        }

        private async Task UploadDocumentsAsync()
        {
            // Validate runs on every item, not just until the first failure, so each item's
            // IsValid and error state reflect the current names.
            foreach (var item in DocumentModels)
                item.FileName.Validate();

            // On success the same collection, carrying the edited names, is returned to the
            // caller. Otherwise the view stays open and shows the duplicate-name message.
            if (DocumentModels.All(x => x.FileName.IsValid))
                await CloseAsync(DocumentModels);
            else
                ShowError(Resources["DuplicateImageFileNameMessage"]);
        }

        private async Task CancelAsync()
        {
            await CloseAsync();
        }
        #endregion

        /// <summary>
        /// One row per document: it holds the source document, its editable base name, and its
        /// extension, which is kept out of the editable name.
        /// </summary>
        [MvvmCross.Preserve(AllMembers = true)]
        public class ItemViewModel : ViewModelBase<ILocalDocumentModel>
        {
            public ILocalDocumentModel DocumentModel { get; private set; }

            public ValidatableObject<string> FileName { get; set; }

            private string _fileExtension;

            public string FileExtension
            {
                get => _fileExtension;
                private set => SetProperty(ref _fileExtension, value);
            }

            private Stream _imageStream;
            public Stream ImageStream
            {
                get => _imageStream;
                private set => SetProperty(ref _imageStream, value);
            }

            /// <summary>
            /// Required for navigtaion states
            /// </summary>
            public ItemViewModel() : base(null, null)
            {
            }

            public override void Prepare(ILocalDocumentModel parameter)
            {
                DocumentModel = parameter ?? throw new ArgumentNullException(nameof(parameter));

                // Example: "Report.PDF" gives the extension ".pdf" and the FileName value
                // "Report". The extension is lower-cased, but the base name keeps its case.
                FileExtension = Path.GetExtension(DocumentModel.Name).ToLower();
                FileName = new ValidatableObject<string>()
                {
                    Value = Path.GetFileNameWithoutExtension(DocumentModel.Name)
                };
            }

            public async override Task Initialize()
            {
                await base.Initialize();
                // The document's content is opened only at initialization, after Prepare has set
                // DocumentModel.
                ImageStream = await DocumentModel.OpenAsync();
            }
        }
    }

    /// <summary>
    /// Fails a name that is null, or that at least two items in the given collection currently
    /// share. It compares against the live FileName values.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class DocumentFileNameRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }

        public ObservableCollection<DocumentBatchRenameViewModel.ItemViewModel> ImageFiles { get; private set; }

        public DocumentFileNameRule(ObservableCollection<DocumentBatchRenameViewModel.ItemViewModel> images)
        {
            ImageFiles = images;
        }

        public bool Check(string value)
        {
            if (value == null || ImageFiles == null)
                return false;

            // Example: with items named "a", "a" and "b", checking "a" finds a group of 2 and
            // fails, while checking "b" passes. The default string comparison is case-sensitive,
            // so "A" and "a" do not clash.
            return !ImageFiles.GroupBy(x => x.FileName.Value).Any(group => group.Count() > 1 && group.Key == value);
        }
    }
}
