/*
 * Maps a JSON record with a description text and an AUFTR_NR held as a 64-bit long.
 */
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.Projects
{
    [Preserve(AllMembers = true)]
    public class ProjectModel
    {
        [JsonProperty("AUFTR_NR")]
        public long OrderNo { get; set; }

        [JsonProperty("PRJDESCR")]
        public string Description { get; set; }
    }
}
