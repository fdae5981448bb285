/*
 * Maps an API version reply and derives two read-only views of the version text, which Json.NET
 * skips.
 */
using MvvmCross;
using Newtonsoft.Json;
using System;

namespace PelnoRio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public class MySeldenorRestApiVersionResponse
    {
        [JsonProperty("Build")]
        public string Build { get; set; }

        [JsonProperty("Version")]
        public string VersionString { get; set; }

        [JsonIgnore]
        public bool IsDevelopVersion => VersionString == "Develop-Version";

        /// <summary>
        /// Recomputed on each read and null unless Version.TryParse succeeds: "2.3.1" gives 2.3.1,
        /// while "Develop-Version" or "5" give null.
        /// </summary>
        [JsonIgnore]
        public Version Version => Version.TryParse(VersionString, out Version version) ? version : null;
    }
}
