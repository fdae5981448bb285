/*
 * Maps an activity with a numeric id, its text and a checklist flag.
 */
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.Reports
{
    [Preserve(AllMembers = true)]
    public class ReportActivityModel
    {
        /// <summary>
        /// As a const, its value is copied into each caller at compile time.
        /// </summary>
        public const string Various = "Diverses";

        [JsonProperty("NR")]
        public long Id { get; set; }

        [JsonProperty("TAETIGKEIT")]
        public string Activity { get; set; }

        [JsonProperty("CHECKLISTE")]
        public bool WithChecklists { get; set; }
    }
}
