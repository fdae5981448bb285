/*
 * Browses a tree of DocumentViewModel nodes, starting from a root list passed in through InData.
 * DocumentsStack holds the chain of opened directories from the root down, and Documents mirrors
 * whichever level is shown. Opening a directory pushes it onto the stack, GoUpAsync pops back to a
 * chosen ancestor, and GoToRootAsync empties the stack. Opening a file downloads it, then shows it
 * in FilePreviewerViewModel or hands it to the sharing adapter. New items come from an action
 * sheet or a drop. They are picked or photographed, named, and uploaded with Container and
 * DocumentsStack. Each created node is then added both to the tree and to the displayed list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Documents;
using PelnoRio.Core.Models.Device;
using PelnoRio.Core.Resources;
using PelnoRio.Core.Services.Documents;
using Microsoft.Extensions.Logging;
using Xamarin.Essentials.Interfaces;

namespace PelnoRio.Core.ViewModels.Documents
{
    [Preserve(AllMembers = true)]
    public class DocumentsBrowserViewModel : ViewModelBase<DocumentsBrowserViewModel.InData>
    {
        private readonly IDocumentsService _documentsService;
        private readonly ISharingAdapter _sharingAdapter;
        private readonly IDocumentPickerAdapter _documentPickerAdapter;
        private readonly IPermissions _permissions;

        private string _title;
        
        /// <summary>
        /// This is the same list instance received in InData, so adding at root level also changes
        /// the caller's list.
        /// </summary>
        private IList<DocumentViewModel> _rootDocuments;
        /// <summary>
        /// Null while the root level is shown.
        /// </summary>
        private DocumentViewModel _currentDirectory;

        private ICommand _openDocumentCommand;
        private ICommand _goToRootCommand;
        private ICommand _goUpCommand;
        private ICommand _createNewCommand;
        private ICommand _handleDropCommand;
        private bool _isLargeTilesMode;
        private ICommand _switchViewModeCommand;
        private bool _isRootDirectoryOpened;
        private bool _isCurrentDirectoryEmpty;

        public string Title
        {
            get => _title; 
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Passed unchanged to every file upload.
        /// </summary>
        private DocumentsContainer Container { get; set; }

        public ObservableCollection<DocumentViewModel> Documents { get; }

        public DocumentViewModel CurrentDirectory
        {
            get => _currentDirectory; 
            set => SetProperty(ref _currentDirectory, value);
        }

        /// <summary>
        /// Kept between Prepare and ViewAppeared and cleared once it has been opened.
        /// </summary>
        private DocumentViewModel PreselectedDocument { get; set; }

        public ICommand OpenDocumentCommand =>
            _openDocumentCommand ?? (_openDocumentCommand = new MvxAsyncCommand<DocumentViewModel>(OpenDocumentAsync));

        public ICommand GoToRootCommand =>
            _goToRootCommand ?? (_goToRootCommand = new MvxAsyncCommand(GoToRootAsync));

        public ICommand GoUpCommand =>
            _goUpCommand ?? (_goUpCommand = new MvxAsyncCommand<DocumentViewModel>(GoUpAsync));

        public ICommand CreateNewCommand =>
            _createNewCommand ?? (_createNewCommand = new MvxAsyncCommand(CreateNewAsync));

        public ICommand HandleDropCommand => _handleDropCommand ??
            (_handleDropCommand = new MvxAsyncCommand<IEnumerable<ILocalDocumentModel>>(UploadDocumentsAsync));

        public bool IsLargeTilesMode
        {
            get => _isLargeTilesMode;
            set => SetProperty(ref _isLargeTilesMode, value);
        }

        public ICommand SwitchViewModeCommand => _switchViewModeCommand ?? (
            _switchViewModeCommand = new MvxCommand(() => IsLargeTilesMode = !IsLargeTilesMode));

        /// <summary>
        /// The last element is the directory being shown, and an empty stack means the root.
        /// </summary>
        public ObservableCollection<DocumentViewModel> DocumentsStack { get; }

        public bool IsRootDirectoryOpened
        {
            get => _isRootDirectoryOpened;
            set => SetProperty(ref _isRootDirectoryOpened, value);
        }

        public bool IsCurrentDirectoryEmpty
        {
            get => _isCurrentDirectoryEmpty;
            set => SetProperty(ref _isCurrentDirectoryEmpty, value);
        }

        public DocumentsBrowserViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs, IMvxNavigationService navigationService, ILoggerFactory loggerFactory,
            IDocumentsService documentsService, ISharingAdapter sharingAdapter,
            IDocumentPickerAdapter documentPickerAdapter, IPermissions permissions)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _documentsService = documentsService;
            _sharingAdapter = sharingAdapter;
            _documentPickerAdapter = documentPickerAdapter;
            _permissions = permissions;

            // Set directly because the stack starts empty and no CollectionChanged event has fired
            // yet.
            _isRootDirectoryOpened = true;
            DocumentsStack = new ObservableCollection<DocumentViewModel>();
            DocumentsStack.CollectionChanged += (sender, e) => IsRootDirectoryOpened = DocumentsStack.Count == 0;

            Documents = new ObservableCollection<DocumentViewModel>();
            // The flag changes only through collection events. An empty root list still ends up
            // flagged as empty because the Clear in SetDisplayedDocuments raises an event.
            Documents.CollectionChanged += (sender, e) => IsCurrentDirectoryEmpty = Documents.Count == 0;
        }

        public override void Prepare(InData parameter)
        {
            _rootDocuments = parameter.Documents;

            // The root list is shown even with a preselected item, so a preselected file leaves
            // it behind once opened. ViewAppeared opens that item, because navigating from Prepare
            // happens before the view exists.
            if (parameter.Preselected != null)
	            PreselectedDocument = parameter.Preselected;
            SetDisplayedDocuments(_rootDocuments);

            Title = parameter.BrowserTitle;
            Container = parameter.Container;
        }

        public override void ViewAppeared()
        {
            // Cleared right after the fire-and-forget open starts, so a later reappearance does
            // not open it again.
            if (PreselectedDocument != null)
            {
                OpenDocumentAsync(PreselectedDocument).DiscardTask();
                PreselectedDocument = null;
            }

            base.ViewAppeared();
        }

        /// <summary>
        /// Copies items one by one into the bound collection, raising a change event for each. The
        /// source list itself is not bound.
        /// </summary>
        private void SetDisplayedDocuments(IList<DocumentViewModel> collection)
        {
            Documents.Clear();
            foreach(var item in collection)
                Documents.Add(item);
        }

        /// <summary>
        /// Returns a completed task only to fit MvxAsyncCommand.
        /// </summary>
        private Task GoToRootAsync()
        {
            DocumentsStack.Clear();
            CurrentDirectory = null;
            SetDisplayedDocuments(_rootDocuments);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Walks the stack from the top and removes every directory above the chosen one, which
        /// stays on the stack and becomes current. For example, with the stack [A, B, C],
        /// GoUpAsync(A) collects C and B, shows A.Children and leaves [A].
        /// </summary>
        private Task GoUpAsync(DocumentViewModel item)
        {
            var itemsToRemove = new List<DocumentViewModel>();
            foreach (var currentItem in DocumentsStack.Reverse())
            {
                if (currentItem == item)
                {
                    CurrentDirectory = currentItem;
                    SetDisplayedDocuments(currentItem.Children);
                    break;
                }

                itemsToRemove.Add(currentItem);
            }

            foreach (var docToRemove in itemsToRemove)
            {
                DocumentsStack.Remove(docToRemove);
            }

            return Task.CompletedTask;
        }

        private void RemoveDocumentFromCurrentLevel(DocumentViewModel item)
        {
            var container = DocumentsStack.LastOrDefault();
            if (container == null)
                _rootDocuments.Remove(item);
            else
                container.Children.Remove(item);

            Documents.Remove(item);
        }

        /// <summary>
        /// Adds the node to the model level, either the root list or the top directory's Children,
        /// and also to the displayed list. This way the item is still there after navigating away
        /// and back.
        /// </summary>
        private void AddDocumentToCurrentLevel(DocumentViewModel item)
        {
            var container = DocumentsStack.LastOrDefault();
            if (container == null)
                _rootDocuments.Add(item);
            else
                container.Children.Add(item);

            Documents.Add(item);
        }

        /// <summary>
        /// Directories are opened in place with no server call. Files are downloaded first.
        /// </summary>
        private async Task OpenDocumentAsync(DocumentViewModel item)
        {
            if (item.IsDirectory)
            {
                CurrentDirectory = item;
                DocumentsStack.Add(item);
                SetDisplayedDocuments(item.Children);
                return;
            }

            ApiClientResponse<string, string> downloadResult;
            // The loading dialog is disposed as soon as the download returns, before any
            // navigation or error message.
            using (Dialogs.Loading(string.Format(Resources[TransKey.DocumentsBrowserPageDialogLoadingDocument], item.Name)))
            {
                downloadResult = await _documentsService.DownloadDocumentAsync(item.FullPath, true);
            }

            // A response with neither data nor an error leads to no action.
            if (downloadResult.HasData)
            {
                // On iOS every file goes to the in-app previewer. On other platforms only image
                // paths do, and all other files are opened through the sharing adapter.
                if (DeviceInfoAdapter.OSInfo.Type == OSType.iOS || StringExtentions.IsImagePath(item.FullPath))
                {
                    await NavigateAsync<FilePreviewerViewModel, FilePreviewerViewModel.Data>(new FilePreviewerViewModel.Data(item.Name, downloadResult.Data));
                }
                else
                {
                    await _sharingAdapter.OpenLocalFileAsync(downloadResult.Data);
                }
            }
            else if (downloadResult.HasError)
            {
                ShowError(string.Format(Resources[TransKey.DocumentsBrowserPageErrorCannotDownload], item.Name, downloadResult.Error));
            }
        }

        private async Task CreateNewAsync()
        {
            // Only three options are offered. The returned label is compared with localized
            // strings to choose an action, and a cancel matches none of them, so nothing happens.
            var actionResult = await Dialogs.ActionSheetAsync(
                Resources[TransKey.DocumentsBrowserPageDialogCreateNewTitle],
                Resources[TransKey.DocumentsBrowserPageDialogCreateNewButtonCancel],
                null,
                null,
                new[]
                {
                    Resources[TransKey.DocumentsBrowserPageDialogCreateNewButtonUploadImage],
                    Resources[TransKey.DocumentsBrowserPageDialogCreateNewButtonMultipleImages],
                    Resources[TransKey.DocumentsBrowserPageDialogCreateNewButtonTakePhoto]
                });

            if (actionResult == Resources[TransKey.DocumentsBrowserPageDialogCreateNewButtonNewFolder])
            {
                await CreateNewFolderAsync();
            }
            else if (actionResult == Resources[TransKey.DocumentsBrowserPageDialogCreateNewButtonUploadFile])
            {
                await UploadFileAsync();
            }
            else if (actionResult == Resources[TransKey.DocumentsBrowserPageDialogCreateNewButtonUploadImage])
            {
                await UploadImageAsync();
            }
            else if (actionResult == Resources[TransKey.DocumentsBrowserPageDialogCreateNewButtonMultipleImages])
            {
                await UploadImagesAsync();
            }
            else if (actionResult == Resources[TransKey.DocumentsBrowserPageDialogCreateNewButtonTakePhoto])
            {
                await TakePhotoAsync();
            }
        }

        private async Task CreateNewFolderAsync()
        {
            var promptResult = await Dialogs.PromptAsync(new PromptConfig {
                Message = Resources[TransKey.DocumentsBrowserPageDialogNewFolderMessage],
                Title = Resources[TransKey.DocumentsBrowserPageDialogNewFolderTitle],
                OkText = Resources[TransKey.DocumentsBrowserPageDialogNewFolderButtonSave],
                CancelText = Resources[TransKey.DocumentsBrowserPageDialogNewFolderButtonCancel],
                Placeholder = Resources[TransKey.DocumentsBrowserPageDialogNewFolderPlaceholder]
            });

            // A cancelled prompt or an empty name does nothing. A whitespace-only name passes this
            // check.
            if (promptResult.Ok && !string.IsNullOrEmpty(promptResult.Text))
            {
                ApiClientResponse<DocumentViewModel, string> createdDirectory;
                using (Dialogs.Loading(Resources[TransKey.DocumentsBrowserPageDialogWorking]))
                {
                    // The stack is passed so the service can place the new directory under the
                    // opened path.
                    createdDirectory = await _documentsService.CreateNewDirectoryAsync(promptResult.Text, DocumentsStack);
                }

                if (createdDirectory.IsOk)
                {
                    AddDocumentToCurrentLevel(createdDirectory.Data);
                }
                else if (createdDirectory.HasError)
                {
                    ShowError(string.Format(Resources[TransKey.DocumentsBrowserPageErrorCannotCreateDirectory],
                        createdDirectory.Error));
                }
            }
        }

        private async Task UploadFileAsync()
        {
			// A null result means the picker was cancelled.
			var document = await _documentPickerAdapter.PickDocumentAsync();
			if (document == null)
				return;

			await UploadDocumentAsync(document);
        }

		private async Task UploadImageAsync()
        {
			var document = await _documentPickerAdapter.PickImageAsync();
			if (document == null)
				return;

			// Even a single image goes through the batch rename screen.
			await UploadImageDocumentsAsync(new []{ document });
        }

		private async Task UploadImagesAsync()
        {
			var documents = await _documentPickerAdapter.PickDocumentsAsync();
			if (documents == null || !documents.Any())
				return;

			await UploadImageDocumentsAsync(documents);
        }

        private Task UploadImageDocumentAsync(ILocalDocumentModel document)
        {
            return UploadImageDocumentsAsync(new[] {document});
        }

		private async Task UploadImageDocumentsAsync(IEnumerable<ILocalDocumentModel> documents)
		{
			// Awaits the rename screen's result. Null means it was dismissed, and otherwise each
			// item is uploaded in turn under the name chosen for it.
			var renameResult = await NavigateAsync<DocumentBatchRenameViewModel, IEnumerable<ILocalDocumentModel>, ObservableCollection<DocumentBatchRenameViewModel.ItemViewModel>>(documents);
			if (renameResult != null)
			{
				foreach (var resultData in renameResult)
				{
					await UploadDocumentAsync(resultData.DocumentModel, resultData.FileName.Value);
				}
			}
		}

        private async Task TakePhotoAsync()
        {
            // The camera is opened only after permission is granted. Otherwise an error is shown
            // and nothing is uploaded.
            var result = await _permissions.RequestCameraPermissionAsync(DeviceInfoAdapter);
            if (!result)
            {
                ShowError(Resources[TransKey.DocumentsPageErrorNoCameraPermission]);
                return;
            }

            var document = await _documentPickerAdapter.TakePhotoAsync();
            if (document == null)
                return;

            await UploadImageDocumentAsync(document);
        }

        /// <summary>
        /// Dropped documents are uploaded one after another, and each gets its own name prompt
        /// because no name is passed.
        /// </summary>
        private async Task UploadDocumentsAsync(IEnumerable<ILocalDocumentModel> documents)
        {
            foreach (var document in documents)
            {
                await UploadDocumentAsync(document);
            }
        }

        private async Task UploadDocumentAsync(ILocalDocumentModel documentModel, string documentName = null)
        {
            // waiting for the batch renamer to deinit, otherwise dialogs will reopen it
            await Task.Yield();

            ApiClientResponse<DocumentViewModel, string> uploadResult;
            bool retry;

            do
            {
                // The prompt is prefilled with the file name without its extension. Cancelling
                // abandons this upload.
                if (documentName == null)
                {
                    var promptResult = await Dialogs.PromptAsync(new PromptConfig {
                        Message = Resources[TransKey.DocumentsBrowserPageDialogRenameMessage],
                        Title = Resources[TransKey.DocumentsBrowserPageDialogRenameTitle],
                        OkText = Resources[TransKey.DocumentsBrowserPageDialogRenameButtonUpload],
                        CancelText = Resources[TransKey.DocumentsBrowserPageDialogRenameButtonCancel],
                        Placeholder = Resources[TransKey.DocumentsBrowserPageDialogRenamePlaceholder],
                        Text = Path.GetFileNameWithoutExtension(documentModel.Name)
                    });

                    if (!promptResult.Ok)
                        return;

                    documentName = promptResult.Text;
                }

                // For example, the name "Report" with the file "scan.JPG" gives "Report.JPG",
                // while an empty name keeps "scan.JPG".
                var name = string.IsNullOrEmpty(documentName)
                    ? documentModel.Name
                    : documentName + Path.GetExtension(documentModel.Name);

                using (Dialogs.Loading(Resources[TransKey.DocumentsBrowserPageDialogWorking]))
                {
                    uploadResult = await _documentsService.CreateNewFileAsync(Container, documentModel, name, DocumentsStack);
                }

                if (uploadResult.IsOk)
                {
                    AddDocumentToCurrentLevel(uploadResult.Data);
                    retry = false;
                }
                else if (uploadResult.HasError)
                {
                    // On retry the loop runs again with documentName already set, so the user is
                    // not prompted for the name a second time.
                    retry = await Dialogs.ConfirmAsync(
                        string.Format(Resources[TransKey.DocumentsBrowserPageDialogUploadErrorMessage],
                            uploadResult.Error),
                        Resources[TransKey.DocumentsBrowserPageDialogUploadErrorTitle],
                        Resources[TransKey.DocumentsBrowserPageDialogUploadErrorButtonTryAgain],
                        Resources[TransKey.DocumentsBrowserPageDialogUploadErrorButtonCancel]);
                }
                else
                {
                    // A result with neither data nor an error ends the loop without any message.
                    retry = false;
                }
            } while (retry);
        }

        /// <summary>
        /// Documents becomes the root list and is modified in place by uploads and new folders.
        /// </summary>
        [Preserve(AllMembers = true)]
        public class InData
        {
            public DocumentViewModel Preselected { get; set; }
            public IList<DocumentViewModel> Documents { get; set; }
            public string BrowserTitle { get; set; }
            public DocumentsContainer Container { get; set; }
        }
    }
}
