using PelnoRio.Core.Adapters;

namespace PelnoRio.Core.Localization
{
    using MvvmCross;

    /// <summary>
    /// Texts of AppStrings in the app's culture, looked up by key; bindings use it as
    /// Resources[Key]. A key without a text gives the key itself.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class LocalizedResources
    {
        private readonly ILocaleAdapter _localeAdapter;

        public LocalizedResources(ILocaleAdapter localeAdapter)
        {
            _localeAdapter = localeAdapter;
        }

        public string this[string key] =>
            AppStrings.ResourceManager.GetString(key, _localeAdapter.CurrentCultureInfo) ?? key;
    }
}
