using MvvmCross;

namespace PelnoRio.Core.Models.Favorites
{
    /// <summary>
    /// Kind of record a favorite points to; stored as int in USER_FAVORITES.
    /// </summary>
    [Preserve(AllMembers = true)]
    public enum FavoriteRecordType
    {
        ConstructionSite = 0,
        Employee = 1,
        Profession = 2,
        Machine = 3,
        WageType = 4,
        ReportActivity = 5
    }
}
