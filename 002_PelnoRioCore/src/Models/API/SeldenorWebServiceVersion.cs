using MvvmCross;

namespace PelnoRio.Core.Models.API
{
    /// <summary>
    /// Generation of the web service API a URI is built for.
    /// </summary>
    [Preserve(AllMembers = true)]
    public enum SeldenorWebServiceVersion
    {
        RestAPI,
        WebAPIv1,
        WebAPIv2
    }
}
