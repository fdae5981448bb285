/*
 * Declares asynchronous access to files under a local storage root: building file paths, listing
 * files and folders, and deleting one file or a whole named storage folder.
 * LocalFileStorageAdapter implements it and maps each LocalStorageDirectory value to a folder name
 * through GetDirectoryName.
 */
using MvvmCross;
using System.IO;
using System.Threading.Tasks;

namespace PelnoRio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface ILocalFileStorageAdapter
    {
        Task<string> GetLocalFilePathAsync(string fileName);

        Task<string> GetLocalFilePathAsync(LocalStorageDirectory directory, params string[] pathElements);

        Task<FileInfo[]> GetFilesAsync(LocalStorageDirectory directory, params string[] pathElements);

        Task<DirectoryInfo[]> GetDirectoriesAsync(LocalStorageDirectory directory, params string[] pathElements);

        Task DeleteAsync(string filePath);

        Task DeleteAsync(LocalStorageDirectory directory);

        string GetDirectoryName(LocalStorageDirectory directory);
    }
}
