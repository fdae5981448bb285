/*
 * Maps one flag from the JSON key HasBstTime onto HasConstructionTime.
 */
namespace PelnoRio.Core.Models.API
{
    using MvvmCross;
    using Newtonsoft.Json;

    [Preserve(AllMembers = true)]
    public class WerkstattSettingsResponseModel
    {
        [JsonProperty("HasBstTime")]
        public bool HasConstructionTime { get; set; }
    }
}
