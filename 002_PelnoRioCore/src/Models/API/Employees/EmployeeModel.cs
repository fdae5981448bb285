using System.Diagnostics.CodeAnalysis;
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.Employees
{
    /// <summary>
    /// Server DTO for one employee. JSON keys keep the server's names.
    /// </summary>
    [Preserve(AllMembers = true)]
    [SuppressMessage("Microsoft.Performance", "CA1812", Justification = "Used in code.")]
    public class EmployeeModel
    {
        [JsonProperty("INR")]
        public string Inr { get; set; }

        [JsonProperty("SUCH_NAME")]
        public string SuchName { get; set; }

        /// <summary>
        /// Decimal, so the server may send a fractional number here.
        /// </summary>
        [JsonProperty("PERS_LANS")]
        public decimal PersLans { get; set; }

        /// <summary>
        /// KAR, KST and KAR_GS are numeric and default to 0 when absent.
        /// </summary>
        [JsonProperty("KAR")]
        public long Kar { get; set; }

        [JsonProperty("KST")]
        public long Kst { get; set; }

        [JsonProperty("KAR_GS")]
        public long KarGs { get; set; }

        [JsonProperty("PERS_NAME")]
        public string PersName { get; set; }

        [JsonProperty("PERS_VNAME")]
        public string PersVName { get; set; }

        [JsonProperty("PERS_INIZ")]
        public string PersIniz { get; set; }

        [JsonProperty("PERS_BERUF")]
        public string PersBeruf { get; set; }

        [JsonProperty("LSTA_DIR")]
        public long LstaDir { get; set; }

        [JsonProperty("REG_HPOS")]
        public string RegHPos { get; set; }

        [JsonProperty("REG_UPOS")]
        public string RegUPos { get; set; }

        /// <summary>
        /// Carried as a string, like Inr, and not parsed.
        /// </summary>
        [JsonProperty("INRFUNK")]
        public string InrFunk { get; set; }

        /// <summary>
        /// Flags that indicate whether KST_BST times can be used in this mobile app.
        /// </summary>
        /// <remarks>
        /// The reason for this flag is that users from customers that use Seldenor’s Depot module
        /// will not be allowed to choose Construction Site employee work hours.
        /// </remarks>
        [JsonProperty("NO_BSTTIME")]
        public bool IsDirectConstructionTime { get; set; }
    }
}
