/*
 * Holds a KundenNr and Domain pair set once in the constructor and exposed as get-only properties;
 * PositionDataModelUrlModel extends it.
 */
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.Tracker
{
    [Preserve(AllMembers = true)]
    public class TrackerCurrentPositionUriModel
    {
        [JsonProperty("KundenNr")]
        public string KundenNr { get; }

        [JsonProperty("Domain")]
        public string Domain { get; }

        public TrackerCurrentPositionUriModel(string kundenNr, string domain)
        {
            KundenNr = kundenNr;
            Domain = domain;
        }
    }
}
