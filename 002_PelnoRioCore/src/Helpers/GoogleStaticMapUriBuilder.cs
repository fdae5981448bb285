namespace PelnoRio.Core.Helpers
{
    using MvvmCross;

    /// <summary>
    /// Holds the Google Maps key for building static map addresses.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class GoogleStaticMapUriBuilder
    {
        private readonly string _apiKey;

        public GoogleStaticMapUriBuilder(string apiKey)
        {
            _apiKey = apiKey;
        }
    }
}
