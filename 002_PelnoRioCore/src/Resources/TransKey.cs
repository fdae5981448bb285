/*
 * Gathers the localisation keys of the documents browser as string constants, each made by nameof
 * from an AppStrings member, so a constant's value is that member's own name:
 * DocumentsBrowserPageDialogWorking holds "DocumentsBrowserPageDialogWorking". Because nameof is
 * resolved at compile time the fields can be const, and renaming or removing an AppStrings entry
 * breaks the build here rather than leaving a key string that no longer matches. Callers pass a
 * constant to the LocalizedResources indexer in place of a literal key such as those
 * UserAuthService uses.
 */
using PelnoRio.Core.Localization;

namespace PelnoRio.Core.Resources
{
    using MvvmCross;

    /// <summary>
    /// AppStrings keys of the documents browser, for LocalizedResources' indexer.
    /// </summary>
    [Preserve(AllMembers = true)]
    public static class TransKey
    {
        /// <summary>
        /// Keys of the create-new dialog: six button labels first, then its title.
        /// </summary>
        public const string DocumentsBrowserPageDialogCreateNewButtonCancel = nameof(AppStrings.DocumentsBrowserPageDialogCreateNewButtonCancel);
        public const string DocumentsBrowserPageDialogCreateNewButtonMultipleImages = nameof(AppStrings.DocumentsBrowserPageDialogCreateNewButtonMultipleImages);
        public const string DocumentsBrowserPageDialogCreateNewButtonNewFolder = nameof(AppStrings.DocumentsBrowserPageDialogCreateNewButtonNewFolder);
        public const string DocumentsBrowserPageDialogCreateNewButtonTakePhoto = nameof(AppStrings.DocumentsBrowserPageDialogCreateNewButtonTakePhoto);
        public const string DocumentsBrowserPageDialogCreateNewButtonUploadFile = nameof(AppStrings.DocumentsBrowserPageDialogCreateNewButtonUploadFile);
        public const string DocumentsBrowserPageDialogCreateNewButtonUploadImage = nameof(AppStrings.DocumentsBrowserPageDialogCreateNewButtonUploadImage);
        public const string DocumentsBrowserPageDialogCreateNewTitle = nameof(AppStrings.DocumentsBrowserPageDialogCreateNewTitle);
        public const string DocumentsBrowserPageDialogLoadingDocument = nameof(AppStrings.DocumentsBrowserPageDialogLoadingDocument);
        /// <summary>
        /// New-folder dialog keys: two buttons, a message, an input placeholder and a title.
        /// </summary>
        public const string DocumentsBrowserPageDialogNewFolderButtonCancel = nameof(AppStrings.DocumentsBrowserPageDialogNewFolderButtonCancel);
        public const string DocumentsBrowserPageDialogNewFolderButtonSave = nameof(AppStrings.DocumentsBrowserPageDialogNewFolderButtonSave);
        public const string DocumentsBrowserPageDialogNewFolderMessage = nameof(AppStrings.DocumentsBrowserPageDialogNewFolderMessage);
        public const string DocumentsBrowserPageDialogNewFolderPlaceholder = nameof(AppStrings.DocumentsBrowserPageDialogNewFolderPlaceholder);
        public const string DocumentsBrowserPageDialogNewFolderTitle = nameof(AppStrings.DocumentsBrowserPageDialogNewFolderTitle);
        /// <summary>
        /// Rename dialog keys follow the same button, message, placeholder and title pattern as the
        /// new-folder dialog.
        /// </summary>
        public const string DocumentsBrowserPageDialogRenameButtonCancel = nameof(AppStrings.DocumentsBrowserPageDialogRenameButtonCancel);
        public const string DocumentsBrowserPageDialogRenameButtonUpload = nameof(AppStrings.DocumentsBrowserPageDialogRenameButtonUpload);
        public const string DocumentsBrowserPageDialogRenameMessage = nameof(AppStrings.DocumentsBrowserPageDialogRenameMessage);
        public const string DocumentsBrowserPageDialogRenamePlaceholder = nameof(AppStrings.DocumentsBrowserPageDialogRenamePlaceholder);
        public const string DocumentsBrowserPageDialogRenameTitle = nameof(AppStrings.DocumentsBrowserPageDialogRenameTitle);
        /// <summary>
        /// Upload-error dialog keys: cancel and try-again buttons, then message and title.
        /// </summary>
        public const string DocumentsBrowserPageDialogUploadErrorButtonCancel = nameof(AppStrings.DocumentsBrowserPageDialogUploadErrorButtonCancel);
        public const string DocumentsBrowserPageDialogUploadErrorButtonTryAgain = nameof(AppStrings.DocumentsBrowserPageDialogUploadErrorButtonTryAgain);
        public const string DocumentsBrowserPageDialogUploadErrorMessage = nameof(AppStrings.DocumentsBrowserPageDialogUploadErrorMessage);
        public const string DocumentsBrowserPageDialogUploadErrorTitle = nameof(AppStrings.DocumentsBrowserPageDialogUploadErrorTitle);
        public const string DocumentsBrowserPageDialogWorking = nameof(AppStrings.DocumentsBrowserPageDialogWorking);
        /// <summary>
        /// Error keys for a failed folder creation and a failed download.
        /// </summary>
        public const string DocumentsBrowserPageErrorCannotCreateDirectory = nameof(AppStrings.DocumentsBrowserPageErrorCannotCreateDirectory);
        public const string DocumentsBrowserPageErrorCannotDownload = nameof(AppStrings.DocumentsBrowserPageErrorCannotDownload);
        /// <summary>
        /// The value is DocumentsPageErrorNoCameraPermission, keeping the AppStrings member's own
        /// prefix rather than the DocumentsBrowserPage prefix of the other keys.
        /// </summary>
        public const string DocumentsPageErrorNoCameraPermission = nameof(AppStrings.DocumentsPageErrorNoCameraPermission);
    }
}
