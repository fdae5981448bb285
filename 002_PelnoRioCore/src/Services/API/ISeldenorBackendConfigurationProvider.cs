using MvvmCross;

namespace PelnoRio.Core.Services.API
{
    /// <summary>
    /// Fixed environment, app name and language values sent in the backend handshake.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface ISeldenorBackendConfigurationProvider
    {
        string Environment { get; }

        string AppName { get; }

        int LanguageInt { get; }
    }
}
