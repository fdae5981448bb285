/*
 * SQLite row in REPORT_ATTACHMENT that pairs a report, through its Guid in the GUID column, with a
 * server path. Rows get an auto-incremented key.
 */
using SQLite;
using PelnoRio.Core.Models.Storage;
using System;

namespace PelnoRio.Core.Models.Reports
{
    [MvvmCross.Preserve(AllMembers = true)]
    [Table("REPORT_ATTACHMENT")]
    public class ReportAttachmentModel : SQLiteModelBase
    {
        [Column("_id")]
        [AutoIncrement, PrimaryKey]
        public long RowId { get; set; }

        [Column("GUID")]
        public Guid ReportGuid { get; set; }

        [Column("SERVER_PATH")]
        public string RemotePath { get; set; }
    }
}
