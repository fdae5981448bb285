/*
 * Base for the SQLite row types. It adds columns that tag each row with a user id and a domain.
 */
using SQLite;

namespace PelnoRio.Core.Models.Storage
{
    [MvvmCross.Preserve(AllMembers = true)]
    public abstract class SQLiteModelBase
    {
        [Column("SELDENOR_USER_ID")]
        public string SeldenorUserId { get; set; }

        [Column("SELDENOR_DOMAIN")]
        public string SeldenorDomain { get; set; }
    }
}
