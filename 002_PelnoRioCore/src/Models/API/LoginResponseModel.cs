/*
 * Maps a JSON response body: a success flag and result text at the top level, plus a nested
 * DataModel with user fields, two service URIs, a GUID array and a list of DomainModel entries.
 * Preserve(AllMembers = true) on each class keeps the members that Json.NET reaches only through
 * reflection from being removed by the linker.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public class LoginResponseModel
    {
        [JsonProperty("data")]
        public DataModel Data { get; set; }

        [JsonProperty("result")]
        public string Result { get; set; }

        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }

        [Preserve(AllMembers = true)]
        public class DataModel
        {
            [JsonProperty("adrNr")]
            public int AdrNr { get; set; }

            /// <summary>
            /// The key holds an array of GUIDs, not a single one; a missing key leaves the property
            /// null.
            /// </summary>
            [JsonProperty("guid")]
            public Guid[] Guid { get; set; }

            [JsonProperty("seldenorRestServiceURI")]
            public string SeldenorRestServiceURI { get; set; }

            [JsonProperty("dblibWebSrvcURI")]
            public string DblibWebSrvcURI { get; set; }

            [JsonProperty("username")]
            public string Username { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("prename")]
            public string Prename { get; set; }

            [JsonProperty("seldenorUserUsername")]
            public string SeldenorUserUsername { get; set; }

            [JsonProperty("seldenorUserPassword")]
            public string SeldenorUserPassword { get; set; }

            /// <summary>
            /// Each domain is an object with a name field rather than a bare string; a missing key
            /// leaves the list null.
            /// </summary>
            [JsonProperty("domains")]
            public IList<DomainModel> Domains { get; set; }
        }

        [Preserve(AllMembers = true)]
        public class DomainModel
        {
            [JsonProperty("name")]
            public string Name { get; set; }
        }
    }
}
