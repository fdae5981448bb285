/*
 * Maps a tracker map payload: a status code and message around one PositionDataMobileModel, which
 * holds arrays of construction sites, icons, map views, markers, marker group names and status
 * icons. Construction sites nest polygons of latitude and longitude points, along with the
 * trackers on each site. Markers extend TrackerCurrentPositionModel, so each marker carries every
 * position field of that type plus its own display data. Icons and status icons share IconModel,
 * and marker info and run colours are small nested objects.
 */
namespace PelnoRio.Core.Models.API.Tracker
{
    using System;
    using MvvmCross;
    using Newtonsoft.Json;

    [Preserve(AllMembers = true)]
    public class PositionDataMobileResponseModel
    {
        [JsonProperty("StatusCode")]
        public int StatusCode { get; set; }

        [JsonProperty("StatusMessage")]
        public string StatusMessage { get; set; }

        /// <summary>
        /// Stays null when the key is missing or null, and then none of the nested arrays are
        /// available.
        /// </summary>
        [JsonProperty("PositionDataMobile")]
        public PositionDataMobileModel PositionDataMobile { get; set; }

        [Preserve(AllMembers = true)]
        public class PolygonPointModel
        {
            [JsonProperty("Latitude")]
            public double Latitude { get; set; }

            [JsonProperty("Longitude")]
            public double Longitude { get; set; }
        }

        [Preserve(AllMembers = true)]
        public class PolygonModel
        {
            [JsonProperty("ID")]
            public Guid Id { get; set; }

            /// <summary>
            /// The points keep their JSON order; nothing in this type closes the ring or checks the
            /// point count.
            /// </summary>
            [JsonProperty("Points")]
            public PolygonPointModel[] Points { get; set; }
        }

        [Preserve(AllMembers = true)]
        public class TrackersOnConstructionSiteModel
        {
            [JsonProperty("Bezeichnung")]
            public string Bezeichnung { get; set; }

            [JsonProperty("ID_Tracker")]
            public Guid IdTracker { get; set; }

            [JsonProperty("INR")]
            public string Inr { get; set; }

            /// <summary>
            /// Kept as raw text; no date parsing happens here, so its format is whatever the JSON
            /// holds.
            /// </summary>
            [JsonProperty("LastRefresh")]
            public string LastRefresh { get; set; }

            [JsonProperty("Status")]
            public int Status { get; set; }
        }

        [Preserve(AllMembers = true)]
        public class ConstructionSiteModel
        {
            [JsonProperty("AuftrNr")]
            public string AuftrNr { get; set; }

            [JsonProperty("Bezeichnung")]
            public string Bezeichnung { get; set; }

            [JsonProperty("Domain")]
            public string Domain { get; set; }

            [JsonProperty("GuidPro")]
            public Guid GuidPro { get; set; }

            /// <summary>
            /// A string here, while PolygonModel.Id and the tracker ids are Guid values, so a
            /// GUID-shaped value under this key stays text.
            /// </summary>
            [JsonProperty("ID")]
            public string ID { get; set; }

            [JsonProperty("KundenNr")]
            public string KundenNr { get; set; }

            [JsonProperty("NichtVerrechnen")]
            public bool NichtVerrechnen { get; set; }

            [JsonProperty("Polygons")]
            public PolygonModel[] Polygons { get; set; }

            [JsonProperty("Priority")]
            public int Priority { get; set; }

            [JsonProperty("TrackersOnConstructionSite")]
            public TrackersOnConstructionSiteModel[] TrackersOnConstructionSite { get; set; }
        }

        /// <summary>
        /// Serves both the icons and statusicons arrays, so both lists share the id, img, sort and
        /// text shape.
        /// </summary>
        [Preserve(AllMembers = true)]
        public class IconModel
        {
            [JsonProperty("id")]
            public int Id { get; set; }

            [JsonProperty("img")]
            public string Image { get; set; }

            [JsonProperty("sort")]
            public int Sort { get; set; }

            [JsonProperty("text")]
            public string Text { get; set; }
        }

