/*
 * Supplies backend configuration as fixed constants: every property returns the same literal, so
 * the environment, app name and language values sent with session requests never vary at runtime.
 */
using MvvmCross;
using PelnoRio.Core.Adapters;

namespace PelnoRio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public class SeldenorBackendConfigurationProvider : ISeldenorBackendConfigurationProvider
    {
        private readonly ISettingsAdapter _settingsAdapter;

        public SeldenorBackendConfigurationProvider(ISettingsAdapter settingsAdapter)
        {
            _settingsAdapter = settingsAdapter;
        }

        public string Environment => "Work";

        public string Language => "Ger";

        public string AppName => "Werkstatt";

        public int LanguageInt => 0;
    }
}
