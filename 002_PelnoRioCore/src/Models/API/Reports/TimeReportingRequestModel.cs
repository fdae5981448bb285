/*
 * One time line inside ReportSubmitRequestModel.Zeit, with its start and end held as TimeSpan
 * values and sent through SimplifiedTimeSpanConverter.
 */
using System;
using MvvmCross;
using Newtonsoft.Json;
using PelnoRio.Core.Helpers;

namespace PelnoRio.Core.Models.API.Reports
{
    [Preserve(AllMembers = true)]
    public class TimeReportingRequestModel
    {
        [JsonProperty("INRPERS")]
        public string InrPers { get; set; }

        [JsonProperty("LSTA")]
        public long Lsta { get; set; }

        [JsonProperty("LSTA_GROUP")]
        public long LstaGroup { get; set; }

        [JsonProperty("ZEIT_VON")]
        [JsonConverter(typeof(SimplifiedTimeSpanConverter), "hh\\:mm")]
        public TimeSpan ZeitVon { get; set; }

        [JsonProperty("ZEIT_BIS")]
        [JsonConverter(typeof(SimplifiedTimeSpanConverter), "hh\\:mm")]
        public TimeSpan ZeitBis { get; set; }

        [JsonProperty("MENGE")]
        public decimal Menge { get; set; }
    }
}