        [Preserve(AllMembers = true)]
        public class MapViewModel
        {
            [JsonProperty("Bezeichnung")]
            public string Bezeichnung { get; set; }

            [JsonProperty("Domain")]
            public string Domain { get; set; }

            [JsonProperty("ID")]
            public string Id { get; set; }

            [JsonProperty("KundenNr")]
            public string KundenNr { get; set; }

            [JsonProperty("Latitude")]
            public double Latitude { get; set; }

            [JsonProperty("Longitude")]
            public double Longitude { get; set; }

            [JsonProperty("Zoom")]
            public int Zoom { get; set; }
        }

        [Preserve(AllMembers = true)]
        public class ColorModel
        {
            /// <summary>
            /// The channels bind from the single-letter keys B, G and R into short values; a
            /// missing key leaves that channel at 0.
            /// </summary>
            [JsonProperty("B")]
            public short Blue { get; set; }

            [JsonProperty("G")]
            public short Green { get; set; }

            [JsonProperty("R")]
            public short Red { get; set; }
        }

        [Preserve(AllMembers = true)]
        public class MarkerInfoModel
        {
            [JsonProperty("content")]
            public string Content { get; set; }

            [JsonProperty("title")]
            public string Title { get; set; }
        }

        /// <summary>
        /// Inheriting TrackerCurrentPositionModel makes each marker object also bind the position
        /// keys of that class, such as Latitude, Longitude, Status and ID_Tracker, in addition to
        /// the keys below.
        /// </summary>
        [Preserve(AllMembers = true)]
        public class MarkerModel: TrackerCurrentPositionResponseModel.TrackerCurrentPositionModel
        {
            /// <summary>
            /// A double, while the inherited RunTime is an int.
            /// </summary>
            [JsonProperty("RunTimeTotal")]
            public double RunTimeTotal { get; set; }

            [JsonProperty("Bezeichnung")]
            public string Bezeichnung { get; set; }

            [JsonProperty("GPSSystemName")]
            public string GPSSystemName { get; set; }

            [JsonProperty("Gruppe")]
            public string Gruppe { get; set; }

            [JsonProperty("INR")]
            public string Inr { get; set; }

            [JsonProperty("InfoText")]
            public string InfoText { get; set; }

            /// <summary>
            /// Run1Color, Run2Color and Run3Color are separate ColorModel objects, each null when
            /// its key is missing.
            /// </summary>
            [JsonProperty("Run1Color")]
            public ColorModel Run1Color { get; set; }

            [JsonProperty("Run2Color")]
            public ColorModel Run2Color { get; set; }

            [JsonProperty("Run3Color")]
            public ColorModel Run3Color { get; set; }

            [JsonProperty("SerialNumber")]
            public string SerialNumber { get; set; }

            [JsonProperty("Stamm")]
            public string Stamm { get; set; }

            [JsonProperty("iconID")]
            public int IconId { get; set; }

            /// <summary>
            /// The info key nests a MarkerInfoModel with a title and content, and is null when
            /// absent.
            /// </summary>
            [JsonProperty("info")]
            public MarkerInfoModel Info { get; set; }

            [JsonProperty("Fahrzeug")]
            public bool IsVehicle { get; set; }
        }

        [Preserve(AllMembers = true)]
        public class PositionDataMobileModel
        {
            [JsonProperty("constructionsites")]
            public ConstructionSiteModel[] ConstructionSites { get; set; }

            [JsonProperty("icons")]
            public IconModel[] Icons { get; set; }

            [JsonProperty("mapviews")]
            public MapViewModel[] MapViews { get; set; }

            [JsonProperty("markers")]
            public MarkerModel[] Markers { get; set; }

            /// <summary>
            /// markersgruppen is a plain string array, unlike the object arrays beside it.
            /// </summary>
            [JsonProperty("markersgruppen")]
            public string[] MarkersGroup { get; set; }

            [JsonProperty("statusicons")]
            public IconModel[] StatusIcons { get; set; }
        }
    }
}
