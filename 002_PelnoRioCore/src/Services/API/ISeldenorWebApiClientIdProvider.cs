using System;
using System.Threading.Tasks;
using MvvmCross;
using PelnoRio.Core.Models.API;

namespace PelnoRio.Core.Services.API
{
    /// <summary>
    /// Supplies the web API client id of the current domain and the handshake data for it.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface ISeldenorWebApiClientIdProvider
    {
        Task<Guid> GetClientIdAsync();

        Task<HandshakeResponseModel> GetHandshakeDataAsync();
    }
}
