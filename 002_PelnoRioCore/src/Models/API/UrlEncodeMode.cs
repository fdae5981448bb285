using MvvmCross;

namespace PelnoRio.Core.Models.API
{
    /// <summary>
    /// How query values are encoded in a web service URI.
    /// </summary>
    [Preserve(AllMembers = true)]
    public enum UrlEncodeMode
    {
        UrlEncoded,
        EscapedUriString,
        EscapedDataString,
        None
    }
}
