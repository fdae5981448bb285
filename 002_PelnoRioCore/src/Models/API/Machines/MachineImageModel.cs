/*
 * JSON models for requesting machine images by a list of INRs and getting back INR and image
 * string pairs, with each property mapped to the server's field name through JsonProperty.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.Machines
{
    [Preserve(AllMembers = true)]
    [SuppressMessage("Microsoft.Performance", "CA1812", Justification = "Used in code.")]
    public class MachineImageModel
    {
        [JsonProperty("INR")]
        public string Inr { get; set; }

        [JsonProperty("InventarImage")]
        public string InventarImage { get; set; }
    }

    [Preserve(AllMembers = true)]
    [SuppressMessage("Microsoft.Performance", "CA1812", Justification = "Used in code.")]
    public class MachineImageRequestModel
    {
        [JsonProperty("INRs")]
        public string[] IDs { get; set; }
    }

    [Preserve(AllMembers = true)]
    [SuppressMessage("Microsoft.Performance", "CA1812", Justification = "Used in code.")]
    public class MachineImageResponseModel
    {
        /// <summary>
        /// Nothing initializes this list, so it stays null after deserialization if the server
        /// omits Images.
        /// </summary>
        [JsonProperty("Images")]
        public IList<MachineImageModel> Images { get; set; }
    }
}
