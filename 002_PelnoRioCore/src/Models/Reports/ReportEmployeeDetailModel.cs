/*
 * Stores one staff line of a report in DETAIL_PERSONAL and turns it into the request model used to
 * submit it. LstaGroup decides what kind of line a row is: null for profession data, "2" for an
 * absence, and "3" or "4" for an expense. CreateSubmitRequestModel uses that kind to choose which
 * of the row's two field sets, the row's own Lsta values or the person's, goes into the request.
 */
using SQLite;
using PelnoRio.Core.Models.API.Reports;
using PelnoRio.Core.Models.Storage;
using System;

namespace PelnoRio.Core.Models.Reports
{
    [MvvmCross.Preserve(AllMembers = true)]
    [Table("DETAIL_PERSONAL")]
    public class ReportEmployeeDetailModel : SQLiteModelBase
    {
        [Column("_id")]
        [AutoIncrement, PrimaryKey]
        public long RowId { get; set; }

        [Column("INRPERS")]
        public string InrPers { get; set; }

        [Column("BEZPERS")]
        public string BezPers { get; set; }

        [Column("LSTAPERS")]
        public long LstaPers { get; set; }

        [Column("ANSPERS")]
        public decimal AnsPers { get; set; }

        [Column("KARPERS")]
        public long KarPers { get; set; }

        [Column("GKARPERS")]
        public long GKarPers { get; set; }

        [Column("KSTPERS")]
        public long KstPers { get; set; }

        [Column("INRFUNK")]
        public string InrFunk { get; set; }

        [Column("BEZFUNK")]
        public string BezFunk { get; set; }

        [Column("ANSFUNK")]
        public decimal AnsFunk { get; set; }

        [Column("KARFUNK")]
        public string KarFunk { get; set; }

        [Column("GKARFUNK")]
        public string GKarFunk { get; set; }

        [Column("KSTFUNK")]
        public string KstFunk { get; set; }

        [Column("ME")]
        public string Me { get; set; }

        [Column("STD")]
        public decimal Std { get; set; }

        [Column("GUID")]
        public Guid ReportGuid { get; set; }

        [Column("LSTA")]
        public long Lsta { get; set; }
        
        [Column("LSTA_GROUP")]
        public string LstaGroup { get; set; }

        [Column("LSTA_BEZ")]
        public string LstaBez { get; set; }
    }

    [MvvmCross.Preserve(AllMembers = true)]
    public static class ReportEmployeeDetailModelExtensions
    {
        /// <summary>
        /// Only null counts here. An empty string is neither profession data nor an absence or
        /// expense.
        /// </summary>
        public static bool IsProfessionData(this ReportEmployeeDetailModel self) => self.LstaGroup == null;

        public static bool IsAbsence(this ReportEmployeeDetailModel self) => self.LstaGroup == "2";

        public static bool IsExpense(this ReportEmployeeDetailModel self) => self.LstaGroup == "3"
                                                                          || self.LstaGroup == "4";

        public static PersonalSubmitRequestModel CreateSubmitRequestModel(this ReportEmployeeDetailModel self, Guid reportDataGuid)
        {
            // Person, hours and the given Guid are copied for every kind of line. The Guid comes
            // from the caller, not from the row's ReportGuid.
            var result = new PersonalSubmitRequestModel
            {
                InrPers = self.InrPers,
                Std = self.Std,
                Guid = reportDataGuid
            };

            // Absences and expenses send an empty function and the row's own Lsta and group.
            // Everything else goes out as group "1" with the person's LstaPers, and that includes
            // groups other than null, 2, 3 and 4. For example, a row with LstaGroup "7" is sent as
            // group "1".
            if (self.IsAbsence() || self.IsExpense()) {
                result.InrFunk = string.Empty;
                result.Lsta = self.Lsta;
                result.LstaGroup = self.LstaGroup;
            } else {
                result.InrFunk = self.InrFunk;
                result.Lsta = self.LstaPers;
                result.LstaGroup = "1";
            }

            return result;
        }
    }
}
