using MvvmCross;
using System.Threading.Tasks;

namespace PelnoRio.Core.Adapters
{
    /// <summary>
    /// Hands a local file to the platform for sharing or opening in another app.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface ISharingAdapter
    {
        Task<bool> ShareLocalFileAsync(string filePath);
        Task<bool> OpenLocalFileAsync(string filePath);
    }
}
