/*
 * Fetches documents through IDocumentsService and, on success, wraps them in a
 * DocumentsBrowserViewModel created directly through IMvxViewModelLoader. Both methods map the
 * result the same way: data yields the loaded view model, and an error is passed through as the
 * string error. A response with neither yields a data response holding null. They differ only in
 * the DocumentsContainer they build and the service call made with it: one uses machineInr and
 * reportGuid, the other the inr alone.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Navigation.EventArguments;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Documents;
using PelnoRio.Core.ViewModels.Documents;
using IMvxBundle = MvvmCross.ViewModels.IMvxBundle;
using IMvxViewModelLoader = MvvmCross.ViewModels.IMvxViewModelLoader;
using MvxViewModelRequest = MvvmCross.ViewModels.MvxViewModelRequest<PelnoRio.Core.ViewModels.Documents.DocumentsBrowserViewModel>;

namespace PelnoRio.Core.Services.Documents
{
    public static class DocumentsServiceExtensions
    {
        public static async Task<ApiClientResponse<DocumentsBrowserViewModel, string>> LoadMachineReportDocumentsAsync(
            this IDocumentsService self,
            string machineInr,
            Guid reportGuid,
            IMvxViewModelLoader viewModelLoader,
            string title)
        {
            // The same container is handed to the view model through InData, so the browser keeps
            // the context the documents were fetched for.
            var container = new DocumentsContainer(machineInr, reportGuid);

            var response = await self.GetMachineReportDocumentsAsync(container);

            // HasData is checked before HasError, so if a response carried both, the documents
            // would win.
            if (response.HasData)
            {
                // The bundle and navigate args are null, so InData alone initializes the browser;
                // the cast assumes the loader returns the requested type.
                var documentsBrowser = (DocumentsBrowserViewModel)viewModelLoader.LoadViewModel<DocumentsBrowserViewModel.InData>(
                    new MvxViewModelRequest(),
                    new DocumentsBrowserViewModel.InData
                    {
                        Documents = response.Data,
                        BrowserTitle = title,
                        Container = container
                    },
                    (IMvxBundle)null,
                    (IMvxNavigateEventArgs)null);

                return new ApiClientResponse<DocumentsBrowserViewModel, string>(documentsBrowser);
            }

            if (response.HasError)
            {
                return new ApiClientResponse<DocumentsBrowserViewModel, string>(response.Error);
            }

            // The named argument selects the constructor whose parameter is called data, giving
            // the caller neither documents nor an error.
            return new ApiClientResponse<DocumentsBrowserViewModel, string>(data: null);
        }

        public static async Task<ApiClientResponse<DocumentsBrowserViewModel, string>> LoadDocumentsViewModelAsync(
            this IDocumentsService self,
            string inr,
            IMvxViewModelLoader viewModelLoader,
            string title)
        {
            var container = new DocumentsContainer(inr);

            var response = await self.GetMachineDocumentsAsync(container);

            if (response.HasData)
            {
                var documentsViewModel = (DocumentsBrowserViewModel)viewModelLoader.LoadViewModel<DocumentsBrowserViewModel.InData>(
                    new MvxViewModelRequest(), new DocumentsBrowserViewModel.InData
                    {
                        Documents = response.Data,
                        BrowserTitle = title,
                        Container = container
                    },
                    (IMvxBundle)null,
                    (IMvxNavigateEventArgs)null);

                // Same construction as the report variant; only the container and the service call
                // above differ.
                return new ApiClientResponse<DocumentsBrowserViewModel, string>(documentsViewModel);
            }

            if (response.HasError)
            {
                return new ApiClientResponse<DocumentsBrowserViewModel, string>(response.Error);
            }

            return new ApiClientResponse<DocumentsBrowserViewModel, string>(data: null);
        }
    }
}
