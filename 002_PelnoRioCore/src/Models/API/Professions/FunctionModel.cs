/*
 * Maps one JSON record whose upper-case keys differ from the property names, so each JsonProperty
 * attribute carries the binding and renaming a property leaves the wire format unchanged.
 */
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.Professions
{
    [Preserve(AllMembers = true)]
    public class FunctionModel
    {
        [JsonProperty("NR")]
        public string Nr { get; set; }

        [JsonProperty("BEZ")]
        public string Bez { get; set; }

        [JsonProperty("EH")]
        public string Eh { get; set; }

        /// <summary>
        /// Read as decimal, so the digits of a JSON number are kept exactly; a missing key leaves
        /// 0.
        /// </summary>
        [JsonProperty("PREIS")]
        public decimal Preis { get; set; }

        [JsonProperty("LIEFERANT")]
        public string LiefErant { get; set; }

        [JsonProperty("LIEFNR")]
        public string LiefNr { get; set; }

        [JsonProperty("LIEF_ART_N")]
        public string LiefArtN { get; set; }
        [JsonProperty("KAR")]
        public string Kar { get; set; }

        [JsonProperty("GKAR")]
        public string GKar { get; set; }

        [JsonProperty("KST")]
        public string Kst { get; set; }

        [JsonProperty("GATTUNG")]
        public string Gattung { get; set; }
    }
}
