/*
 * Deserialized machine record whose properties map to the server's JSON field names, plus
 * extensions for comparing machines and choosing an index group character for them. Equality looks
 * only at Rowid, so two instances with different texts but the same Rowid count as the same
 * machine. The group comes from Text first, then from Inr, and falls back to '#'.
 */
using System.Diagnostics.CodeAnalysis;
using MvvmCross;
using Newtonsoft.Json;
using PelnoRio.Core.Helpers;

namespace PelnoRio.Core.Models.API.Machines
{
    [Preserve(AllMembers = true)]
    [SuppressMessage("Microsoft.Performance", "CA1812", Justification = "Used in code.")]
    public class MachineModel
    {
        [JsonProperty("ANLAGE_NR")]
        public long AnlageNr { get; set; }

        [JsonProperty("INR")]
        public string Inr { get; set; }

        [JsonProperty("TEXT")]
        public string Text { get; set; }

        [JsonProperty("BEST_KST")]
        public long BestKst { get; set; }

        [JsonProperty("BAUJAHR")]
        public long Baujahr { get; set; }

        [JsonProperty("TEXT01")]
        public string Text01 { get; set; }

        [JsonProperty("TEXT02")]
        public string Text02 { get; set; }

        [JsonProperty("TEXT03")]
        public string Text03 { get; set; }

        [JsonProperty("TEXT04")]
        public string Text04 { get; set; }

        [JsonProperty("ND")]
        public long Nd { get; set; }

        [JsonProperty("ROWID")]
        public long Rowid { get; set; }

        [JsonProperty("STUFE1")]
        public string Level1 { get; set; }

        [JsonProperty("STUFE2")]
        public string Level2 { get; set; }

        [JsonProperty("STUFE3")]
        public string Level3 { get; set; }

        [JsonProperty("STUFE4")]
        public string Level4 { get; set; }

        [JsonProperty("STUFE5")]
        public string Level5 { get; set; }
    }

    [Preserve(AllMembers = true)]
    public static class MachineModelExtension
    {
        /// <summary>
        /// Dereferences both arguments directly, so a null self or other throws
        /// NullReferenceException.
        /// </summary>
        public static bool IsMachineEqual(this MachineModel self, MachineModel other)
            => self.Rowid == other.Rowid;

        /// <summary>
        /// The string GetCharacterGroup yields a nullable char, and a null result hands over to the
        /// next source; ToString on the string Inr returns that same string.
        /// </summary>
        public static char GetCharacterGroup(this MachineModel self)
            => self.Text.GetCharacterGroup() ?? self.Inr.ToString().GetCharacterGroup() ?? '#';
    }
}
