/*
 * Maps an LSTA record with a title and a group; extension methods classify the record by its
 * Group.
 */
namespace PelnoRio.Core.Models.API.TimeReporting
{
    using MvvmCross;
    using Newtonsoft.Json;

    [Preserve(AllMembers = true)]
    public class WageTypeResponseModel
    {
        [JsonProperty("LSTA")]
        public long Lsta { get; set; }

        [JsonProperty("LSTA_BEZ")]
        public string Title { get; set; }

        [JsonProperty("GRUPPE")]
        public string Group { get; set; }
    }

    /// <summary>
    /// Each test is ordinal string equality on Group against disjoint values (5, then 2, then 3 or
    /// 4), so at most one returns true; a null Group or a variant such as " 5" makes all three
    /// false.
    /// </summary>
    [Preserve(AllMembers = true)]
    public static class WageTypeResponseModelExtensions
    {
        public static bool IsPause(this WageTypeResponseModel self)
        {
            return self.Group == "5";
        }

        public static bool IsAbsences(this WageTypeResponseModel self)
        {
            return self.Group == "2";
        }

        public static bool IsExpenses(this WageTypeResponseModel self)
        {
            return self.Group == "3" || self.Group == "4";
        }
    }
}
