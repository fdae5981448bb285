using System.Diagnostics.CodeAnalysis;
using System.IO;
using MvvmCross;

namespace PelnoRio.Core.Models.API.Documents
{
    /// <summary>
    /// Contains constants and helper methods for dealing with document paths used by the server.
    /// </summary>
    [Preserve(AllMembers = true)]
    [SuppressMessage("Microsoft.Performance", "CA1812", Justification = "Used in code.")]
    public static class WerkstattPath
    {
        /// <summary>
        /// The server uses backslash paths regardless of the device platform.
        /// </summary>
        public const char PathSeparator = '\\';

        /// <summary>
        /// Name of the folder that holds report documents on the server.
        /// </summary>
        public const string ReportDirectoryName = "Rapport";

        /// <summary>
        /// Gets just the file name part of the specified path, including its extension.
        /// </summary>
        /// <param name="path">The path to get the filename from.</param>
        /// <remarks>
        /// Works for both Unix and Windows paths on any platform.
        /// </remarks>
        public static string GetFileName(string path) {
            // A null path is returned unchanged as null.
            if (path != null) {
                // Scans from the end so that only the last separator counts.
                int length = path.Length;
                // The decrement in the condition makes i run from length-1 down to 0.
                for (int i = length; --i >= 0;) {
                    // Checks both platform separators, the volume separator and the server
                    // backslash, so "C:\a\b.pdf" and "a/b.pdf" both give the trailing name.
                    char ch = path[i];
                    if (ch == Path.DirectorySeparatorChar
                        || ch == Path.AltDirectorySeparatorChar
                        || ch == Path.VolumeSeparatorChar
                        || ch == PathSeparator) {
                        // A trailing separator gives an empty string, e.g. "dir\\" gives "".
                        return path.Substring(i + 1, length - i - 1);
                    }
                }
            }
            // With no separator, the whole path is already the file name.
            return path;
        }

        /// <summary>
        /// Gets just the file name part of the specified path, without extension.
        /// </summary>
        /// <param name="path">The path to get the filename base from.</param>
        /// <remarks>
        /// Works for both Unix and Windows paths on any platform.
        /// </remarks>
        public static string GetFileNameWithoutExtension(string path) {
            // Strips directories first, so a dot in a folder name never counts as an extension.
            path = GetFileName(path);
            if (path != null) {
                int lengthBeforeLastDot;
                // Only the last dot counts: "a.tar.gz" gives "a.tar", and ".hidden" gives "".
                if ((lengthBeforeLastDot = path.LastIndexOf('.')) == -1) {
                    return path;
                }

                return path.Substring(0, lengthBeforeLastDot);
            }
            return null;
        }
    }
}
