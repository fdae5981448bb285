/*
 * Stores one time entry in TIME_RECORDING and adds rules for checking, measuring and comparing
 * entries. From and To are nullable times. An entry counts as complete only when both are set, it
 * has a wage type title and To is after From. WageTypeGroup "5" marks a pause: GetWorkingDuration
 * counts a pause as zero hours, while GetDisplayedDuration still measures it.
 */
using System;
using SQLite;
using PelnoRio.Core.Models.Storage;

namespace PelnoRio.Core.Models.Reports
{
    [MvvmCross.Preserve(AllMembers = true)]
    [Table("TIME_RECORDING")]
    public class TimeReportingModel : SQLiteModelBase
    {
        [Column("_id")]
        [AutoIncrement, PrimaryKey]
        public long RowId { get; set; }

        [Column("EMPLOYEE_DETAIL_ID")]
        public long EmployeeDetailId { get; set; }

        [Column("FROM")]
        public TimeSpan? From { get; set; }
        
        [Column("TO")]
        public TimeSpan? To { get; set; }

        [Column("WAGE_TYPE")]
        public long WageType { get; set; }

        [Column("WAGE_TYPE_TITLE")]
        public string WageTypeTitle { get; set; }

        [Column("WAGE_TYPE_GROUP")]
        public string WageTypeGroup { get; set; }
    }

    [MvvmCross.Preserve(AllMembers = true)]
    public static class TimeReportingModelExtensions
    {
        public static bool IsCompleted(this TimeReportingModel self)
        {
            return self.To.HasValue && self.From.HasValue && !string.IsNullOrEmpty(self.WageTypeTitle) && self.To > self.From;
        }

        public static bool IsPause(this TimeReportingModel self) => self.WageTypeGroup == "5";

        /// <summary>
        /// Gets the working duration covered by the model. So if it contains a pause, 0 will
        /// be returned. 
        /// </summary>
        public static decimal GetWorkingDuration(this TimeReportingModel self)
        {
            if (self.IsPause()) {
                return 0;
            }

            return self.GetDisplayedDuration();
        }

        /// <summary>
        /// Gets the duration, the time model really covers, ignoring the fact if the
        /// time model represents normal working time or a pause. 
        /// </summary>
        public static decimal GetDisplayedDuration(this TimeReportingModel self)
        {
            // A zero wage type, a missing bound or an inverted span each give zero. Otherwise the
            // result is the span in hours; for example, From 08:00 to 10:30 gives 2.5.
            if (self.WageType == 0)
                return decimal.Zero;

            if (!self.From.HasValue || !self.To.HasValue)
                return decimal.Zero;

            if (self.To < self.From)
                return decimal.Zero;

            return Convert.ToDecimal((self.To.Value - self.From.Value).TotalHours);
        }

        /// <summary>
        /// An entry without both bounds, a null other, or an other without both bounds never
        /// overlaps.
        /// </summary>
        public static bool IsOverlapping(this TimeReportingModel self, TimeReportingModel other)
        {
            if (!self.From.HasValue || !self.To.HasValue)
                return false;

            if (other == null)
                return false;

            if (!other.From.HasValue || !other.To.HasValue)
                return false;

            // Spans that only touch do not overlap. For example, 08:00–10:00 and 10:00–12:00 fail
            // every strict comparison and are not identical, so the result is false. Identical
            // spans are caught by the last clause.
            return
                /* XXXXX****** */ (self.To > other.From && self.To < other.To) ||
                /* ******XXXXX */ (other.To > self.From && other.To < self.To) ||
                /* **XXXXXX** */ (self.From > other.From && self.From < other.To) ||
                /* **XXXXXX** */ (other.From > self.From && other.From < self.To) ||
                /* **XXXXXXXX */ (self.From < other.From && self.To > other.To) ||
                /* XXXXXXXXXX */ (other.From < self.From && other.To > self.To) ||
                /* **XXXXXX** */ (self.From == other.From && self.To == other.To);
        }
    }
}
