/*
 * Supplies the picker lists for projects, employees, functions, machines, wage types and report
 * activities, each as a list of item view models with the user's favorites first. Each list method
 * waits on its kind's one-slot semaphore, fills the matching cache field from the API service only
 * when the cache is empty or a refresh is asked for, reads the favorite record ids for the current
 * database user and domain from SQLite, wraps every model in an item view model and sorts the
 * result. Favorites are added and removed as rows in that same SQLite table, and InvalidateAsync
 * empties every cache so the next call fetches again.
 */
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.ViewModels;
using SQLite;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Employees;
using PelnoRio.Core.Models.API.Machines;
using PelnoRio.Core.Models.API.Professions;
using PelnoRio.Core.Models.API.Projects;
using PelnoRio.Core.Models.API.Reports;
using PelnoRio.Core.Models.API.TimeReporting;
using PelnoRio.Core.Models.Favorites;
using PelnoRio.Core.Services.API;
using PelnoRio.Core.Services.Storage;
using PelnoRio.Core.ViewModels.Pickers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PelnoRio.Core.Services.Pickers
{
    /// <summary>
    /// Keeps all members of the service from being stripped by the linker.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class PickerService : IPickerService
    {
        /// <summary>
        /// The API service fetches the lists, the SQLite database holds favorites, the settings
        /// adapter is passed along on every API call, and the view model loader turns models into
        /// picker items.
        /// </summary>
        private readonly IApiService _apiService;
        private readonly ISQLiteDatabase _database;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly IMvxViewModelLoader _viewModelLoader;
        private readonly ILogger<PickerService> _log;

        /// <summary>
        /// Last list fetched per kind; null means not fetched yet or invalidated, which makes the
        /// next list call go to the API. The list methods read and write each field while holding
        /// that kind's semaphore.
        /// </summary>
        private IList<ProjectModel>? _cacheProjectsData;
        private IList<EmployeeModel>? _cacheEmployeesData;
        private IList<FunctionModel>? _cacheFunctionsData;
        private IList<MachineModel>? _cacheMachinesData;
        private IList<WageTypeResponseModel>? _cacheWageTypesData;
        private IList<ReportActivityModel>? _cacheActivitiesData;

        /// <summary>
        /// One semaphore per cached model type, each with a single slot, so two calls for the same
        /// kind run one after the other while different kinds can load at the same time. The
        /// dictionary is read-only, so the set of types is fixed; Semaphore&lt;T&gt; for any other
        /// type throws KeyNotFoundException.
        /// </summary>
        private readonly IDictionary<Type, SemaphoreSlim> _semaphores = new ReadOnlyDictionary<Type, SemaphoreSlim>(
            new Dictionary<Type, SemaphoreSlim>
            {
                { typeof(ProjectModel), new SemaphoreSlim(1) },
                { typeof(EmployeeModel), new SemaphoreSlim(1) },
                { typeof(FunctionModel), new SemaphoreSlim(1) },
                { typeof(MachineModel), new SemaphoreSlim(1) },
                { typeof(WageTypeResponseModel), new SemaphoreSlim(1) },
                { typeof(ReportActivityModel), new SemaphoreSlim(1) }
            });

        public PickerService(
            IApiService apiService,
            ISQLiteDatabase database,
            ISettingsAdapter settingsAdapter,
            IMvxViewModelLoader viewModelLoader,
            ILogger<PickerService> log)
        {
            _apiService = apiService;
            _database = database;
            _settingsAdapter = settingsAdapter;
            _viewModelLoader = viewModelLoader;
            _log = log;
        }

        /// <inheritdoc />
        public Task<ApiClientResponse<IList<ProjectItemViewModel>, string>> GetProjectsAsync(bool forceRefresh = false)
        {
            // Task.Run moves the fetch, the favorite lookup and the mapping onto the thread pool,
            // so the caller gets a task straight away.
            return Task.Run(async () =>
            {
                try
                {
                    // The finally below releases this; a second project call waits here until the
                    // first has filled the cache, then reuses that cache instead of fetching again
                    // unless it forces a refresh.
                    await Semaphore<ProjectModel>().WaitAsync();

                    // get the data only if we don't have it yet or if we want an update
                    if (forceRefresh || _cacheProjectsData == null)
                    {
                        // An exception from the API lands in the catch below and leaves the
                        // previous cache as it was, since the field is only assigned after the
                        // await succeeds.
                        var result = await _apiService.GetProjectsAsync(_settingsAdapter);
                        _cacheProjectsData = result;
                    }

                    // Favorites are read from SQLite on every call, even when the list comes from
                    // the cache, so favorites changed since the last fetch show up.
                    var favorites = await GetFavoriteRecordIds(FavoriteRecordType.ConstructionSite);

                    // order all the elements
                    var data = _cacheProjectsData.Select(next =>
                        {
                            // LoadViewModel builds a new ProjectItemViewModel for the request and
                            // passes the model in as its parameter; the cast relies on the loader
                            // returning that view model type.
                            var entry = (ProjectItemViewModel)_viewModelLoader.LoadViewModel<ProjectModel>(new MvxViewModelRequest<ProjectItemViewModel>(), next, null);

                            // Stored favorite ids are strings, so the order number is turned into
                            // text before the lookup: OrderNo 42 matches only a stored RecordId of
                            // "42".
                            entry.IsFavorite = favorites.Contains(next.OrderNo.ToString());

                            return entry;
                        }).OrderByDescending(next => next.IsFavorite) // favorites first
                        .ThenBy(next => next.Model.OrderNo)
                        .ToList();

                    // Sorting the favorite flag descending puts true before false, and the order
                    // number breaks ties: OrderNo 5 (favorite), 2 and 9 come out as 5, 2, 9.
                    return new ApiClientResponse<IList<ProjectItemViewModel>, string>(data);
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot get the projects list");
                    // On failure the response carries only the exception message, while the log
                    // gets the full exception.
                    return new ApiClientResponse<IList<ProjectItemViewModel>, string>(ex.Message);
                }
                finally
                {
                    // Released on the error path too, so a failed fetch does not block later
                    // project calls.
                    Semaphore<ProjectModel>().Release();
                }
            });
        }

        /// <inheritdoc />
        public Task<ApiClientResponse<IList<EmployeeItemViewModel>, string>> GetEmployeesAsync(bool forceRefresh = false)
        {
            return Task.Run(async () =>
            {
                try
                {
                    // GetEmployeeAsync takes this same semaphore and cache, so a single-employee
                    // lookup and a list load never fetch employees at the same time.
                    await Semaphore<EmployeeModel>().WaitAsync();

                    // get the data only if we don't have it yet or if we want an update
                    if (forceRefresh || _cacheEmployeesData == null)
                    {
                        var result = await _apiService.GetEmployeesAsync(_settingsAdapter);
                        _cacheEmployeesData = result;
                    }

                    var favorites = await GetFavoriteRecordIds(FavoriteRecordType.Employee);

                    // order all the elements
                    var data = _cacheEmployeesData.Select(next =>
                        {
                            var entry = (EmployeeItemViewModel)_viewModelLoader.LoadViewModel<EmployeeModel>(new MvvmCross.ViewModels.MvxViewModelRequest<EmployeeItemViewModel>(), next, null);

                            // Employees are matched to favorites on Inr as text, while the list is
                            // then ordered by the view model's Id.
                            entry.IsFavorite = favorites.Contains(next.Inr.ToString());

                            return entry;
                        }).OrderByDescending(next => next.IsFavorite) // favorites first
                        .ThenBy(next => next.Id)
                        .ToList();

                    return new ApiClientResponse<IList<EmployeeItemViewModel>, string>(data);
                }
                catch (Exception e)
                {
                    _log.LogError(e, "Cannot get the employees list");
                    return new ApiClientResponse<IList<EmployeeItemViewModel>, string>(e.Message);
                }
                finally
                {
                    Semaphore<EmployeeModel>().Release();
                }
            });
        }

        /// <inheritdoc />
        public Task<EmployeeModel> GetEmployeeAsync(string employeeId)
        {
            // Unlike the list methods there is no refresh flag: the cache is fetched only when
            // empty, and no favorites or view models are involved.
            return Task.Run(async () =>
            {
                try
                {
                    await Semaphore<EmployeeModel>().WaitAsync();

                    // get the data only if we don't have it yet or if we want an update
                    if (_cacheEmployeesData == null)
                    {
                        var result = await _apiService.GetEmployeesAsync(_settingsAdapter);
                        _cacheEmployeesData = result;
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is only logged; no error response is built, and the lookup
                    // below runs against whatever the cache holds.
                    _log.LogError(ex, "Cannot get the employee");
                }
                finally
                {
                    // After the release, the lookup returns the first cached employee whose Inr
                    // equals employeeId, or null when none matches.
                    Semaphore<EmployeeModel>().Release();
                }

                // get the entry and map it to a view model
                return _cacheEmployeesData.FirstOrDefault(next => next.Inr == employeeId);
            });
        }

        /// <inheritdoc />
        public Task<ApiClientResponse<IList<FunctionItemViewModel>, string>> GetProfessionsAsync(bool forceRefresh = false)
        {
            // Professions are the function list narrowed by the filter in the shared helper; both
            // public methods share one cache, so a forced refresh through either reloads it for
            // both.
            return GetFunctionsAsync(forceRefresh, "F");
        }

        /// <inheritdoc />
        public Task<ApiClientResponse<IList<FunctionItemViewModel>, string>> GetFunctionsAsync(bool forceRefresh = false)
        {
            // A null filter makes the helper use the whole cached function list.
            return GetFunctionsAsync(forceRefresh, null);
        }

        /// <summary> Extracted logic for both methods above </summary>
        private Task<ApiClientResponse<IList<FunctionItemViewModel>, string>> GetFunctionsAsync(bool forceRefresh, string? gattungFilter)
        {
            return Task.Run(async () =>
            {
                try
                {
                    // Both the professions and the functions paths take this semaphore and write
                    // the one _cacheFunctionsData field.
                    await Semaphore<FunctionModel>().WaitAsync();

                    // get the data only if we don't have it yet or if we want an update
                    if (forceRefresh || _cacheFunctionsData == null)
                    {
                        var result = await _apiService.GetFunctionsAsync(_settingsAdapter);
                        _cacheFunctionsData = result;
                    }

                    // The professions list and the full function list both look up favorites
                    // stored under FavoriteRecordType.Profession.
                    var favorites = await GetFavoriteRecordIds(FavoriteRecordType.Profession);

                    // Any non-null filter keeps only entries whose Gattung equals "F"; with null
                    // the cached list is used as is. The Where is lazy and runs in the ToList
                    // below, while the semaphore is still held.
                    var filteredData = gattungFilter != null ? _cacheFunctionsData.Where(next => next.Gattung == "F") : _cacheFunctionsData;

                    // order all the elements
                    var data = filteredData.Select(next =>
                        {
                            var entry = (FunctionItemViewModel)_viewModelLoader.LoadViewModel<FunctionModel>(new MvvmCross.ViewModels.MvxViewModelRequest<FunctionItemViewModel>(), next, null);

                            // Nr is compared with the stored ids as it is, without a ToString
                            // conversion.
                            entry.IsFavorite = favorites.Contains(next.Nr);

                            return entry;
                        }).OrderByDescending(next => next.IsFavorite) // favorites first
                        .ThenBy(next => next.Id)
                        .ToList();

                    return new ApiClientResponse<IList<FunctionItemViewModel>, string>(data);
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot get the functions list");
                    return new ApiClientResponse<IList<FunctionItemViewModel>, string>(ex.Message);
                }
                finally
                {
                    Semaphore<FunctionModel>().Release();
                }
            });
        }

        /// <inheritdoc />
        public Task<ApiClientResponse<IList<MachinePickerItemViewModel>, string>> GetMachinesAsync(bool forceRefresh = false)
        {
            return Task.Run(async () =>
            {
                try
                {
                    // Same cache-then-favorites flow as the project list, guarded by the machine
                    // semaphore.
                    await Semaphore<MachineModel>().WaitAsync();

                    // get the data only if we don't have it yet or if we want an update
                    if (forceRefresh || _cacheMachinesData == null)
                    {
                        var result = await _apiService.GetMachinesAsync(_settingsAdapter);
                        _cacheMachinesData = result;
                    }

                    var favorites = await GetFavoriteRecordIds(FavoriteRecordType.Machine);

                    // order all the elements
                    var data = _cacheMachinesData.Select(next =>
                        {
                            var entry = (MachinePickerItemViewModel)_viewModelLoader.LoadViewModel<MachineModel>(new MvvmCross.ViewModels.MvxViewModelRequest<MachinePickerItemViewModel>(), next, null);

                            // Machine favorites are keyed by Inr as text, and the list is then
                            // ordered by the view model's Id.
                            entry.IsFavorite = favorites.Contains(next.Inr.ToString());

                            return entry;
                        }).OrderByDescending(next => next.IsFavorite) // favorites first
                        .ThenBy(next => next.Id)
                        .ToList();

                    return new ApiClientResponse<IList<MachinePickerItemViewModel>, string>(data);
                }
                catch (Exception e)
                {
                    _log.LogError(e, "Cannot get the machines list");
                    return new ApiClientResponse<IList<MachinePickerItemViewModel>, string>(e.Message);
                }
                finally
                {
                    Semaphore<MachineModel>().Release();
                }
            });
        }

        /// <inheritdoc />
        public Task<ApiClientResponse<IList<WageTypePickerItemViewModel>, string>> GetWageTypesAsync(bool forceRefresh = false)
        {
            return Task.Run(async () =>
            {
                try
                {
                    await Semaphore<WageTypeResponseModel>().WaitAsync();

                    // get the data only if we don't have it yet or if we want an update
                    if (forceRefresh || _cacheWageTypesData == null)
                    {
                        // The wage type list is cached as the response models returned by the API
                        // service and wrapped into picker items on every call.
                        var result = await _apiService.GetWageTypesAsync(_settingsAdapter);
                        _cacheWageTypesData = result;
                    }

                    var favorites = await GetFavoriteRecordIds(FavoriteRecordType.WageType);

                    // order all the elements
                    var data = _cacheWageTypesData.Select(next =>
                        {
                            var entry = (WageTypePickerItemViewModel)_viewModelLoader.LoadViewModel<WageTypeResponseModel>(new MvvmCross.ViewModels.MvxViewModelRequest<WageTypePickerItemViewModel>(), next, null);

                            // Wage types are matched to favorites on Lsta converted to text.
                            entry.IsFavorite = favorites.Contains(next.Lsta.ToString());

                            return entry;
                        }).OrderByDescending(next => next.IsFavorite) // favorites first
                        .ThenBy(next => next.Id)
                        .ToList();

                    return new ApiClientResponse<IList<WageTypePickerItemViewModel>, string>(data);
                }
                catch (Exception e)
                {
                    _log.LogError(e, "Cannot get the wage types list");
                    return new ApiClientResponse<IList<WageTypePickerItemViewModel>, string>(e.Message);
                }
                finally
                {
                    Semaphore<WageTypeResponseModel>().Release();
                }
            });
        }

        /// <inheritdoc />
        public Task<ApiClientResponse<IList<ReportActivityItemViewModel>, string>> GetReportActivitiesAsync(bool forceRefresh = false)
        {
            return Task.Run(async () =>
            {
                try
                {
                    await Semaphore<ReportActivityModel>().WaitAsync();

                    // get the data only if we don't have it yet or if we want an update
                    if (forceRefresh || _cacheActivitiesData == null)
                    {
                        // Report activities follow the same flow under their own semaphore and
                        // cache field.
                        var result = await _apiService.GetReportActivitiesAsync(_settingsAdapter);
                        _cacheActivitiesData = result;
                    }

                    var favorites = await GetFavoriteRecordIds(FavoriteRecordType.ReportActivity);

                    // order all the elements
                    var data = _cacheActivitiesData.Select(next =>
                        {
                            var entry = (ReportActivityItemViewModel)_viewModelLoader.LoadViewModel<ReportActivityModel>(new MvvmCross.ViewModels.MvxViewModelRequest<ReportActivityItemViewModel>(), next, null);

                            // Activity favorites use the model's Id as text, and the sort after
                            // the favorite flag uses the model's Id too, so both keys come from
                            // the same field.
                            entry.IsFavorite = favorites.Contains(next.Id.ToString());

                            return entry;
                        }).OrderByDescending(next => next.IsFavorite) // favorites first
                        .ThenBy(next => next.Model.Id)
                        .ToList();

                    return new ApiClientResponse<IList<ReportActivityItemViewModel>, string>(data);
                }
                catch (Exception e)
                {
                    _log.LogError(e, "Cannot get the report activities list");
                    return new ApiClientResponse<IList<ReportActivityItemViewModel>, string>(e.Message);
                }
                finally
                {
                    Semaphore<ReportActivityModel>().Release();
                }
            });
        }

        /// <inheritdoc />
        public Task<bool> SetFavoriteAsync(string recordId, FavoriteRecordType recordType)
        {
            // The insert runs through the database's RunInSQLiteContextAsync helper, which also
            // receives the method name.
            return _database.RunInSQLiteContextAsync(async (sqlite) =>
            {
                // The row is tied to the current database user and domain, so the lookups and
                // deletes in this class only see the favorites of that user and domain.
                var entry = new UserFavoriteModel
                {
                    SeldenorUserId = _database.DatabaseUserId,
                    SeldenorDomain = _database.DatabaseDomain,
                    RecordId = recordId,
                    RecordType = recordType,
                };

                // InsertAsync returns the number of rows added, so true means one row was written;
                // no check for an existing favorite is made here, so setting the same record twice
                // adds a second row.
                var result = await sqlite.InsertAsync(entry) == 1;

                return result;
            }, nameof(SetFavoriteAsync));
        }

        /// <inheritdoc />
        public Task<bool> RemoveFavoriteAsync(string recordId, FavoriteRecordType recordType)
        {
            // Deletes every row that matches user, domain, record id and type, so duplicate
            // favorite rows disappear together.
            return _database.RunInSQLiteContextAsync(async (sqlite) =>
            {
                var currentUserId = _database.DatabaseUserId;
                var currentDomain = _database.DatabaseDomain;

                // True when at least one row was deleted, false when the record was not a favorite
                // of this user and domain.
                var result = await sqlite.Table<UserFavoriteModel>()
                    .DeleteAsync(next => next.SeldenorUserId == currentUserId && next.SeldenorDomain == currentDomain && next.RecordId == recordId && next.RecordType == recordType)
                    > 0;

                return result;
            }, nameof(RemoveFavoriteAsync));
        }

        /// <inheritdoc />
        public Task InvalidateAsync()
        {
            // Only clears the cache fields, without taking the semaphores; favorites in SQLite
            // stay, and each list is fetched again from the API on its next call.
            _cacheProjectsData = null;
            _cacheEmployeesData = null;
            _cacheFunctionsData = null;
            _cacheMachinesData = null;
            _cacheWageTypesData = null;
            _cacheActivitiesData = null;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns the stored record ids of one favorite kind for the current user and domain as a
        /// set, which the list methods probe once per item.
        /// </summary>
        private Task<HashSet<string>> GetFavoriteRecordIds(FavoriteRecordType recordType)
        {
            return _database.RunInSQLiteContextAsync(async (sqlite) =>
            {
                var currentUserId = _database.DatabaseUserId;
                var currentDomain = _database.DatabaseDomain;

                var findFavorites = await sqlite.Table<UserFavoriteModel>()
                    .Where(next => next.SeldenorUserId == currentUserId && next.SeldenorDomain == currentDomain && next.RecordType == recordType)
                    .ToListAsync();

                // The set uses the default string comparison, so a match needs the exact text,
                // case included; duplicate favorite rows collapse into one entry.
                return new HashSet<string>(findFavorites.Select(next => next.RecordId));
            }, nameof(GetFavoriteRecordIds));
        }

        /// <summary> Get the semaphore depending on which type is passed </summary>
        private SemaphoreSlim Semaphore<Type>()
        {
            // The generic parameter named Type hides System.Type, so typeof(Type) here is the type
            // argument: Semaphore<MachineModel>() returns the MachineModel entry.
            return _semaphores[typeof(Type)];
        }
    }
}
