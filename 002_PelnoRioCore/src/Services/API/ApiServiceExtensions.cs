/*
 * Wraps IApiService.ExecuteFunctionAsync as one extension method per server function, so callers
 * supply only an ISettingsAdapter and, for some calls, an inventory number, path or request model.
 * Every method reads the web service URL, login, password and domain from the adapter each time it
 * is called. Methods that take no body send an authenticated GET. Methods that build a body
 * serialize a model with Newtonsoft.Json into UTF-8 application/json StringContent, and that
 * non-null content makes ExecuteFunctionAsync send a POST. Extra parameters travel either in that
 * body or as query entries next to the function name.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MvvmCross;
using Newtonsoft.Json;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Documents;
using PelnoRio.Core.Models.API.Employees;
using PelnoRio.Core.Models.API.History;
using PelnoRio.Core.Models.API.Machines;
using PelnoRio.Core.Models.API.Maintenance;
using PelnoRio.Core.Models.API.Professions;
using PelnoRio.Core.Models.API.Projects;
using PelnoRio.Core.Models.API.Reports;
using PelnoRio.Core.Models.API.TimeReporting;

namespace PelnoRio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public static class ApiServiceExtensions
    {
        #region Machines

        /// <summary>
        /// GET with only sFunction in the query; the whole reply is deserialized into a
        /// List&lt;MachineModel&gt;.
        /// </summary>
        public static Task<List<MachineModel>> GetMachinesAsync(this IApiService self, ISettingsAdapter settingsAdapter)
        {
            return self.ExecuteFunctionAsync<List<MachineModel>>(
                function: "WERKSTATT_INVENTARSTAMM",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain,
                isLargeResponseExpected: true);
        }

        /// <summary>
        /// The single inr is wrapped in a one-element IDs array; for inr "4711" the model holds IDs
        /// = { "4711" }. Passing content makes this a POST.
        /// </summary>
        public static Task<MachineImageResponseModel> GetMachineImagesAsync(this IApiService self, string inr, ISettingsAdapter settingsAdapter)
        {
            var request = new MachineImageRequestModel
            {
                IDs = new string[] { inr }
            };

            var data = JsonConvert.SerializeObject(request);
            var content = new StringContent(data, Encoding.UTF8, "application/json");

            return self.ExecuteFunctionAsync<MachineImageResponseModel>(
                function: "WERKSTATT_INVENTAR_IMAGES_ONE",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain,
                httpContent: content);
        }

        #endregion

        #region Maintenance

        /// <summary>
        /// Only the function name plus the adapter's credentials and domain go into this GET; the
        /// reply is a list of PlannedMaintenanceModel.
        /// </summary>
        public static Task<List<PlannedMaintenanceModel>> GetPlannedServicesAsync(this IApiService self, ISettingsAdapter settingsAdapter)
        {
            return self.ExecuteFunctionAsync<List<PlannedMaintenanceModel>>(
                function: "WERKSTATT_FAELLIGEARBEITEN",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain);
        }

        #endregion

        #region Projects

        /// <summary>
        /// Same GET pattern as the maintenance call; the result type is fixed by the generic
        /// argument, so the function string and List&lt;ProjectModel&gt; must stay paired.
        /// </summary>
        public static Task<List<ProjectModel>> GetProjectsAsync(this IApiService self, ISettingsAdapter settingsAdapter)
        {
            return self.ExecuteFunctionAsync<List<ProjectModel>>(
                function: "WERKSTATT_PROJECTLIST",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain);
        }

        #endregion

        #region Employees

        /// <summary>
        /// GET with no query beyond sFunction; returns the employee list as
        /// List&lt;EmployeeModel&gt;.
        /// </summary>
        public static Task<List<EmployeeModel>> GetEmployeesAsync(this IApiService self, ISettingsAdapter settingsAdapter)
        {
            return self.ExecuteFunctionAsync<List<EmployeeModel>>(
                function: "WERKSTATT_PERSONALSTAMM",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain);
        }

        #endregion

        #region Professions

        /// <summary>
        /// The function string and the FunctionModel result type are paired only here; changing one
        /// without the other would deserialize a different shape.
        /// </summary>
        public static Task<List<FunctionModel>> GetFunctionsAsync(this IApiService self, ISettingsAdapter settingsAdapter)
        {
            return self.ExecuteFunctionAsync<List<FunctionModel>>(
                function: "WERKSTATT_ERSATZTEILSTAMM",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain);
        }

        #endregion

        #region Documents

        /// <summary>
        /// The inr goes as the ID of a MachineDirectoryRequestModel in a JSON body, so this is a
        /// POST returning one WerkstattDirectoryModel.
        /// </summary>
        public static Task<WerkstattDirectoryModel> GetFilesAsync(this IApiService self, string inr, ISettingsAdapter settingsAdapter)
        {
            var request = new MachineDirectoryRequestModel
            {
                ID = inr
            };

            var data = JsonConvert.SerializeObject(request);
            var content = new StringContent(data, Encoding.UTF8, "application/json");

            return self.ExecuteFunctionAsync<WerkstattDirectoryModel>(
                function: "WERKSTATT_FILEFOLDERLIST_ONE",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain,
                httpContent: content);
        }

        /// <summary>
        /// The full path travels as the FileName query value, so it is URL-encoded first. For
        /// example, "a b/c.pdf" becomes "a+b%2fc.pdf". With httpContent null this is a GET.
        /// </summary>
        public static Task<WerkstattFileModel> GetWerkstattFileAsync(this IApiService self, string documentFullPath, ISettingsAdapter settingsAdapter)
        {
            var encodedFileName = System.Web.HttpUtility.UrlEncode(documentFullPath);

            return self.ExecuteFunctionAsync<WerkstattFileModel>(
                function: "WERKSTATT_FILE",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain,
                httpContent: null,
                query: new Dictionary<string, string>
                {
                    { "FileName", encodedFileName }
                });
        }

        /// <summary>
        /// Posts the caller's model unchanged as JSON; nothing beyond sFunction goes into the
        /// query.
        /// </summary>
        public static Task<WerkstattImageResponseModel> PostWerkstattImageAsync(this IApiService self, WerkstattImageRequestModel model, ISettingsAdapter settingsAdapter)
        {
            var data = JsonConvert.SerializeObject(model);
            var content = new StringContent(data, Encoding.UTF8, "application/json");

            return self.ExecuteFunctionAsync<WerkstattImageResponseModel>(
                function: "WERKSTATTCOMMIT_IMAGES",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain,
                httpContent: content);
        }

        #endregion

        #region Reports

        /// <summary>
        /// Same as the image upload: the report model is serialized whole and posted, and the reply
        /// is read as ReportSubmitResponseModel.
        /// </summary>
        public static Task<ReportSubmitResponseModel> PostReportAsync(this IApiService self, ReportSubmitRequestModel model, ISettingsAdapter settingsAdapter)
        {
            var data = JsonConvert.SerializeObject(model);
            var content = new StringContent(data, Encoding.UTF8, "application/json");

            return self.ExecuteFunctionAsync<ReportSubmitResponseModel>(
                function: "WERKSTATTCOMMIT_SERVICES",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain,
                httpContent: content);
        }

        #endregion

        #region Time reporting

        /// <summary>
        /// GET with only the function name; the reply deserializes into
        /// List&lt;WageTypeResponseModel&gt;.
        /// </summary>
        public static Task<List<WageTypeResponseModel>> GetWageTypesAsync(this IApiService self, ISettingsAdapter settingsAdapter)
        {
            return self.ExecuteFunctionAsync<List<WageTypeResponseModel>>(
                function: "WERKSTATT_LOHNARTEN",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain);
        }

        #endregion

        #region Settings

        /// <summary>
        /// Single-object reply rather than a list; the function string and
        /// WerkstattSettingsResponseModel must stay paired.
        /// </summary>
        public static Task<WerkstattSettingsResponseModel> GetWerkstattSettingsAsync(this IApiService self, ISettingsAdapter settingsAdapter)
        {
            return self.ExecuteFunctionAsync<WerkstattSettingsResponseModel>(
                function: "WERKSTATT_SETTINGS",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain);
        }

        #endregion

        #region Activities

        /// <summary>
        /// GET returning the activity list; no filter parameters are sent.
        /// </summary>
        public static Task<List<ReportActivityModel>> GetReportActivitiesAsync(this IApiService self, ISettingsAdapter settingsAdapter)
        {
            return self.ExecuteFunctionAsync<List<ReportActivityModel>>(
                function: "WERKSTATT_TAETIGKEIT",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain);
        }

        /// <summary>
        /// GET returning checklist items as a flat List&lt;ActivityChecklistResponseItemModel&gt;.
        /// </summary>
        public static Task<List<ActivityChecklistResponseItemModel>> GetActivityChecklistAsync(this IApiService self, ISettingsAdapter settingsAdapter)
        {
            return self.ExecuteFunctionAsync<List<ActivityChecklistResponseItemModel>>(
                function: "WERKSTATT_CHECKLIST",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain);
        }

        #endregion

        #region History
        /// <summary>
        /// settingsAdapter comes before inr here, unlike the other inr-taking methods, so
        /// positional callers must follow this order. INR is sent as a query entry, so the request
        /// stays a GET.
        /// </summary>
        public static Task<List<MaintenanceHistoryItem>> GetMaintenanceHistoryAsync(this IApiService self, ISettingsAdapter settingsAdapter, string inr)
        {
            return self.ExecuteFunctionAsync<List<MaintenanceHistoryItem>>(
                function: "WERKSTATT_SERVICEHISTORY",
                webserviceUrl: settingsAdapter.SeldenorWebserviceURL,
                username: settingsAdapter.Login,
                password: settingsAdapter.Password,
                domain: settingsAdapter.SeldenorDomain,
                query: new Dictionary<string, string> { { "INR", inr } });
        }

        #endregion
    }
}
