/*
 * Maps logical storage locations to paths under one root folder and does synchronous file-system
 * work, wrapping each result in an already completed Task. Every method that takes a
 * LocalStorageDirectory builds its path from the root and the folder name from GetDirectoryName,
 * most of them through CombinePath, which also appends optional extra elements. Only
 * LocalStorageDirectory.Downloads is mapped; any other value makes GetDirectoryName throw
 * ArgumentException, which every directory-based method passes on. The root is set once in a
 * constructor and never changes afterwards.
 */
using MvvmCross;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PelnoRio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public class LocalFileStorageAdapter : ILocalFileStorageAdapter
    {
        /// <summary>
        /// Base folder for every path built here; assigned only in a constructor.
        /// </summary>
        private string RootDirectory { get; }

        public LocalFileStorageAdapter()
        {
            // Uses the personal folder, and the Create option asks the runtime to create it if it
            // does not exist yet.
            RootDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
        }

        public LocalFileStorageAdapter(string rootDirectory)
        {
            // The given root is stored unchanged; a relative root keeps every built path relative
            // to the process working directory.
            RootDirectory = rootDirectory;
        }

        /// <summary>
        /// Joins root, storage folder name and extra elements, e.g. root "/data", Downloads and
        /// ["a", null, "b.pdf"] give "/data/Downloads/a/b.pdf" because null elements are dropped.
        /// </summary>
        private string CombinePath(LocalStorageDirectory directory, string[] pathElements)
        {
            // A null params array only arrives through an explicit null argument; it yields just
            // the storage folder path.
            if (pathElements == null)
            {
                return Path.Combine(RootDirectory, GetDirectoryName(directory));
            }

            // Capacity covers the root, the folder name and every extra element.
            var pathElementsList = new List<string>(2 + pathElements.Length)
            {
                RootDirectory,
                GetDirectoryName(directory)
            };

            // Null entries are filtered out because Path.Combine throws ArgumentNullException on a
            // null part.
            pathElementsList.AddRange(pathElements.Where(pe => pe != null));

            return Path.Combine(pathElementsList.ToArray());
        }

        /// <summary>
        /// Joins the name straight onto the root, with no storage folder and no directory creation.
        /// </summary>
        public Task<string> GetLocalFilePathAsync(string fileName)
        {
            return Task.FromResult(Path.Combine(RootDirectory, fileName));
        }

        /// <summary>
        /// Returns the combined path after ensuring its parent folder exists, so the caller can
        /// create the file at once.
        /// </summary>
        public Task<string> GetLocalFilePathAsync(LocalStorageDirectory directory, params string[] pathElements)
        {
            var filePath = CombinePath(directory, pathElements);

            // Create all directories if they don't exist
            var directoryInfo = Directory.GetParent(filePath);

            // GetParent gives the folder holding filePath, e.g. "/data/Downloads/a" for
            // "/data/Downloads/a/b.pdf", and Create also makes missing ancestors; with no extra
            // elements the path is the storage folder itself, so only its parent, the root, is
            // ensured.
            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }

            return Task.FromResult(filePath);
        }

        /// <summary>
        /// Lists only files directly inside the combined folder, not in subfolders; a missing
        /// folder gives an empty array instead of an exception.
        /// </summary>
        public Task<FileInfo[]> GetFilesAsync(LocalStorageDirectory directory, params string[] pathElements)
        {
            var resultDirectoryInfo = new DirectoryInfo(CombinePath(directory, pathElements));

            if (!resultDirectoryInfo.Exists)
            {
                return Task.FromResult(new FileInfo[] { });
            }

            return Task.FromResult(resultDirectoryInfo.GetFiles());
        }

        /// <summary>
        /// Same as GetFilesAsync but for immediate subfolders; a missing folder gives an empty
        /// array.
        /// </summary>
        public Task<DirectoryInfo[]> GetDirectoriesAsync(LocalStorageDirectory directory, params string[] pathElements)
        {
            var resultDirectoryInfo = new DirectoryInfo(CombinePath(directory, pathElements));

            if (!resultDirectoryInfo.Exists)
            {
                return Task.FromResult(new DirectoryInfo[] { });
            }

            return Task.FromResult(resultDirectoryInfo.GetDirectories());
        }

        /// <summary>
        /// The path is used as given, not joined to the root; a file that does not exist is
        /// ignored.
        /// </summary>
        public Task DeleteAsync(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Removes the whole storage folder with all its contents; a folder that does not exist is
        /// ignored.
        /// </summary>
        public Task DeleteAsync(LocalStorageDirectory directory)
        {
            // Equals CombinePath with no extra elements.
            var directoryPath = Path.Combine(RootDirectory, GetDirectoryName(directory));

            if (!Directory.Exists(directoryPath))
            {
                return Task.CompletedTask;
            }

            // The true flag deletes files and subfolders recursively; without it a non-empty
            // folder would make Delete throw IOException.
            Directory.Delete(directoryPath, true);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Sole mapping from enum value to on-disk folder name; a new enum member needs a case here
        /// or every method that receives it throws.
        /// </summary>
        public string GetDirectoryName(LocalStorageDirectory directory)
        {
            switch (directory)
            {
                case LocalStorageDirectory.Downloads: return "Downloads";
                default:
                throw new ArgumentException($"Directory \"{directory}\" is not supported");
            }
        }
    }
}
