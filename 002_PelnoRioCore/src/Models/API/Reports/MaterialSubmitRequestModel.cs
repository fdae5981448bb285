/*
 * One material line inside ReportSubmitRequestModel.Materials, with a string INR, a decimal MENGE
 * and a GUID, each under an upper-case key.
 */
using System;
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.Reports
{
    [Preserve(AllMembers = true)]
    public class MaterialSubmitRequestModel
    {
        [JsonProperty("INR")]
        public string Inr { get; set; }

        [JsonProperty("MENGE")]
        public decimal Menge { get; set; }

        [JsonProperty("GUID")]
        public Guid Guid { get; set; }
    }
}
