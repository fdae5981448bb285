/*
 * SQLite row in CHECKLIST holding one grouped text item of a report. It is linked to its report by
 * the report's Guid in REPORT_GUID, and rows get an auto-incremented key.
 */
using SQLite;
using PelnoRio.Core.Models.Storage;
using System;

namespace PelnoRio.Core.Models.Reports
{
    [MvvmCross.Preserve(AllMembers = true)]
    [Table("CHECKLIST")]
    public class ActivityChecklistItemModel : SQLiteModelBase
    {
        [Column("_id")]
        [AutoIncrement, PrimaryKey]
        public long RowId { get; set; }

        [Column("REPORT_GUID")]
        public Guid ReportGuid { get; set; }

        [Column("GROUP")]
        public string Group { get; set; }

        [Column("TEXT")]
        public string Text { get; set; }
    }
}
