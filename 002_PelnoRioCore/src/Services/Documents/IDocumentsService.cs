/*
 * Declares document operations whose results come wrapped in ApiClientResponse, the second type
 * argument being the message string, as UserAuthService fills it with an error text.
 */
using MvvmCross;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Documents;
using PelnoRio.Core.ViewModels.Documents;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelnoRio.Core.Services.Documents
{
    /// <summary>
    /// Lists, downloads and uploads the documents of a machine or a report.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IDocumentsService
    {
        Task<ApiClientResponse<IList<DocumentViewModel>, string>> GetMachineDocumentsAsync(DocumentsContainer container);

        Task<ApiClientResponse<IList<DocumentViewModel>, string>> GetMachineReportDocumentsAsync(DocumentsContainer container);

        Task<ApiClientResponse<string, string>> DownloadDocumentAsync(string documentFullPath, bool invalidateCache);

        /// <summary>
        /// Both create calls take the parent entries as a list of DocumentViewModel and hand back
        /// the created entry as a DocumentViewModel.
        /// </summary>
        Task<ApiClientResponse<DocumentViewModel, string>> CreateNewDirectoryAsync(string name, IList<DocumentViewModel> parents);

        Task<ApiClientResponse<DocumentViewModel, string>> CreateNewFileAsync(
            DocumentsContainer container,
            ILocalDocumentModel documentModel,
            string desiredFileName,
            IList<DocumentViewModel> parents);
    }
}
