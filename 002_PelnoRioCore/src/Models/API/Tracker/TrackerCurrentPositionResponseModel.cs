/*
 * Maps a status code and message plus a list of tracker positions. Each
 * TrackerCurrentPositionModel carries coordinates, time as raw text, battery level, speed, status,
 * alarm flags, and three Run values with their Active flags. MarkerModel in the position data
 * response inherits all of these properties.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.Tracker
{
    [Preserve(AllMembers = true)]
    public class TrackerCurrentPositionResponseModel
    {
        [JsonProperty("StatusCode")]
        public int StatusCode { get; set; }

        [JsonProperty("StatusMessage")]
        public string StatusMessage { get; set; }

        [JsonProperty("PositionDataList")]
        public IList<TrackerCurrentPositionModel> PositionDataList { get; set; }

        [Preserve(AllMembers = true)]
        public class TrackerCurrentPositionModel
        {
            [JsonProperty("ID_ConstructionSite")]
            public string IdConstructionSite { get; set; }

            [JsonProperty("Latitude")]
            public double Latitude { get; set; }

            [JsonProperty("Longitude")]
            public double Longitude { get; set; }

            /// <summary>
            /// Kept as text; this type does no parsing or time zone handling.
            /// </summary>
            [JsonProperty("Time")]
            public string Time { get; set; }

            /// <summary>
            /// NullValueHandling.Ignore makes Json.NET skip a JSON null instead of failing to put
            /// null into a double, so BatteryPower stays 0 when the value is null or omitted.
            /// </summary>
            [JsonProperty("BatteryPower", NullValueHandling = NullValueHandling.Ignore)]
            public double BatteryPower { get; set; }

            /// <summary>
            /// Typed object[], so Json.NET fills each element untyped: JSON objects become JObject,
            /// and primitives become plain values such as long, double, string or bool.
            /// </summary>
            [JsonProperty("ConstructionSitesList")]
            public object[] ConstructionSitesList { get; set; }

            /// <summary>
            /// ID and ID_Tracker are two separate GUIDs, while ID_ConstructionSite and
            /// ConstructionSite are strings.
            /// </summary>
            [JsonProperty("ID")]
            public Guid Id { get; set; }

            [JsonProperty("IsCurrentPosition")]
            public bool IsCurrentPosition { get; set; }

            [JsonProperty("IsDriveway")]
            public bool IsDriveway { get; set; }

            [JsonProperty("RunTime")]
            public int RunTime { get; set; }

            [JsonProperty("Speed")]
            public int Speed { get; set; }

            [JsonProperty("Status")]
            public int Status { get; set; }

            [JsonProperty("AlarmOutsideWorkingPolygon")]
            public bool AlarmOutsideWorkingPolygon { get; set; }

            [JsonProperty("AlarmWorkTime")]
            public bool AlarmWorkTime { get; set; }

            [JsonProperty("ConstructionSite")]
            public string ConstructionSite { get; set; }

            [JsonProperty("ID_Tracker")]
            public Guid IdTracker { get; set; }

            [JsonProperty("Run1")]
            public double Run1 { get; set; }

            [JsonProperty("Run1Active")]
            public bool Run1Active { get; set; }

            [JsonProperty("Run2")]
            public double Run2 { get; set; }

            [JsonProperty("Run2Active")]
            public bool Run2Active { get; set; }

            [JsonProperty("Run3")]
            public double Run3 { get; set; }

            [JsonProperty("Run3Active")]
            public bool Run3Active { get; set; }
        }
    }
}
