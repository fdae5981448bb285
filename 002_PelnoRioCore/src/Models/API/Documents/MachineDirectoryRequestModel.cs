using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.Documents
{
    /// <summary>
    /// Represents a request for the directory of a machine.
    /// </summary>
    [Preserve(AllMembers = true)]
    [SuppressMessage("Microsoft.Performance", "CA1812", Justification = "Used in code.")]
    public class MachineDirectoryRequestModel
    {
        /// <summary>
        /// The key of the directory dictionary for files or folders inside the root directory (e.g. files or folders
        /// within the machine <c>Urdok</c> folder).
        /// </summary>
        [JsonProperty("INR")]
        public string ID { get; set; }
     
    }

    /// <summary>
    /// Represents a filesystem directory.
    /// </summary>
    [Preserve(AllMembers = true)]
    [SuppressMessage("Microsoft.Performance", "CA1812", Justification = "Used in code.")]
    public class WerkstattDirectoryModel
    {
        /// <summary>
        /// Only files directly in this directory (not in any deeper sub-directories).
        /// </summary>
        [JsonProperty("files")]
        public IList<string> Files { get; set; }

        /// <summary>
        /// Dictionary of sub-directories (only one level deep).
        /// </summary>
        /// <remarks>
        /// May be <c>null</c> if omitted by the server.
        /// </remarks>
        [JsonProperty("dirs")]
        public IDictionary<string, WerkstattDirectoryModel> Directories { get; set; }
    }

    /// <summary>
    /// Represents the download of a file.
    /// </summary>
    [Preserve(AllMembers = true)]
    [SuppressMessage("Microsoft.Performance", "CA1812", Justification = "Used in code.")]
    public class WerkstattFileModel
    {
        /// <summary>
        /// File content as a single string, not raw bytes, despite the key's name.
        /// </summary>
        [JsonProperty("ByteArray")]
        public string ByteArray { get; set; }
    }

    /// <summary>
    /// Represents an image upload.
    /// </summary>
    [Preserve(AllMembers = true)]
    [SuppressMessage("Microsoft.Performance", "CA1812", Justification = "Used in code.")]
    public class WerkstattImageRequestModel
    {
        /// <summary>
        /// Several images can go in one upload request.
        /// </summary>
        [JsonProperty("Images")]
        public IList<WerkstattImageModel> Images { get; set; }

    }

    /// <summary>
    /// One image in an upload. Its content travels as Base64 text alongside a file name.
    /// </summary>
    [Preserve(AllMembers = true)]
    [SuppressMessage("Microsoft.Performance", "CA1812", Justification = "Used in code.")]
    public class WerkstattImageModel
    {
        /// <summary>
        /// ID of work report or machine, for which the picture is added. ID is optional only when image is linked
        /// to the machine.
        /// </summary>
        [JsonProperty("INR")]
        public string InvNo { get; set; }
        /// <summary>
        /// Name under which the server stores the image.
        /// </summary>
        [JsonProperty("FileName")]
        public string FileName { get; set; }
        /// <summary>
        /// Base64 text of the image bytes.
        /// </summary>
        [JsonProperty("ImageBase64")]
        public string Base64 { get; set; }
    }

    /// <summary>
    /// Server answer to an image upload. Successful is the flag to test, and Msg and MsgID describe
    /// the outcome.
    /// </summary>
    [Preserve(AllMembers = true)]
    [SuppressMessage("Microsoft.Performance", "CA1812", Justification = "Used in code.")]
    public class WerkstattImageResponseModel
    {
        /// <summary>
        /// Text from the server. It may be empty on success.
        /// </summary>
        [JsonProperty("Msg")]
        public string Message { get; set; }

        /// <summary>
        /// Server message code. Zero when absent.
        /// </summary>
        [JsonProperty("MsgID")]
        public int MessageId { get; set; }

        /// <summary>
        /// False when absent from the JSON.
        /// </summary>
        [JsonProperty("Successful")]
        public bool Successful { get; set; }
    }
}
