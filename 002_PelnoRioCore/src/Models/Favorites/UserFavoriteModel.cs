/*
 * SQLite row in USER_FAVORITES that marks one record, given by its type and id, as a favorite.
 * Rows get an auto-incremented key.
 */
using SQLite;
using PelnoRio.Core.Models.Storage;

namespace PelnoRio.Core.Models.Favorites
{
    [MvvmCross.Preserve(AllMembers = true)]
    [Table("USER_FAVORITES")]
    public class UserFavoriteModel : SQLiteModelBase
    {
        [Column("_id")]
        [AutoIncrement, PrimaryKey]
        public long RowId { get; set; }

        [Column("RECORD_TYPE")]
        public FavoriteRecordType RecordType { get; set; }

        [Column("RECORD_ID")]
        public string RecordId { get; set; }
    }
}
