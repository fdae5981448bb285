/*
 * Stores a report in the SERVICE table, keyed by its Guid. Helpers compare reports and map a
 * ReportStatus both to display text and to the string used for the API. Report identity is the
 * Guid alone. IsActive and IsNotActive split the four named statuses into two pairs. Both status
 * mappings cover the same four values and throw NotSupportedException for any other.
 */
using SQLite;
using PelnoRio.Core.Models.Storage;
using System;
using PelnoRio.Core.Localization;

namespace PelnoRio.Core.Models.Reports
{
    [MvvmCross.Preserve(AllMembers = true)]
    [Table("SERVICE")]
    public class ReportModel : SQLiteModelBase
    {
        [Column("INR")]
        public string MachineInvNo { get; set; }

        [Column("BEZ_INVENTARSTAMM")]
        public string MachineText { get; set; }

        [Column("DATUM")]
        public DateTime Date { get; set; }

        [Column("TAETIGKEIT")]
        public string Activity { get; set; }

        [Column("TAETIGKEIT_NR")]
        public long ActivityId { get; set; }

        [Column("TEXT")]
        public string Text { get; set; }

        [Column("ORT")]
        public string Place { get; set; }

        [Column("BST")]
        public long ConstructionSite { get; set; }

        [Column("BST_DESCR")]
        public string ConstructionSiteDescription { get; set; }

        /// <summary>
        /// Unlike the other report tables there is no auto-incremented row id: the Guid is the
        /// primary key, so two reports with the same Guid cannot both be inserted.
        /// </summary>
        [Column("GUID")]
        [PrimaryKey]
        public Guid Guid { get; set; }

        [Column("ABGEGEBEN")]
        public bool IsTransmitted { get; set; }

        [Column("STATUS")]
        public ReportStatus Status { get; set; }

        [Column("ZAHELERSTAND_H")]
        public decimal ValueH { get; set; }

        [Column("ZAHELERSTAND_KM")]
        public decimal ValueKm { get; set; }

        [Column("GUID_2")]
        public Guid MaintenanceGuid { get; set; }
    }

    [MvvmCross.Preserve(AllMembers = true)]
    public static class ReportModelExtensions
    {
        /// <summary>
        /// Compares only the Guids, so other fields may differ. A null that throws
        /// NullReferenceException.
        /// </summary>
        public static bool IsReportEqual(this ReportModel self, ReportModel that) => self.Guid == that.Guid;

        /// <summary>
        /// A status value outside the four named ones makes both IsActive and IsNotActive return
        /// false.
        /// </summary>
        public static bool IsActive(this ReportModel self) => self.Status == ReportStatus.InWork || self.Status == ReportStatus.Planned;

        public static bool IsNotActive(this ReportModel self) => self.Status == ReportStatus.Done || self.Status == ReportStatus.NotPerformed;
    }

    [MvvmCross.Preserve(AllMembers = true)]
    public static class ReportStatusExtensions
    {
        /// <summary>
        /// Looks the text up in the given resources, using the name of the matching AppStrings
        /// member as the key.
        /// </summary>
        public static string GetDisplayedString(this ReportStatus self, LocalizedResources resources)
        {
            switch(self) {
                case ReportStatus.Done:
                    return resources[nameof(AppStrings.ReportItemViewModelStatusDone)];
                case ReportStatus.Planned:
                    return resources[nameof(AppStrings.ReportItemViewModelStatusPlanned)];
                case ReportStatus.InWork:
                    return resources[nameof(AppStrings.ReportItemViewModelStatusInWork)];
                case ReportStatus.NotPerformed:
                    return resources[nameof(AppStrings.ReportItemViewModelStatusNotPerformed)];
                default:
                    throw new NotSupportedException($"{self} is not supported");
            }
            
        }

        /// <summary>
        /// Unlike GetDisplayedString, these values are fixed literals that do not depend on the
        /// resources.
        /// </summary>
        public static string GetApiValueString(this ReportStatus self)
        {
            switch(self) {
                case ReportStatus.Done:
                    return "Erledigt";
                case ReportStatus.Planned:
                    return "Geplant";
                case ReportStatus.InWork:
                    return "Ausführung";
                case ReportStatus.NotPerformed:
                    return "Nicht ausgeführt";
                default:
                    throw new NotSupportedException($"{self} is not supported");
            }
            
        }
    }
}
