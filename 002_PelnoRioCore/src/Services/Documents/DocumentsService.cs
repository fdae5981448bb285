/*
 * Lists a machine's remote documents as trees of DocumentViewModel, downloads single files into a
 * local cache, and uploads new report attachments. The public methods catch exceptions, log them,
 * and return an ApiClientResponse carrying the error message. The exception is the report GUID
 * check, which throws. ProcessDirectoryModel recursively turns the remote WerkstattDirectoryModel
 * into view models created through the MvvmCross loader, joining path segments with backslashes.
 * Report listings show only files whose remote paths were stored in SQLite by CreateNewFileAsync
 * for the same user, domain and report GUID. Downloads pass through a single-slot semaphore, so
 * only one fetch-and-write runs at a time.
 */
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.ViewModels;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Localization;
using PelnoRio.Core.Models;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Documents;
using PelnoRio.Core.Models.Reports;
using PelnoRio.Core.Models.Storage;
using PelnoRio.Core.Services.API;
using PelnoRio.Core.Services.Storage;
using PelnoRio.Core.ViewModels.Documents;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PelnoRio.Core.Services.Documents
{
    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public class DocumentsService : IDocumentsService
    {
        private readonly IApiService _apiService;
        private readonly ISQLiteDatabase _database;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly ILocalFileStorageAdapter _localFileStorageAdapter;
        private readonly LocalizedResources _resources;
        private readonly IMvxViewModelLoader _viewModelLoader;
        /// <summary>
        /// Created with a count of one, so concurrent downloads through this instance queue behind
        /// each other instead of writing files in parallel.
        /// </summary>
        private readonly SemaphoreSlim _downloaderSemaphore;
        private readonly ILogger<DocumentsService> _log;

        public DocumentsService(
            IApiService apiService,
            ISQLiteDatabase database,
            ISettingsAdapter settingsAdapter,
            ILocalFileStorageAdapter localFileStorageAdapter,
            ILocaleAdapter localeAdapter,
            IMvxViewModelLoader viewModelLoader,
            ILogger<DocumentsService> log)
        {
            _apiService = apiService;
            _database = database;
            _settingsAdapter = settingsAdapter;
            _localFileStorageAdapter = localFileStorageAdapter;
            _viewModelLoader = viewModelLoader;
            _log = log;
            _resources = new LocalizedResources(localeAdapter);
            _downloaderSemaphore = new SemaphoreSlim(1);
        }

        /// <summary>
        /// Lists every document under the machine, rooted at the machine number, so paths look like
        /// "1234\\Manuals\\a.pdf". The machine number is also passed as ignoredImageFilename, and
        /// recursion forwards it, so a file named e.g. "1234.jpg" is hidden at any depth.
        /// </summary>
        public Task<ApiClientResponse<IList<DocumentViewModel>, string>> GetMachineDocumentsAsync(DocumentsContainer container)
        {
            // The work runs on the thread pool. Any failure, including from the API call, comes
            // back as an error response rather than a faulted task.
            return Task.Run(async () =>
            {
                try
                {
                    WerkstattDirectoryModel directoryModel = await _apiService.GetFilesAsync(container.MachineInr
                        , _settingsAdapter);

                    string parentPath = container.MachineInr.ToString();

                    IList<DocumentViewModel> documents = ProcessDirectoryModel(directoryModel, parentPath, parentPath);

                    return new ApiClientResponse<IList<DocumentViewModel>, string>(documents);
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot get the machines list");
                    return new ApiClientResponse<IList<DocumentViewModel>, string>(ex.Message);
                }
            });
        }

        public Task<ApiClientResponse<IList<DocumentViewModel>, string>> GetMachineReportDocumentsAsync(DocumentsContainer container)
        {
            return Task.Run(async () =>
            {
                // This check sits outside the try block, so a missing report GUID faults the
                // returned task with ArgumentException instead of producing an error response.
                AssertContainerHasReportGuid(container);

                try
                {
                    WerkstattDirectoryModel directoryModel = await _apiService.GetFilesAsync(container.MachineInr
                        , _settingsAdapter);

                    string parentPath = container.MachineInr.ToString();
                    // Builds the allowlist: the remote paths of every attachment recorded for the
                    // current database user, domain and this report.
                    string[] allowedFilepaths = await _database.RunInSQLiteContextAsync(async sqlite =>
                    {
                        // These values are read into locals, and the query predicate compares
                        // against the locals.
                        var databaseUserId = _database.DatabaseUserId;
                        var databaseDomain = _database.DatabaseDomain;
                        var reportGuid = container.ReportGuid;

                        List<ReportAttachmentModel> result = await sqlite.Table<ReportAttachmentModel>().Where(next =>
                            next.SeldenorUserId == databaseUserId &&
                            next.SeldenorDomain == databaseDomain &&
                            next.ReportGuid == reportGuid
                        ).ToListAsync();

                        return result.Select(next => next.RemotePath).ToArray();
                    }, nameof(GetMachineReportDocumentsAsync));

                    // Only the "Rapport" subfolder is considered. A machine without one yields a
                    // successful empty list, not an error.
                    if (directoryModel.Directories.ContainsKey("Rapport"))
                    {
                        WerkstattDirectoryModel machineReportModel = directoryModel.Directories["Rapport"];
                        // Paths built here start with "<INR>\\Rapport", the same form
                        // CreateNewFileAsync stores, so Contains in the filter can match exact
                        // strings. No machine image is ignored here. The allowlist filters files
                        // only, so subdirectories always appear, even when every file inside them
                        // is filtered out.
                        IList<DocumentViewModel> documents = ProcessDirectoryModel(
                            machineReportModel,
                            parentPath + "\\Rapport",
                            allowedFilepaths: allowedFilepaths
                        );

                        return new ApiClientResponse<IList<DocumentViewModel>, string>(documents);
                    }
                    else
                    {
                        return new ApiClientResponse<IList<DocumentViewModel>, string>(new List<DocumentViewModel>());
                    }
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot get the machines list");
                    return new ApiClientResponse<IList<DocumentViewModel>, string>(ex.Message);
                }
            });
        }

        /// <summary>
        /// Walks the tree depth-first, emitting directories first (in dictionary enumeration order)
        /// and then files. A directory view model carries its already-built child list. A file view
        /// model gets null children.
        /// </summary>
        private IList<DocumentViewModel> ProcessDirectoryModel(WerkstattDirectoryModel directoryModel,
            string parentPath,
            string? ignoredImageFilename = null,
            string[]? allowedFilepaths = null)
        {
            bool _IsAllowedFile(string file)
            {
                // An exact string comparison on the name without extension, applied to every file
                // at every level.
                if (WerkstattPath.GetFileNameWithoutExtension(file) == ignoredImageFilename)
                {
                    // Machine image
                    return false;
                }
                if (allowedFilepaths == null)
                {
                    // No filter
                    return true;
                }
                // An exact, case-sensitive match against the full backslash-joined path, done as a
                // linear scan of the array for each file.
                return allowedFilepaths.Contains(file);
            }

            List<DocumentViewModel> list = new List<DocumentViewModel>();

            foreach (KeyValuePair<string, WerkstattDirectoryModel> pair in directoryModel.Directories)
            {
                // Backslash is used on every platform because these are remote paths, not local
                // ones.
                string path = $"{parentPath}\\{pair.Key}";
                var directoryList = ProcessDirectoryModel(pair.Value, path, ignoredImageFilename, allowedFilepaths);
                list.Add((DocumentViewModel)_viewModelLoader.LoadViewModel(
                        new MvxViewModelRequest<DocumentViewModel>(),
                        new DocumentViewModel.InData(path, pair.Key, directoryList),
                        null,
                        null
                    )
                );
            }
            foreach (string fileRestName in directoryModel.Files)
            {
                string path = $"{parentPath}\\{fileRestName}";
                if (_IsAllowedFile(path))
                {
                    list.Add(
                        (DocumentViewModel)_viewModelLoader.LoadViewModel(
                            new MvxViewModelRequest<DocumentViewModel>(),
                            new DocumentViewModel.InData(path, fileRestName, null),
                            null,
                            null
                        )
                    );
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the local path of the downloaded file. An existing cached file is returned
        /// directly unless invalidateCache is set, in which case it is fetched again and
        /// overwritten.
        /// </summary>
        public Task<ApiClientResponse<string, string>> DownloadDocumentAsync(string documentFullPath, bool invalidateCache)
        {
            return Task.Run(async () =>
            {
                string path;

                try
                {
                    // A failure while resolving the local path returns here, before the semaphore
                    // is requested.
                    path = await GetDocumentFilePathAsync(documentFullPath);

                    if (File.Exists(path))
                    {
                        _log.LogDebug("File already exist at {0}", path);
                        if (!invalidateCache)
                        {
                            return new ApiClientResponse<string, string>(data: path);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot get the document path");
                    return new ApiClientResponse<string, string>(error: ex.Message);
                }

                try
                {
                    // Waits until no other download is running.
                    await _downloaderSemaphore.WaitAsync();

                    var werkstattFileModel = await _apiService.GetWerkstattFileAsync(documentFullPath, _settingsAdapter);

                    // The server sends the file contents as a Base64 string. The whole file is
                    // decoded into memory before anything is written.
                    var data = Convert.FromBase64String(werkstattFileModel.ByteArray);
                    using (var streamContent = new StreamContent(new MemoryStream(data)))
                    {
                        // File.Create truncates an existing file, which is how a forced refresh
                        // replaces the cached copy.
                        using (var fs = File.Create(path))
                        {
                            await streamContent.CopyToAsync(fs);
                        }
                    }

                    return new ApiClientResponse<string, string>(data: path);
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot download the document");
                    return new ApiClientResponse<string, string>(error: ex.Message);
                }
                finally
                {
                    _downloaderSemaphore.Release();
                }
            });
        }

        /// <summary>
        /// Backslashes are turned into the local separator so Path.GetFileName can take the last
        /// segment, e.g. "1234\\Rapport\\a.pdf" gives "a.pdf". The containing folder name comes
        /// from the hash code of the full remote path, so files with the same name in different
        /// remote folders get different local locations.
        /// </summary>
        private async Task<string> GetDocumentFilePathAsync(string documentFullPath)
        {
            string filename = Path.GetFileName(documentFullPath.Replace('\\', Path.DirectorySeparatorChar));
            return await _localFileStorageAdapter.GetLocalFilePathAsync(LocalStorageDirectory.Downloads,
                documentFullPath.GetHashCode().ToString(),
                filename
           );
        }

        /// <summary>
        /// Joins the parent names and then the name with backslashes. For example, parents "Docs"
        /// and "Sub" with name "x.pdf" give "Docs\\Sub\\x.pdf". Null or empty parents give just the
        /// name. Names are used rather than parent paths, so the result has no machine number
        /// prefix.
        /// </summary>
        private string GetPath(string name, IList<DocumentViewModel> parents)
        {
            StringBuilder path = new StringBuilder();
            if (parents != null && parents.Count > 0) 
            {
                foreach (DocumentViewModel parent in parents) 
                {
                    path.Append(parent.Name).Append('\\');
                }
            }
            path.Append(name);

            return path.ToString();
        }
        /// <summary>
        /// Creates only a view model with an empty child list. No API call or storage write
        /// happens, so the folder exists locally until something is uploaded into it.
        /// </summary>
        public Task<ApiClientResponse<DocumentViewModel, string>> CreateNewDirectoryAsync(string name, IList<DocumentViewModel> parents)
        {
            try 
            {
                string newDirectoryPath = GetPath(name, parents);
                _log.LogDebug("New folder requested: {0}", newDirectoryPath);
                return Task.FromResult(
                    new ApiClientResponse<DocumentViewModel, string>(
                        (DocumentViewModel)_viewModelLoader.LoadViewModel(
                            new MvxViewModelRequest<DocumentViewModel>(),
                            new DocumentViewModel.InData(
                                newDirectoryPath, 
                                name, 
                                new List<DocumentViewModel>(0)
                            ),
                            null,
                            null
                        )
                    )
                );
            }
            catch(Exception ex) {
                _log.LogError(ex, "Cannot create new directory");
                return Task.FromResult(
                    new ApiClientResponse<DocumentViewModel, string>(ex.Message)
                );
            }            
        }

        /// <summary>
        /// Reads the whole document into memory, Base64-encodes it and posts it under the machine
        /// number, with the parent-joined path as the file name. On success, the report path is
        /// recorded in SQLite so GetMachineReportDocumentsAsync will list it.
        /// </summary>
        public async Task<ApiClientResponse<DocumentViewModel, string>> CreateNewFileAsync(
            DocumentsContainer container,
            ILocalDocumentModel documentModel,
            string desiredFileName,
            IList<DocumentViewModel> parents)
        {
            // Runs before the try block, so a missing report GUID surfaces as an ArgumentException
            // from the awaited task rather than as an error response.
            AssertContainerHasReportGuid(container);

            try
            {
                string newDocumentPath = 
                    GetPath(desiredFileName, parents);
                _log.LogDebug("New file requested: {0}", newDocumentPath);

                using (var ins = await documentModel.OpenAsync())
                {
                    using (var ms = new MemoryStream())
                    {
                        await ins.CopyToAsync(ms);
                        string fileB64 = Convert.ToBase64String(ms.ToArray());

                        string inr = container.MachineInr.ToString();
                        WerkstattImageRequestModel werkstattImage = new WerkstattImageRequestModel
                        {
                            Images = new[]
                            {
                                new WerkstattImageModel
                                {
                                    InvNo = inr, 
                                    FileName = GetPath(desiredFileName, parents),
                                    Base64 = fileB64
                                }
                            }
                        };
                        
                        var response = await _apiService.PostWerkstattImageAsync(werkstattImage, _settingsAdapter);
                        // On an API failure the server message is returned, and nothing is stored
                        // locally.
                        if (!response.Successful)
                        {
                            return new ApiClientResponse<DocumentViewModel, string>(response.Message);
                        }
                        else
                        {
                            // The recorded path always uses "<INR>\\Rapport\\" plus the desired
                            // name, whatever the parents are. It has to match the path form built
                            // in GetMachineReportDocumentsAsync, or the allowlist will not match
                            // the file.
                            string fullPath = inr + "\\Rapport\\" + desiredFileName;
                            await SaveUploadedFileRemotePath(container.ReportGuid, fullPath);
                            return new ApiClientResponse<DocumentViewModel, string>(
                                (DocumentViewModel)_viewModelLoader.LoadViewModel(
                                    new MvxViewModelRequest<DocumentViewModel>(),
                                    new DocumentViewModel.InData(fullPath, desiredFileName, null),
                                    null,
                                    null
                                )
                            );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "Cannot upload new document");
                return new ApiClientResponse<DocumentViewModel, string>(ex.Message);
            }
        }

        /// <summary>
        /// Rejects a container whose ReportGuid was never set, because report attachments are
        /// stored and filtered by that GUID.
        /// </summary>
        private void AssertContainerHasReportGuid(DocumentsContainer container)
        {
            if (container.ReportGuid == default(Guid))
            {
                throw new ArgumentException("The DocumentsContainer instance doesn't have ReportGuid value");
            }
        }

        /// <summary>
        /// Inserts one attachment row tagged with the current database user and domain, the same
        /// three keys the report listing queries on.
        /// </summary>
        private Task SaveUploadedFileRemotePath(Guid reportGuid, string fullPath)
        {
            return _database.RunInSQLiteContextAsync(async sqlite =>
            {
                await sqlite.InsertAsync(
                    new ReportAttachmentModel
                    {
                        SeldenorUserId = _database.DatabaseUserId,
                        SeldenorDomain = _database.DatabaseDomain,
                        ReportGuid = reportGuid,
                        RemotePath = fullPath
                    }
                );
            }, nameof(SaveUploadedFileRemotePath));
        }

    }
}
