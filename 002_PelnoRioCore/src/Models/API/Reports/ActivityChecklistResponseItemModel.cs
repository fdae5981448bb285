/*
 * Maps a checklist entry's group and text under upper-case keys, without the checked flag that the
 * request item carries.
 */
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.Reports
{
    [Preserve(AllMembers = true)]
    public class ActivityChecklistResponseItemModel
    {
        [JsonProperty("GRUPPE")]
        public string Group { get; set; }

        [JsonProperty("TEXT")]
        public string Text { get; set; }
    }
}
