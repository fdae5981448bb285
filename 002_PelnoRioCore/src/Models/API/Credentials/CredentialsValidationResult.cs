using MvvmCross;

namespace PelnoRio.Core.Models.API.Credentials
{
    /// <summary>
    /// Outcome of checking the saved credentials against the server.
    /// </summary>
    [Preserve(AllMembers = true)]
    public enum CredentialsValidationResult
    {
        Unknown = 0,
        Valid,
        InvalidUsernamePassword,
        InvalidLicense
    }
}
