/*
 * Declares sign-in, domain switch, password reset, log-out and a check of the stored session.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Credentials;
using MvvmCross;

namespace PelnoRio.Core.Services.UserAuth
{
    /// <summary>
    /// Signs the user in and out, switches the domain and checks a stored session.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IUserAuthService
    {
        bool IsAuthenticated { get; }

        /// <summary>
        /// pickDomain is called only when the login offers more than one domain; a cancelled pick
        /// returns false with a null error.
        /// </summary>
        Task<(bool isOk, string error)> LogInAsync(string login, string password, bool saveLogin, Func<IEnumerable<string>, Task<string>> pickDomain);

        /// <summary>
        /// On failure the second item holds the previous domain, not an error text.
        /// </summary>
        Task<(string domain, string error)> UpdateDomainAsync(Func<IEnumerable<string>, Task<string>> pickDomain);

        Task<(bool isOk, string error)> ResetPasswordAsync(string login);

        Task LogOutAsync();

        Task<ApiClientResponse<CredentialsValidationResult, string>> ValidateSavedCredentialsAsync();
    }
}
