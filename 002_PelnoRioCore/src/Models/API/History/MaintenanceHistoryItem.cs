using System;
using System.Diagnostics.CodeAnalysis;
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.History
{
    /// <summary>
    /// One past maintenance of a machine as the server returns it. It has no key of its own.
    /// </summary>
    [Preserve(AllMembers = true)]
    [SuppressMessage("Microsoft.Performance", "CA1812", Justification = "Used in code.")]
    public class MaintenanceHistoryItem
    {
        /// <summary>
        /// Date maintenance.
        /// </summary>
        [JsonProperty("DATUM")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Work description.
        /// </summary>
        [JsonProperty("TAETIGKEIT")]
        public string Activity { get; set; }

        /// <summary>
        /// Other notes.
        /// </summary>
        [JsonProperty("LARGETEXTTEXT1")]
        public string Text { get; set; }

        /// <summary>
        /// Maintenance interval.
        /// </summary>
        [JsonProperty("INTERVAL")]
        public string Interval { get; set; }

        /// <summary>
        /// Counter reading KM.
        /// </summary>
        [JsonProperty("KM")]
        public int Km { get; set; }

        /// <summary>
        /// Counter reading hour meter.
        /// </summary>
        [JsonProperty("STD")]
        public int Hours { get; set; }
    }
}
