/*
 * Declares the server calls: login, password reset, licence, usergroup and version lookups,
 * tracker queries, and a generic function call whose answer is deserialized into TResponse.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using MvvmCross;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Tracker;

namespace PelnoRio.Core.Services.API
{
    /// <summary>
    /// Calls to the login, licence, settings and tracker endpoints and to the web service
    /// functions.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IApiService
    {
        /// <summary>
        /// UserAuthService treats a false IsSuccess as a refusal and shows Result as the error, and
        /// otherwise reads Data.Domains and Data.AdrNr.
        /// </summary>
        Task<LoginResponseModel> LogInAsync(LoginRequestModel request);

        Task<LicenseResponseModel> GetLicenseInfoAsync(string kundenNr, Guid userGuid);

        Task<UserPasswordLostResponseModel> ResetPasswordAsync(UserPasswordLostRequestModel request);

        /// <summary>
        /// UserAuthService passes the login answer's AdrNr, turned into a string, as kundenNr.
        /// </summary>
        Task<UsergroupResponseModel> GetUsergroupAsync(string kundenNr, string username, string password, string domain);

        Task<MySeldenorRestApiVersionResponse> GetServerVersionAsync(string webserviceUrl);

        Task<TrackerCurrentPositionResponseModel> GetCurrentPositionAsync(string addressNr, string username,
            string password, string domain);

        Task<PositionDataMobileResponseModel> GetPositionDataMobileAsync(string addressNr,
            string usergroupMaster, string username, string password, string domain);

        /// <summary>
        /// Only the URL, credentials, domain and function name are required; query, body and the
        /// large-response flag are optional.
        /// </summary>
        Task<TResponse> ExecuteFunctionAsync<TResponse>(
            string webserviceUrl,
            string username, string password, string domain,
            string function,
            IDictionary<string, string> query = null,
            HttpContent httpContent = null,
            bool isLargeResponseExpected = false);
    }
}
