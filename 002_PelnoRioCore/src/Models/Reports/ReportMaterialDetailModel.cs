/*
 * SQLite row in DETAIL_MATERIAL for one material line of a report, linked through the report's
 * Guid in the GUID column. MENGE and PREIS are kept as decimals, and rows get an auto-incremented
 * key plus the user columns of the base class.
 */
using SQLite;
using PelnoRio.Core.Models.Storage;
using System;

namespace PelnoRio.Core.Models.Reports
{
    [MvvmCross.Preserve(AllMembers = true)]
    [Table("DETAIL_MATERIAL")]
    public class ReportMaterialDetailModel : SQLiteModelBase
    {
        [Column("_id")]
        [AutoIncrement, PrimaryKey]
        public long RowId { get; set; }

        [Column("INR")]
        public string Inr { get; set; }

        [Column("BEZ")]
        public string Bez { get; set; }

        [Column("ME")]
        public string Me { get; set; }

        [Column("MENGE")]
        public decimal Menge { get; set; }

        [Column("PREIS")]
        public decimal Preis { get; set; }

        [Column("KAR")]
        public string Kar { get; set; }

        [Column("GKAR")]
        public string GKar { get; set; }

        [Column("KST")]
        public string Kst { get; set; }

        [Column("GUID")]
        public Guid ReportGuid { get; set; }
    }
}
