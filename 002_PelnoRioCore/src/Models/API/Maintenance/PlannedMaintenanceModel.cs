using System;
using System.Diagnostics.CodeAnalysis;
using MvvmCross;
using Newtonsoft.Json;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models.Reports;

namespace PelnoRio.Core.Models.API.Maintenance
{
    /// <summary>
    /// Server DTO for one planned maintenance. Keys and field names are kept as the server sends
    /// them; the Preserve attribute keeps members the linker would otherwise strip, since only
    /// Json.NET touches them by reflection.
    /// </summary>
    [Preserve(AllMembers = true)]
    [SuppressMessage("Microsoft.Performance", "CA1812", Justification = "Used in code.")]
    public class PlannedMaintenanceModel
    {
        /// <summary>
        /// Machine ID.
        /// </summary>
        [JsonProperty("INR")]
        public string InvNo { get; set; }

        /// <summary>
        /// Machine description.
        /// </summary>
        [JsonProperty("BEZ")]
        public string Bez { get; set; }

        /// <summary>
        /// Construction site.
        /// </summary>
        [JsonProperty("BST")]
        public string Bst { get; set; }

        /// <summary>
        /// Work description.
        /// </summary>
        [JsonProperty("ARBEIT")]
        public string Work { get; set; }

        /// <summary>
        /// KM or working hours.
        /// </summary>
        [JsonProperty("ZAEHLERSTAND")]
        public int CountReading { get; set; }

        /// <summary>
        /// Maintenance interval.
        /// </summary>
        [JsonProperty("INTERVAL")]
        public string Interval { get; set; }

        /// <summary>
        /// Date of next maintenance.
        /// </summary>
        [JsonProperty("DATUM", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime Date { get; set; }

        /// <summary>
        /// Duration of maintenance (minutes).
        /// </summary>
        [JsonProperty("DAUER")]
        public int Duration { get; set; }

        /// <summary>
        /// Omitted or null values leave this at zero.
        /// </summary>
        [JsonProperty("FAELLIGIN", NullValueHandling = NullValueHandling.Ignore)]
        public int FaelligIn { get; set; }

        /// <summary>
        /// Omitted or null values leave this at zero.
        /// </summary>
        [JsonProperty("FAELLIGSEIT", NullValueHandling = NullValueHandling.Ignore)]
        public int FaelligSeit { get; set; }

        /// <summary>
        /// True if “Next Maintenance” is not active (overdue or otherwise arbitrarily selected).
        /// </summary>
        [JsonProperty("DOC")]
        public bool Doc { get; set; }

        /// <summary>
        /// First date of intervals (e.g. “every 2 months”).
        /// </summary>
        [JsonProperty("DATUMVON", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime DateFrom { get; set; }

        /// <summary>
        /// Second (last) date of intervals (e.g. “every 2 months”).
        /// </summary>
        [JsonProperty("DATUMBIS", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime DateTo { get; set; }

        /// <summary>
        /// Status of the maintenance. Either empty or text containing the value of <see cref="ReportStatus.InWork"/>
        /// or <see cref="ReportStatus.NotPerformed"/>.
        /// </summary>
        /// <seealso cref="ReportStatusExtensions.GetApiValueString(ReportStatus)" />
        [JsonProperty("STATUS")]
        public string Status { get; set; }

        /// <summary>
        /// Mapped from the server key unchanged; the code puts no rule on it.
        /// </summary>
        [JsonProperty("SUCHNAME")]
        public string SearchName { get; set; }

        /// <summary>
        /// Unique primary key of this maintenance.
        /// </summary>
        [JsonProperty("GUID")]
        public Guid Guid { get; set; }
    }

    /// <summary>
    /// Identity, grouping, status and display-date helpers for planned maintenances.
    /// </summary>
    [Preserve(AllMembers = true)]
    public static class PlannedMaintenanceModelExtensions
    {
        /// <summary>
        /// Compares by Guid alone, so two copies with different field values still count as the
        /// same maintenance. Throws if either side is null.
        /// </summary>
        public static bool IsMaintenanceEqual(this PlannedMaintenanceModel self, PlannedMaintenanceModel other)
            => self.Guid == other.Guid;

        /// <summary>
        /// Groups by the first usable character of Bez, then of InvNo, and '#' when neither gives
        /// one.
        /// </summary>
        public static char GetCharacterGroup(this PlannedMaintenanceModel self)
            => self.Bez.GetCharacterGroup() ?? self.InvNo.ToString().GetCharacterGroup() ?? '#';

        /// <summary>
        /// Whether the maintenance status is Planned or InWork (i.e. the maintenance report is still being worked on).
        /// </summary>
        public static bool IsActive(this PlannedMaintenanceModel self)
            => self.Status == ReportStatus.InWork.GetApiValueString()
            || self.Status == ReportStatus.Planned.GetApiValueString();

        /// <summary>
        /// Whether the maintenance status is Non-Performed or Done (i.e. the work report has been closed).
        /// </summary>
        public static bool IsNotActive(this PlannedMaintenanceModel self)
            => self.Status == ReportStatus.Done.GetApiValueString()
            || self.Status == ReportStatus.NotPerformed.GetApiValueString();

        /// <summary>
        /// When DATUM was absent, Date stays at DateTime.MinValue and DateFrom is shown in its
        /// place. DateFrom may also be MinValue if both were missing.
        /// </summary>
        public static DateTime GetDisplayedDate(this PlannedMaintenanceModel self)
            => self.Date == DateTime.MinValue ? self.DateFrom : self.Date;
    }
}
