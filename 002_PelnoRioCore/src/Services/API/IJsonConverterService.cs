using System.IO;
using MvvmCross;

namespace PelnoRio.Core.Services.API
{
    /// <summary>
    /// Reads JSON from a stream into a typed object.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IJsonConverterService
    {
        T Deserialize<T>(Stream stream);
    }
}
