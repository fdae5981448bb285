/*
 * Declares the picker lists, each wrapped in ApiClientResponse and each taking forceRefresh, which
 * defaults to false, plus favourite marking and a cache reset.
 */
using MvvmCross;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Employees;
using PelnoRio.Core.Models.Favorites;
using PelnoRio.Core.ViewModels.Pickers;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelnoRio.Core.Services.Pickers
{
    /// <summary>
    /// Cached picker lists (projects, employees, functions, machines, wage types, activities) and
    /// the user's favourites among them.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IPickerService
    {
        Task<ApiClientResponse<IList<ProjectItemViewModel>, string>> GetProjectsAsync(bool forceRefresh = false);

        Task<ApiClientResponse<IList<EmployeeItemViewModel>, string>> GetEmployeesAsync(bool forceRefresh = false);

        /// <summary>
        /// Unlike the list calls, a single employee comes back as a plain EmployeeModel with no
        /// response wrapper.
        /// </summary>
        Task<EmployeeModel> GetEmployeeAsync(string employeeId);

        Task<ApiClientResponse<IList<FunctionItemViewModel>, string>> GetProfessionsAsync(bool forceRefresh = false);

        Task<ApiClientResponse<IList<FunctionItemViewModel>, string>> GetFunctionsAsync(bool forceRefresh = false);

        Task<ApiClientResponse<IList<MachinePickerItemViewModel>, string>> GetMachinesAsync(bool forceRefresh = false);

        Task<ApiClientResponse<IList<WageTypePickerItemViewModel>, string>> GetWageTypesAsync(bool forceRefresh = false);

        Task<ApiClientResponse<IList<ReportActivityItemViewModel>, string>> GetReportActivitiesAsync(bool forceRefresh = false);

        /// <summary>
        /// A favourite is keyed by the record id together with its FavoriteRecordType; both calls
        /// answer a bool.
        /// </summary>
        Task<bool> SetFavoriteAsync(string recordId, FavoriteRecordType recordType);

        Task<bool> RemoveFavoriteAsync(string recordId, FavoriteRecordType recordType);

        /// <summary>
        /// UserAuthService calls this after each log-in, domain switch, failed switch and log-out,
        /// so lists loaded for one user or domain are not reused for another.
        /// </summary>
        Task InvalidateAsync();
    }
}
