/*
 * One personnel line inside ReportSubmitRequestModel.Personal. LSTA_GROUP is a string here but a
 * long in TimeReportingRequestModel, so a value taken from one type must be converted before it
 * can be set on the other.
 */
using System;
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.Reports
{
    [Preserve(AllMembers = true)]
    public class PersonalSubmitRequestModel
    {
        [JsonProperty("INRPERS")]
        public string InrPers { get; set; }

        [JsonProperty("INRFUNK")]
        public string InrFunk { get; set; }

        [JsonProperty("STD")]
        public decimal Std { get; set; }

        [JsonProperty("GUID")]
        public Guid Guid { get; set; }

        [JsonProperty("LSTA")]
        public long Lsta { get; set; }

        [JsonProperty("LSTA_GROUP")]
        public string LstaGroup { get; set; }
    }
}
