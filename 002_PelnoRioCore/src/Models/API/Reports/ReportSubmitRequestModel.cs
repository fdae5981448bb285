/*
 * Builds the report submission body: header fields, two decimal readings and two GUIDs, plus lists
 * of MaterialSubmitRequestModel, PersonalSubmitRequestModel, TimeReportingRequestModel and
 * ActivityChecklistRequestItemModel entries. DATUM and the nested times go through converters from
 * PelnoRio.Core.Helpers instead of Json.NET's default formats.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using Newtonsoft.Json;
using PelnoRio.Core.Helpers;

namespace PelnoRio.Core.Models.API.Reports
{
    [Preserve(AllMembers = true)]
    public class ReportSubmitRequestModel
    {
        [JsonProperty("INR")]
        public string Inr { get; set; }

        /// <summary>
        /// Json.NET passes "dd.MM.yyyy" to the DateFormatConverter constructor, so that converter,
        /// not the default ISO date handling, decides how DATUM is written.
        /// </summary>
        [JsonProperty("DATUM")]
        [JsonConverter(typeof(DateFormatConverter), "dd.MM.yyyy")]
        public DateTime Date { get; set; }

        [JsonProperty("Status")]
        public string Status { get; set; }

        [JsonProperty("TEXT")]
        public string Text { get; set; }

        [JsonProperty("TAETIGKEIT")]
        public string Activity { get; set; }

        [JsonProperty("ZAEHLERSTAND_KM")]
        public decimal ZaehlerstandKm { get; set; }

        [JsonProperty("ZAEHLERSTAND_H")]
        public decimal ZaehlerstandH { get; set; }

        [JsonProperty("ORT")]
        public string Place { get; set; }

        [JsonProperty("BST")]
        public long ConstructionSite { get; set; }

        [JsonProperty("GUID")]
        public Guid Guid { get; set; }

        [JsonProperty("GUID2")]
        public Guid Guid2 { get; set; }

        /// <summary>
        /// No NullValueHandling is set, so a null list is written as JSON null and an empty list as
        /// [].
        /// </summary>
        [JsonProperty("Materials")]
        public IList<MaterialSubmitRequestModel> Materials { get; set; }

        [JsonProperty("Personal")]
        public IList<PersonalSubmitRequestModel> Personal { get; set; }

        [JsonProperty("Zeit")]
        public IList<TimeReportingRequestModel> Zeit { get; set; }

        [JsonProperty("Checkliste")]
        public IList<ActivityChecklistRequestItemModel> Checklist { get; set; }
    }
}
