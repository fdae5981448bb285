/*
 * Extends the KundenNr and Domain pair of TrackerCurrentPositionUriModel with a ShowStatusIcons
 * flag and a Usergroup, all set once through the constructor and exposed as get-only properties.
 */
using MvvmCross;
using Newtonsoft.Json;

namespace PelnoRio.Core.Models.API.Tracker
{
    [Preserve(AllMembers = true)]
    public class PositionDataModelUrlModel : TrackerCurrentPositionUriModel
    {
        [JsonProperty("ShowStatusIcons")]
        public bool ShowStatusIcons { get; }

        [JsonProperty("Usergroup")]
        public string Usergroup { get; }

        public PositionDataModelUrlModel(string kundenNr, string domain, bool showStatusIcons, string usergroup) : base(kundenNr, domain)
        {
            ShowStatusIcons = showStatusIcons;
            Usergroup = usergroup;
        }
    }
}
