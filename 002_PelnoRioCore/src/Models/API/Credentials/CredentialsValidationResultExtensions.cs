/*
 * Decides whether a credentials validation result should force a logout: only an invalid
 * username/password or an invalid license does.
 */
using Xamarin.Forms.Internals;

namespace PelnoRio.Core.Models.API.Credentials
{
    [Preserve(AllMembers = true)]
    public static class CredentialsValidationResultExtensions
    {
        public static bool ShouldLogOut(this CredentialsValidationResult self)
            => self == CredentialsValidationResult.InvalidUsernamePassword || self == CredentialsValidationResult.InvalidLicense;
    }
}
