namespace PelnoRio.Core.Localization {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Nachschlagen lokalisierter Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert.
    // durch die Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppStrings() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PelnoRio.Core.Localization.AppStrings", typeof(AppStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error loading absences ähnelt.
        /// </summary>
        public static string AbsencesPickerPageErrorLoading {
            get {
                return ResourceManager.GetString("AbsencesPickerPageErrorLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cannot download the list, please try again later ähnelt.
        /// </summary>
        public static string ActivityChecklistPageErrorLoading {
            get {
                return ResourceManager.GetString("ActivityChecklistPageErrorLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Downloading... ähnelt.
        /// </summary>
        public static string ActivityChecklistPageLabelLoading {
            get {
                return ResourceManager.GetString("ActivityChecklistPageLabelLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Actions List Is Empty ähnelt.
        /// </summary>
        public static string ActivityChecklistPageLabelNoData {
            get {
                return ResourceManager.GetString("ActivityChecklistPageLabelNoData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Duties List ähnelt.
        /// </summary>
        public static string ActivityChecklistPageTitle {
            get {
                return ResourceManager.GetString("ActivityChecklistPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string AddressesDocumentsPageDialogRenameButtonCancel {
            get {
                return ResourceManager.GetString("AddressesDocumentsPageDialogRenameButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Save ähnelt.
        /// </summary>
        public static string AddressesDocumentsPageDialogRenameButtonSave {
            get {
                return ResourceManager.GetString("AddressesDocumentsPageDialogRenameButtonSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter a new image file name: ähnelt.
        /// </summary>
        public static string AddressesDocumentsPageDialogRenameMessage {
            get {
                return ResourceManager.GetString("AddressesDocumentsPageDialogRenameMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Image filename ähnelt.
        /// </summary>
        public static string AddressesDocumentsPageDialogRenamePlaceholder {
            get {
                return ResourceManager.GetString("AddressesDocumentsPageDialogRenamePlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Order ähnelt.
        /// </summary>
        public static string DefaultOrderNumber {
            get {
                return ResourceManager.GetString("DefaultOrderNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Pick a File ähnelt.
        /// </summary>
        public static string DocumentPickerTitlePickFile {
            get {
                return ResourceManager.GetString("DocumentPickerTitlePickFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Pick an Image ähnelt.
        /// </summary>
        public static string DocumentPickerTitlePickImage {
            get {
                return ResourceManager.GetString("DocumentPickerTitlePickImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogCreateNewButtonCancel {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogCreateNewButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Upload multiple images ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogCreateNewButtonMultipleImages {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogCreateNewButtonMultipleImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New folder ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogCreateNewButtonNewFolder {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogCreateNewButtonNewFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Take photo ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogCreateNewButtonTakePhoto {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogCreateNewButtonTakePhoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Upload a file ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogCreateNewButtonUploadFile {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogCreateNewButtonUploadFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Upload an image ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogCreateNewButtonUploadImage {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogCreateNewButtonUploadImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Select a source ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogCreateNewTitle {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogCreateNewTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Loading document ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogLoadingDocument {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogLoadingDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogNewFolderButtonCancel {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogNewFolderButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Save ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogNewFolderButtonSave {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogNewFolderButtonSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter a folder name: ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogNewFolderMessage {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogNewFolderMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Folder name ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogNewFolderPlaceholder {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogNewFolderPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Create new folder ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogNewFolderTitle {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogNewFolderTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogRenameButtonCancel {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogRenameButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Upload ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogRenameButtonUpload {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogRenameButtonUpload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter a file name: ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogRenameMessage {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogRenameMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die File name ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogRenamePlaceholder {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogRenamePlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Upload new document ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogRenameTitle {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogRenameTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogUploadErrorButtonCancel {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogUploadErrorButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Try again ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogUploadErrorButtonTryAgain {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogUploadErrorButtonTryAgain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to upload your file.
        ///Would you like to try again? ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogUploadErrorMessage {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogUploadErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Upload failed! ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogUploadErrorTitle {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogUploadErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Working... ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageDialogWorking {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageDialogWorking", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cannot create a new folder at the moment, please try again later ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageErrorCannotCreateDirectory {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageErrorCannotCreateDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cannot download the list, please try again later ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageErrorCannotDownload {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageErrorCannotDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No files ähnelt.
        /// </summary>
        public static string DocumentsBrowserPageLabelNoFiles {
            get {
                return ResourceManager.GetString("DocumentsBrowserPageLabelNoFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No permission to use the camera. Enable the camera for this app to take a picture ähnelt.
        /// </summary>
        public static string DocumentsPageErrorNoCameraPermission {
            get {
                return ResourceManager.GetString("DocumentsPageErrorNoCameraPermission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Could not save the image because a file with that name already exists ähnelt.
        /// </summary>
        public static string DuplicateImageFileNameMessage {
            get {
                return ResourceManager.GetString("DuplicateImageFileNameMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error loading users ähnelt.
        /// </summary>
        public static string EmployeePickerPageErrorLoading {
            get {
                return ResourceManager.GetString("EmployeePickerPageErrorLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Employees ähnelt.
        /// </summary>
        public static string EmployeePickerPageTitle {
            get {
                return ResourceManager.GetString("EmployeePickerPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Absences ähnelt.
        /// </summary>
        public static string EmployeeReportPickerPageSegmentTitleAbsences {
            get {
                return ResourceManager.GetString("EmployeeReportPickerPageSegmentTitleAbsences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Expenses ähnelt.
        /// </summary>
        public static string EmployeeReportPickerPageSegmentTitleExpenses {
            get {
                return ResourceManager.GetString("EmployeeReportPickerPageSegmentTitleExpenses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Function ähnelt.
        /// </summary>
        public static string EmployeeReportPickerPageSegmentTitleFunction {
            get {
                return ResourceManager.GetString("EmployeeReportPickerPageSegmentTitleFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die h ähnelt.
        /// </summary>
        public static string EmployeeWageTypeReportItemLabelHourUnit {
            get {
                return ResourceManager.GetString("EmployeeWageTypeReportItemLabelHourUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error loading expenses ähnelt.
        /// </summary>
        public static string ExpensesPickerPageErrorLoading {
            get {
                return ResourceManager.GetString("ExpensesPickerPageErrorLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Share ähnelt.
        /// </summary>
        public static string FilePreviewerPageToolbarShare {
            get {
                return ResourceManager.GetString("FilePreviewerPageToolbarShare", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error loading functions ähnelt.
        /// </summary>
        public static string FunctionPickerPageErrorLoading {
            get {
                return ResourceManager.GetString("FunctionPickerPageErrorLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Functions ähnelt.
        /// </summary>
        public static string FunctionPickerPageTitle {
            get {
                return ResourceManager.GetString("FunctionPickerPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter a new file name: ähnelt.
        /// </summary>
        public static string ImagesUploadRenameMessage {
            get {
                return ResourceManager.GetString("ImagesUploadRenameMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Rename image ähnelt.
        /// </summary>
        public static string ImagesUploadRenameTitle {
            get {
                return ResourceManager.GetString("ImagesUploadRenameTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string LoginPageButtonCancel {
            get {
                return ResourceManager.GetString("LoginPageButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Log in ähnelt.
        /// </summary>
        public static string LoginPageButtonLogIn {
            get {
                return ResourceManager.GetString("LoginPageButtonLogIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Try again ähnelt.
        /// </summary>
        public static string LoginPageDialogInvalidCredentialsButton {
            get {
                return ResourceManager.GetString("LoginPageDialogInvalidCredentialsButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Invalid username or password ähnelt.
        /// </summary>
        public static string LoginPageDialogInvalidCredentialsMessage {
            get {
                return ResourceManager.GetString("LoginPageDialogInvalidCredentialsMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Oops! ähnelt.
        /// </summary>
        public static string LoginPageDialogInvalidCredentialsTitle {
            get {
                return ResourceManager.GetString("LoginPageDialogInvalidCredentialsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Try again ähnelt.
        /// </summary>
        public static string LoginPageDialogInvalidLicenseButton {
            get {
                return ResourceManager.GetString("LoginPageDialogInvalidLicenseButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Update the app or your MySeldenor in order to switch on this app. ähnelt.
        /// </summary>
        public static string LoginPageDialogInvalidLicenseMessage {
            get {
                return ResourceManager.GetString("LoginPageDialogInvalidLicenseMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Update needed ähnelt.
        /// </summary>
        public static string LoginPageDialogInvalidLicenseTitle {
            get {
                return ResourceManager.GetString("LoginPageDialogInvalidLicenseTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Can&apos;t log in ähnelt.
        /// </summary>
        public static string LoginPageErrorCannotLogIn {
            get {
                return ResourceManager.GetString("LoginPageErrorCannotLogIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Login should not be empty ähnelt.
        /// </summary>
        public static string LoginPageErrorEmptyLogin {
            get {
                return ResourceManager.GetString("LoginPageErrorEmptyLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Password should not be empty ähnelt.
        /// </summary>
        public static string LoginPageErrorEmptyPassword {
            get {
                return ResourceManager.GetString("LoginPageErrorEmptyPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Forgot password? ähnelt.
        /// </summary>
        public static string LoginPageLabelForgotPassword {
            get {
                return ResourceManager.GetString("LoginPageLabelForgotPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mechanic&apos;s login: ähnelt.
        /// </summary>
        public static string LoginPageLabelLoginIs {
            get {
                return ResourceManager.GetString("LoginPageLabelLoginIs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mechanic&apos;s processing password: ähnelt.
        /// </summary>
        public static string LoginPageLabelPasswordIs {
            get {
                return ResourceManager.GetString("LoginPageLabelPasswordIs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Save my login ähnelt.
        /// </summary>
        public static string LoginPageLabelSaveLogin {
            get {
                return ResourceManager.GetString("LoginPageLabelSaveLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die login ähnelt.
        /// </summary>
        public static string LoginPagePlaceholderLogin {
            get {
                return ResourceManager.GetString("LoginPagePlaceholderLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die password ähnelt.
        /// </summary>
        public static string LoginPagePlaceholderPassword {
            get {
                return ResourceManager.GetString("LoginPagePlaceholderPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Log in ähnelt.
        /// </summary>
        public static string LoginPageTitle {
            get {
                return ResourceManager.GetString("LoginPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Pick domain ähnelt.
        /// </summary>
        public static string LoginPageTitlePickDomain {
            get {
                return ResourceManager.GetString("LoginPageTitlePickDomain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Loading ähnelt.
        /// </summary>
        public static string MachineDetailsPageLabelDetails {
            get {
                return ResourceManager.GetString("MachineDetailsPageLabelDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error loading machines ähnelt.
        /// </summary>
        public static string MachinePickerPageErrorLoading {
            get {
                return ResourceManager.GetString("MachinePickerPageErrorLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Machines ähnelt.
        /// </summary>
        public static string MachinePickerPageTitle {
            get {
                return ResourceManager.GetString("MachinePickerPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Create the report ähnelt.
        /// </summary>
        public static string MachinesPageButtonCreateReport {
            get {
                return ResourceManager.GetString("MachinesPageButtonCreateReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Open the report ähnelt.
        /// </summary>
        public static string MachinesPageButtonOpenReport {
            get {
                return ResourceManager.GetString("MachinesPageButtonOpenReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sorry, error while loading machine. Please try again later ähnelt.
        /// </summary>
        public static string MachinesPageErrorLoadDetails {
            get {
                return ResourceManager.GetString("MachinesPageErrorLoadDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sorry, error while loading machines. Please try again later ähnelt.
        /// </summary>
        public static string MachinesPageErrorLoading {
            get {
                return ResourceManager.GetString("MachinesPageErrorLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Brand ähnelt.
        /// </summary>
        public static string MachinesPageLabelBrand {
            get {
                return ResourceManager.GetString("MachinesPageLabelBrand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Construction Year ähnelt.
        /// </summary>
        public static string MachinesPageLabelConstructionYear {
            get {
                return ResourceManager.GetString("MachinesPageLabelConstructionYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cost Centre ähnelt.
        /// </summary>
        public static string MachinesPageLabelCostCentre {
            get {
                return ResourceManager.GetString("MachinesPageLabelCostCentre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Description ähnelt.
        /// </summary>
        public static string MachinesPageLabelDescription {
            get {
                return ResourceManager.GetString("MachinesPageLabelDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Documents ähnelt.
        /// </summary>
        public static string MachinesPageLabelDocuments {
            get {
                return ResourceManager.GetString("MachinesPageLabelDocuments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Enclosure No. ähnelt.
        /// </summary>
        public static string MachinesPageLabelEnclosureNo {
            get {
                return ResourceManager.GetString("MachinesPageLabelEnclosureNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Engine No. ähnelt.
        /// </summary>
        public static string MachinesPageLabelEngineNo {
            get {
                return ResourceManager.GetString("MachinesPageLabelEngineNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die GPS Location ähnelt.
        /// </summary>
        public static string MachinesPageLabelGpsLocation {
            get {
                return ResourceManager.GetString("MachinesPageLabelGpsLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Inv-Nr. ähnelt.
        /// </summary>
        public static string MachinesPageLabelInvNr {
            get {
                return ResourceManager.GetString("MachinesPageLabelInvNr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Last updated: {0} ähnelt.
        /// </summary>
        public static string MachinesPageLabelLastUpdatedIs {
            get {
                return ResourceManager.GetString("MachinesPageLabelLastUpdatedIs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Lifetime ähnelt.
        /// </summary>
        public static string MachinesPageLabelLifeTime {
            get {
                return ResourceManager.GetString("MachinesPageLabelLifeTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die List of machines is empty ähnelt.
        /// </summary>
        public static string MachinesPageLabelListEmpty {
            get {
                return ResourceManager.GetString("MachinesPageLabelListEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Downloading... ähnelt.
        /// </summary>
        public static string MachinesPageLabelLoading {
            get {
                return ResourceManager.GetString("MachinesPageLabelLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die History ähnelt.
        /// </summary>
        public static string MachinesPageLabelMaintenanceHistory {
            get {
                return ResourceManager.GetString("MachinesPageLabelMaintenanceHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Serial No. ähnelt.
        /// </summary>
        public static string MachinesPageLabelSerialNo {
            get {
                return ResourceManager.GetString("MachinesPageLabelSerialNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tracker: {0} ähnelt.
        /// </summary>
        public static string MachinesPageLabelTrackerIs {
            get {
                return ResourceManager.GetString("MachinesPageLabelTrackerIs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Type ähnelt.
        /// </summary>
        public static string MachinesPageLabelType {
            get {
                return ResourceManager.GetString("MachinesPageLabelType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Quick search ähnelt.
        /// </summary>
        public static string MachinesPagePlaceholderFilter {
            get {
                return ResourceManager.GetString("MachinesPagePlaceholderFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Machines ähnelt.
        /// </summary>
        public static string MachinesPageTitle {
            get {
                return ResourceManager.GetString("MachinesPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Details ähnelt.
        /// </summary>
        public static string MachinesPageTitleDetails {
            get {
                return ResourceManager.GetString("MachinesPageTitleDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die { ähnelt.
        /// </summary>
        public static string MainMenuPageLabelDomain {
            get {
                return ResourceManager.GetString("MainMenuPageLabelDomain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Machines ähnelt.
        /// </summary>
        public static string MainPageMenuMachines {
            get {
                return ResourceManager.GetString("MainPageMenuMachines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Maintenance ähnelt.
        /// </summary>
        public static string MainPageMenuMaintenance {
            get {
                return ResourceManager.GetString("MainPageMenuMaintenance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Reports ähnelt.
        /// </summary>
        public static string MainPageMenuReports {
            get {
                return ResourceManager.GetString("MainPageMenuReports", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Settings ähnelt.
        /// </summary>
        public static string MainPageMenuSettings {
            get {
                return ResourceManager.GetString("MainPageMenuSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Menu ähnelt.
        /// </summary>
        public static string MainPageTitle {
            get {
                return ResourceManager.GetString("MainPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Details ähnelt.
        /// </summary>
        public static string MaintenanceDetailsPageLabelDetails {
            get {
                return ResourceManager.GetString("MaintenanceDetailsPageLabelDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hour(s) ähnelt.
        /// </summary>
        public static string MaintenanceHistoryViewLabelHours {
            get {
                return ResourceManager.GetString("MaintenanceHistoryViewLabelHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Km ähnelt.
        /// </summary>
        public static string MaintenanceHistoryViewLabelKm {
            get {
                return ResourceManager.GetString("MaintenanceHistoryViewLabelKm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Create the report ähnelt.
        /// </summary>
        public static string MaintenancePageButtonCreateReport {
            get {
                return ResourceManager.GetString("MaintenancePageButtonCreateReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Open the report ähnelt.
        /// </summary>
        public static string MaintenancePageButtonOpenReport {
            get {
                return ResourceManager.GetString("MaintenancePageButtonOpenReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sorry, error while loading maintenance. Please try again later ähnelt.
        /// </summary>
        public static string MaintenancePageErrorLoadDetails {
            get {
                return ResourceManager.GetString("MaintenancePageErrorLoadDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sorry, error while loading maintenances. Please try again later ähnelt.
        /// </summary>
        public static string MaintenancePageErrorLoading {
            get {
                return ResourceManager.GetString("MaintenancePageErrorLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ACT location ähnelt.
        /// </summary>
        public static string MaintenancePageLabelActLocation {
            get {
                return ResourceManager.GetString("MaintenancePageLabelActLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Counter reading ähnelt.
        /// </summary>
        public static string MaintenancePageLabelCounterReading {
            get {
                return ResourceManager.GetString("MaintenancePageLabelCounterReading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Due to ähnelt.
        /// </summary>
        public static string MaintenancePageLabelDue {
            get {
                return ResourceManager.GetString("MaintenancePageLabelDue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Interval ähnelt.
        /// </summary>
        public static string MaintenancePageLabelInterval {
            get {
                return ResourceManager.GetString("MaintenancePageLabelInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Interval: ähnelt.
        /// </summary>
        public static string MaintenancePageLabelIntervalDayKm {
            get {
                return ResourceManager.GetString("MaintenancePageLabelIntervalDayKm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die List of maintenances is empty ähnelt.
        /// </summary>
        public static string MaintenancePageLabelListEmpty {
            get {
                return ResourceManager.GetString("MaintenancePageLabelListEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Downloading... ähnelt.
        /// </summary>
        public static string MaintenancePageLabelLoading {
            get {
                return ResourceManager.GetString("MaintenancePageLabelLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Planned checker ähnelt.
        /// </summary>
        public static string MaintenancePageLabelPlanned {
            get {
                return ResourceManager.GetString("MaintenancePageLabelPlanned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Responsible checker ähnelt.
        /// </summary>
        public static string MaintenancePageLabelResponsible {
            get {
                return ResourceManager.GetString("MaintenancePageLabelResponsible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Status ähnelt.
        /// </summary>
        public static string MaintenancePageLabelStatus {
            get {
                return ResourceManager.GetString("MaintenancePageLabelStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Quick search ähnelt.
        /// </summary>
        public static string MaintenancePagePlaceholderFilter {
            get {
                return ResourceManager.GetString("MaintenancePagePlaceholderFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Upcoming services ähnelt.
        /// </summary>
        public static string MaintenancePageTitle {
            get {
                return ResourceManager.GetString("MaintenancePageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Details ähnelt.
        /// </summary>
        public static string MaintenancePageTitleDetails {
            get {
                return ResourceManager.GetString("MaintenancePageTitleDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Upload of data is performed in the background ähnelt.
        /// </summary>
        public static string NotificationChannelDescriptionSync {
            get {
                return ResourceManager.GetString("NotificationChannelDescriptionSync", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sync ähnelt.
        /// </summary>
        public static string NotificationChannelSync {
            get {
                return ResourceManager.GetString("NotificationChannelSync", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Click to see all the {0} new reports! ähnelt.
        /// </summary>
        public static string NotificationSyncText {
            get {
                return ResourceManager.GetString("NotificationSyncText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die {0} new reports... ähnelt.
        /// </summary>
        public static string NotificationSyncTitle {
            get {
                return ResourceManager.GetString("NotificationSyncTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string PickerPageButtonCancel {
            get {
                return ResourceManager.GetString("PickerPageButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Select ähnelt.
        /// </summary>
        public static string PickerPageButtonSelect {
            get {
                return ResourceManager.GetString("PickerPageButtonSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No data ähnelt.
        /// </summary>
        public static string PickerPageLabelNoData {
            get {
                return ResourceManager.GetString("PickerPageLabelNoData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Refreshing... ähnelt.
        /// </summary>
        public static string PickerPageLabelRefreshing {
            get {
                return ResourceManager.GetString("PickerPageLabelRefreshing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Quick search ähnelt.
        /// </summary>
        public static string PickerPagePlaceholderSearch {
            get {
                return ResourceManager.GetString("PickerPagePlaceholderSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Favorite ähnelt.
        /// </summary>
        public static string PickerPageSwipeItemFavorite {
            get {
                return ResourceManager.GetString("PickerPageSwipeItemFavorite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error loading professions ähnelt.
        /// </summary>
        public static string ProfessionPickerPageErrorLoading {
            get {
                return ResourceManager.GetString("ProfessionPickerPageErrorLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Professions ähnelt.
        /// </summary>
        public static string ProfessionPickerPageTitle {
            get {
                return ResourceManager.GetString("ProfessionPickerPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error loading sites ähnelt.
        /// </summary>
        public static string ProjectPickerPageErrorLoading {
            get {
                return ResourceManager.GetString("ProjectPickerPageErrorLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Construction sites ähnelt.
        /// </summary>
        public static string ProjectPickerPageTitle {
            get {
                return ResourceManager.GetString("ProjectPickerPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Activities ähnelt.
        /// </summary>
        public static string ReportActivityPickerPageTitle {
            get {
                return ResourceManager.GetString("ReportActivityPickerPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Done ähnelt.
        /// </summary>
        public static string ReportItemViewModelStatusDone {
            get {
                return ResourceManager.GetString("ReportItemViewModelStatusDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die In work ähnelt.
        /// </summary>
        public static string ReportItemViewModelStatusInWork {
            get {
                return ResourceManager.GetString("ReportItemViewModelStatusInWork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Not performed ähnelt.
        /// </summary>
        public static string ReportItemViewModelStatusNotPerformed {
            get {
                return ResourceManager.GetString("ReportItemViewModelStatusNotPerformed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Planned ähnelt.
        /// </summary>
        public static string ReportItemViewModelStatusPlanned {
            get {
                return ResourceManager.GetString("ReportItemViewModelStatusPlanned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string ReportsPageButtonCancelSubmitAll {
            get {
                return ResourceManager.GetString("ReportsPageButtonCancelSubmitAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Create report ähnelt.
        /// </summary>
        public static string ReportsPageButtonCreateReport {
            get {
                return ResourceManager.GetString("ReportsPageButtonCreateReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Do you want submit all completed reports? ähnelt.
        /// </summary>
        public static string ReportsPageButtonDialogSubmitAllMessage {
            get {
                return ResourceManager.GetString("ReportsPageButtonDialogSubmitAllMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Submit all reports ähnelt.
        /// </summary>
        public static string ReportsPageButtonDialogSubmitAllTitle {
            get {
                return ResourceManager.GetString("ReportsPageButtonDialogSubmitAllTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Submitting reports... ähnelt.
        /// </summary>
        public static string ReportsPageButtonDialogSubmittingLoading {
            get {
                return ResourceManager.GetString("ReportsPageButtonDialogSubmittingLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Submit all completed reports ähnelt.
        /// </summary>
        public static string ReportsPageButtonSubmitAll {
            get {
                return ResourceManager.GetString("ReportsPageButtonSubmitAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cannot save the repot. Try again later ähnelt.
        /// </summary>
        public static string ReportsPageDialogSubmittingError {
            get {
                return ResourceManager.GetString("ReportsPageDialogSubmittingError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string ReportsPageDialogSubmittingNoConstructionButton {
            get {
                return ResourceManager.GetString("ReportsPageDialogSubmittingNoConstructionButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Construction site is required to report this activity ähnelt.
        /// </summary>
        public static string ReportsPageDialogSubmittingNoConstructionMessage {
            get {
                return ResourceManager.GetString("ReportsPageDialogSubmittingNoConstructionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die You&apos;ve entered wrong information: ähnelt.
        /// </summary>
        public static string ReportsPageDialogSubmittingNoConstructionTitle {
            get {
                return ResourceManager.GetString("ReportsPageDialogSubmittingNoConstructionTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string ReportsPageDialogSubmittingOverlappingButton {
            get {
                return ResourceManager.GetString("ReportsPageDialogSubmittingOverlappingButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Reports of other mechanics already cover this seldenor ...(Please  contact your partner (in the office) ähnelt.
        /// </summary>
        public static string ReportsPageDialogSubmittingOverlappingMessage {
            get {
                return ResourceManager.GetString("ReportsPageDialogSubmittingOverlappingMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Warning au ähnelt.
        /// </summary>
        public static string ReportsPageDialogSubmittingOverlappingTitle {
            get {
                return ResourceManager.GetString("ReportsPageDialogSubmittingOverlappingTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The reports are not found. Try to change filter ähnelt.
        /// </summary>
        public static string ReportsPageLabelListEmpty {
            get {
                return ResourceManager.GetString("ReportsPageLabelListEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Loading ähnelt.
        /// </summary>
        public static string ReportsPageLabelLoading {
            get {
                return ResourceManager.GetString("ReportsPageLabelLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Active reports ähnelt.
        /// </summary>
        public static string ReportsPagePickerListModeActive {
            get {
                return ResourceManager.GetString("ReportsPagePickerListModeActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die All reports ähnelt.
        /// </summary>
        public static string ReportsPagePickerListModeAll {
            get {
                return ResourceManager.GetString("ReportsPagePickerListModeAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string ReportsPagePickerListModeCancel {
            get {
                return ResourceManager.GetString("ReportsPagePickerListModeCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Not-active reports ähnelt.
        /// </summary>
        public static string ReportsPagePickerListModeNonActive {
            get {
                return ResourceManager.GetString("ReportsPagePickerListModeNonActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Choose reports to display ähnelt.
        /// </summary>
        public static string ReportsPagePickerListModeTitle {
            get {
                return ResourceManager.GetString("ReportsPagePickerListModeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Quick search ähnelt.
        /// </summary>
        public static string ReportsPagePlaceholderFilter {
            get {
                return ResourceManager.GetString("ReportsPagePlaceholderFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Reports ähnelt.
        /// </summary>
        public static string ReportsPageTitle {
            get {
                return ResourceManager.GetString("ReportsPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Restore ähnelt.
        /// </summary>
        public static string RestorePasswordPageButtonRestore {
            get {
                return ResourceManager.GetString("RestorePasswordPageButtonRestore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die E-mail should not be empty ähnelt.
        /// </summary>
        public static string RestorePasswordPageErrorEmptyLogin {
            get {
                return ResourceManager.GetString("RestorePasswordPageErrorEmptyLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Restoring password failed ähnelt.
        /// </summary>
        public static string RestorePasswordPageErrorFailed {
            get {
                return ResourceManager.GetString("RestorePasswordPageErrorFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The e-mail address of the user: ähnelt.
        /// </summary>
        public static string RestorePasswordPageLabelEmailIs {
            get {
                return ResourceManager.GetString("RestorePasswordPageLabelEmailIs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die e-mail ähnelt.
        /// </summary>
        public static string RestorePasswordPagePlaceholderEmail {
            get {
                return ResourceManager.GetString("RestorePasswordPagePlaceholderEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Restoring password ähnelt.
        /// </summary>
        public static string RestorePasswordPageTitle {
            get {
                return ResourceManager.GetString("RestorePasswordPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Employees ähnelt.
        /// </summary>
        public static string ServiceEditFormLabelEmployees {
            get {
                return ResourceManager.GetString("ServiceEditFormLabelEmployees", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Consumables ähnelt.
        /// </summary>
        public static string ServiceEditFormLabelMaterials {
            get {
                return ResourceManager.GetString("ServiceEditFormLabelMaterials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Delete.. ähnelt.
        /// </summary>
        public static string ServiceEditFormPageButtonDelete {
            get {
                return ResourceManager.GetString("ServiceEditFormPageButtonDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Submit.. ähnelt.
        /// </summary>
        public static string ServiceEditFormPageButtonSubmit {
            get {
                return ResourceManager.GetString("ServiceEditFormPageButtonSubmit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Can&apos;t open time recording. Reason: {0} ähnelt.
        /// </summary>
        public static string ServiceEditFormPageCantOpenTimeRecording {
            get {
                return ResourceManager.GetString("ServiceEditFormPageCantOpenTimeRecording", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogButtonCancel {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Delete ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogButtonDelete {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogButtonDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sorry, error occured while deleting employee ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogDeleteMessage {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogDeleteMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Delete ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogDeleteTitle {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogDeleteTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogLocationAddressButtonCancel {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogLocationAddressButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cannot locate address ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogLocationAddressError {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogLocationAddressError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cannot locate address. Error = {0} ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogLocationAddressErrorDetailed {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogLocationAddressErrorDetailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die You should enable Location permission to let app get your current location ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogLocationAddressErrorNoPermission {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogLocationAddressErrorNoPermission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Attention please ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogLocationAddressTitle {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogLocationAddressTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sorry, error occured while deleting a report. If you  press cancel, changes to report will be lost and report will be finished as is. Continue? ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogMessageDeleteConfirmation {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogMessageDeleteConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogReportStatusCancel {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogReportStatusCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Select activity status ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogReportStatusTitle {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogReportStatusTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Select date ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogSelectDate {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogSelectDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogSubmittingButtonCancel {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogSubmittingButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Submit ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogSubmittingButtonSubmit {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogSubmittingButtonSubmit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cannot save the repot. Try again later ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogSubmittingError {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogSubmittingError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Submitting report... ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogSubmittingLoading {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogSubmittingLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please check your entered data ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogSubmittingMessage {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogSubmittingMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die You&apos;ve entered wrong information ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogSubmittingTitle {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogSubmittingTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Attention ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogTitleDeleteConfirmation {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogTitleDeleteConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please confirm to delete this employee entry from report ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogTitleDeleteEmployeeConfirmation {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogTitleDeleteEmployeeConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Working .. ähnelt.
        /// </summary>
        public static string ServiceEditFormPageDialogWorking {
            get {
                return ResourceManager.GetString("ServiceEditFormPageDialogWorking", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Employees {0} already added to list. Skipping ähnelt.
        /// </summary>
        public static string ServiceEditFormPageEmployessAlreadyAdded {
            get {
                return ResourceManager.GetString("ServiceEditFormPageEmployessAlreadyAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error occured while retrieving database records ähnelt.
        /// </summary>
        public static string ServiceEditFormPageErrorCannotGetFavoriteData {
            get {
                return ResourceManager.GetString("ServiceEditFormPageErrorCannotGetFavoriteData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error occured while saving service to database. Please try again ähnelt.
        /// </summary>
        public static string ServiceEditFormPageErrorDatabaseFailure {
            get {
                return ResourceManager.GetString("ServiceEditFormPageErrorDatabaseFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error loading or processing records: {0} ähnelt.
        /// </summary>
        public static string ServiceEditFormPageErrorLoadDocuments {
            get {
                return ResourceManager.GetString("ServiceEditFormPageErrorLoadDocuments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Action ähnelt.
        /// </summary>
        public static string ServiceEditFormPageLabelActivity {
            get {
                return ResourceManager.GetString("ServiceEditFormPageLabelActivity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Site ähnelt.
        /// </summary>
        public static string ServiceEditFormPageLabelConstructionSite {
            get {
                return ResourceManager.GetString("ServiceEditFormPageLabelConstructionSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hour ähnelt.
        /// </summary>
        public static string ServiceEditFormPageLabelCounterReadingH {
            get {
                return ResourceManager.GetString("ServiceEditFormPageLabelCounterReadingH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Km ähnelt.
        /// </summary>
        public static string ServiceEditFormPageLabelCounterReadingKm {
            get {
                return ResourceManager.GetString("ServiceEditFormPageLabelCounterReadingKm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Date ähnelt.
        /// </summary>
        public static string ServiceEditFormPageLabelDate {
            get {
                return ResourceManager.GetString("ServiceEditFormPageLabelDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Documents ähnelt.
        /// </summary>
        public static string ServiceEditFormPageLabelDocuments {
            get {
                return ResourceManager.GetString("ServiceEditFormPageLabelDocuments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Machine / Object ähnelt.
        /// </summary>
        public static string ServiceEditFormPageLabelEquipment {
            get {
                return ResourceManager.GetString("ServiceEditFormPageLabelEquipment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Location ähnelt.
        /// </summary>
        public static string ServiceEditFormPageLabelPlace {
            get {
                return ResourceManager.GetString("ServiceEditFormPageLabelPlace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Activty status ähnelt.
        /// </summary>
        public static string ServiceEditFormPageLabelStatus {
            get {
                return ResourceManager.GetString("ServiceEditFormPageLabelStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Description ähnelt.
        /// </summary>
        public static string ServiceEditFormPagePlaceholderText {
            get {
                return ResourceManager.GetString("ServiceEditFormPagePlaceholderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Done ähnelt.
        /// </summary>
        public static string ServiceEditFormPageTextDone {
            get {
                return ResourceManager.GetString("ServiceEditFormPageTextDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Various ähnelt.
        /// </summary>
        public static string ServiceEditFormPageTextVarious {
            get {
                return ResourceManager.GetString("ServiceEditFormPageTextVarious", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Report ähnelt.
        /// </summary>
        public static string ServiceEditFormPageTitle {
            get {
                return ResourceManager.GetString("ServiceEditFormPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string SettingsPageButtonCancel {
            get {
                return ResourceManager.GetString("SettingsPageButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Logging out of your account ähnelt.
        /// </summary>
        public static string SettingsPageDialogLoggingOut {
            get {
                return ResourceManager.GetString("SettingsPageDialogLoggingOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die We are unable update your domain. Swiching back to {0} ähnelt.
        /// </summary>
        public static string SettingsPageErrorCannotUpdateDomain {
            get {
                return ResourceManager.GetString("SettingsPageErrorCannotUpdateDomain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die About ähnelt.
        /// </summary>
        public static string SettingsPageLabelAbout {
            get {
                return ResourceManager.GetString("SettingsPageLabelAbout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Account ähnelt.
        /// </summary>
        public static string SettingsPageLabelAccount {
            get {
                return ResourceManager.GetString("SettingsPageLabelAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Log out ähnelt.
        /// </summary>
        public static string SettingsPageLabelButtonLogOut {
            get {
                return ResourceManager.GetString("SettingsPageLabelButtonLogOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Domain ähnelt.
        /// </summary>
        public static string SettingsPageLabelDomain {
            get {
                return ResourceManager.GetString("SettingsPageLabelDomain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Version: ähnelt.
        /// </summary>
        public static string SettingsPageLabelVersion {
            get {
                return ResourceManager.GetString("SettingsPageLabelVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Crafts&apos;man ähnelt.
        /// </summary>
        public static string SettingsPageLabelWerkstatt {
            get {
                return ResourceManager.GetString("SettingsPageLabelWerkstatt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Settings ähnelt.
        /// </summary>
        public static string SettingsPageTitle {
            get {
                return ResourceManager.GetString("SettingsPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Pick domain ähnelt.
        /// </summary>
        public static string SettingsPageTitlePickDomain {
            get {
                return ResourceManager.GetString("SettingsPageTitlePickDomain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die {0} Report ähnelt.
        /// </summary>
        public static string SharingAdapterTitleShareEmail {
            get {
                return ResourceManager.GetString("SharingAdapterTitleShareEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK ähnelt.
        /// </summary>
        public static string TimeReportingPageDialogEntryErrorButtonDismiss {
            get {
                return ResourceManager.GetString("TimeReportingPageDialogEntryErrorButtonDismiss", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Attention please ähnelt.
        /// </summary>
        public static string TimeReportingPageDialogEntryErrorTitle {
            get {
                return ResourceManager.GetString("TimeReportingPageDialogEntryErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Select Time ähnelt.
        /// </summary>
        public static string TimeReportingPageDialogSelectTime {
            get {
                return ResourceManager.GetString("TimeReportingPageDialogSelectTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time From shoult be set ähnelt.
        /// </summary>
        public static string TimeReportingPageeDialogEntryErrorFromNotSet {
            get {
                return ResourceManager.GetString("TimeReportingPageeDialogEntryErrorFromNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die There is an overlapping time ranges in time table ähnelt.
        /// </summary>
        public static string TimeReportingPageeDialogEntryErrorOverlapping {
            get {
                return ResourceManager.GetString("TimeReportingPageeDialogEntryErrorOverlapping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die There is an overlapping time ranges in time table (Other reports of this mechanic already have entries) ähnelt.
        /// </summary>
        public static string TimeReportingPageeDialogEntryErrorOverlappingOther {
            get {
                return ResourceManager.GetString("TimeReportingPageeDialogEntryErrorOverlappingOther", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time From should be less than Time To ähnelt.
        /// </summary>
        public static string TimeReportingPageeDialogEntryErrorToFromInvalid {
            get {
                return ResourceManager.GetString("TimeReportingPageeDialogEntryErrorToFromInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time To should be set ähnelt.
        /// </summary>
        public static string TimeReportingPageeDialogEntryErrorToNotSet {
            get {
                return ResourceManager.GetString("TimeReportingPageeDialogEntryErrorToNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wage type should be set ähnelt.
        /// </summary>
        public static string TimeReportingPageeDialogEntryErrorWageTypeNotSet {
            get {
                return ResourceManager.GetString("TimeReportingPageeDialogEntryErrorWageTypeNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Duration ähnelt.
        /// </summary>
        public static string TimeReportingPageLabelDuration {
            get {
                return ResourceManager.GetString("TimeReportingPageLabelDuration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tap + button to add working time ähnelt.
        /// </summary>
        public static string TimeReportingPageLabelTapPlusButton {
            get {
                return ResourceManager.GetString("TimeReportingPageLabelTapPlusButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time From ähnelt.
        /// </summary>
        public static string TimeReportingPageLabelTimeFrom {
            get {
                return ResourceManager.GetString("TimeReportingPageLabelTimeFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time To ähnelt.
        /// </summary>
        public static string TimeReportingPageLabelTimeTo {
            get {
                return ResourceManager.GetString("TimeReportingPageLabelTimeTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Total ähnelt.
        /// </summary>
        public static string TimeReportingPageLabelTotal {
            get {
                return ResourceManager.GetString("TimeReportingPageLabelTotal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wage type ähnelt.
        /// </summary>
        public static string TimeReportingPageLabelWageType {
            get {
                return ResourceManager.GetString("TimeReportingPageLabelWageType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tap to choose ähnelt.
        /// </summary>
        public static string TimeReportingPagePlaceholderChooseTime {
            get {
                return ResourceManager.GetString("TimeReportingPagePlaceholderChooseTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tap to choose ähnelt.
        /// </summary>
        public static string TimeReportingPagePlaceholderChooseWageType {
            get {
                return ResourceManager.GetString("TimeReportingPagePlaceholderChooseWageType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Track Time ähnelt.
        /// </summary>
        public static string TimeReportingPageTitle {
            get {
                return ResourceManager.GetString("TimeReportingPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Close ähnelt.
        /// </summary>
        public static string TimeReportingPageToolbarClose {
            get {
                return ResourceManager.GetString("TimeReportingPageToolbarClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Clear ähnelt.
        /// </summary>
        public static string TimeReportingPageToolbarDeleteAll {
            get {
                return ResourceManager.GetString("TimeReportingPageToolbarDeleteAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die We are unable to verify your license. You should buy proper license for mobile application in order to use it ähnelt.
        /// </summary>
        public static string UserAuthServiceErrorNoLicense {
            get {
                return ResourceManager.GetString("UserAuthServiceErrorNoLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Your mysorba version is outdated. Please ask your administrator to update SELDENOR MySeldenor to version 2.3 and above ähnelt.
        /// </summary>
        public static string UserAuthServiceErrorOldMySeldenorVersion {
            get {
                return ResourceManager.GetString("UserAuthServiceErrorOldMySeldenorVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unable to connect. Please, check domain ähnelt.
        /// </summary>
        public static string UserAuthServiceErrorUnableToConnect {
            get {
                return ResourceManager.GetString("UserAuthServiceErrorUnableToConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string WageTypePickerPageDialogDeleteAllButtonCancel {
            get {
                return ResourceManager.GetString("WageTypePickerPageDialogDeleteAllButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Delete ähnelt.
        /// </summary>
        public static string WageTypePickerPageDialogDeleteAllButtonOk {
            get {
                return ResourceManager.GetString("WageTypePickerPageDialogDeleteAllButtonOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die All existing entries will be deleted ähnelt.
        /// </summary>
        public static string WageTypePickerPageDialogDeleteAllMessage {
            get {
                return ResourceManager.GetString("WageTypePickerPageDialogDeleteAllMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please confirm ähnelt.
        /// </summary>
        public static string WageTypePickerPageDialogDeleteAllTitle {
            get {
                return ResourceManager.GetString("WageTypePickerPageDialogDeleteAllTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Select Time ähnelt.
        /// </summary>
        public static string WageTypePickerPageDialogSelectTimeTitle {
            get {
                return ResourceManager.GetString("WageTypePickerPageDialogSelectTimeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error loading wage types ähnelt.
        /// </summary>
        public static string WageTypePickerPageErrorLoading {
            get {
                return ResourceManager.GetString("WageTypePickerPageErrorLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Loading types of time data... ähnelt.
        /// </summary>
        public static string WageTypePickerPageLabelLoading {
            get {
                return ResourceManager.GetString("WageTypePickerPageLabelLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wage types ähnelt.
        /// </summary>
        public static string WageTypePickerPageTitle {
            get {
                return ResourceManager.GetString("WageTypePickerPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Close ähnelt.
        /// </summary>
        public static string WorkingHoursReportPageClose {
            get {
                return ResourceManager.GetString("WorkingHoursReportPageClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Date ähnelt.
        /// </summary>
        public static string WorkingHoursReportPageDate {
            get {
                return ResourceManager.GetString("WorkingHoursReportPageDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Absences ähnelt.
        /// </summary>
        public static string WorkingHoursReportPageLabelAbsences {
            get {
                return ResourceManager.GetString("WorkingHoursReportPageLabelAbsences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Expenses ähnelt.
        /// </summary>
        public static string WorkingHoursReportPageLabelExpenses {
            get {
                return ResourceManager.GetString("WorkingHoursReportPageLabelExpenses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Productive Hours ähnelt.
        /// </summary>
        public static string WorkingHoursReportPageLabelProductiveHours {
            get {
                return ResourceManager.GetString("WorkingHoursReportPageLabelProductiveHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Total ähnelt.
        /// </summary>
        public static string WorkingHoursReportPageLabelTotal {
            get {
                return ResourceManager.GetString("WorkingHoursReportPageLabelTotal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nothing found. Try to change filter ähnelt.
        /// </summary>
        public static string WorkingHoursReportPageListEmpty {
            get {
                return ResourceManager.GetString("WorkingHoursReportPageListEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Worked Hours ähnelt.
        /// </summary>
        public static string WorkingHoursReportPageTitle {
            get {
                return ResourceManager.GetString("WorkingHoursReportPageTitle", resourceCulture);
            }
        }
    }
}
