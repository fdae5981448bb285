using System.IO;
using System.Threading.Tasks;
using MvvmCross;

namespace PelnoRio.Core.Models
{
    /// <summary>
    /// A document on the device, chosen or created by the user, that can be read as a stream.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface ILocalDocumentModel
    {
        string Name { get; }

        Task<Stream> OpenAsync();
    }
}
