/*
 * One checklist entry inside ReportSubmitRequestModel.Checklist, with group, text and checked
 * state under keys cased differently from ActivityChecklistResponseItemModel.
 */
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.Reports
{
    [Preserve(AllMembers = true)]
    public class ActivityChecklistRequestItemModel
    {
        [JsonProperty("Gruppe")]
        public string Group { get; set; }

        [JsonProperty("Text")]
        public string Text { get; set; }

        [JsonProperty("Checked")]
        public bool IsChecked { get; set; }
    }
}
