/*
 * Holds the data for one tracker entry: icon bytes, display strings, a geographic position and
 * identifiers. All its members are plain auto-properties without change notification, so values
 * assigned later are not announced to bindings.
 */
using System;
using MvvmCross;
using PelnoRio.Core.Models;

namespace PelnoRio.Core.ViewModels.Trackers
{
	[Preserve (AllMembers = true)]
	public class TrackerItemViewModel : ViewModelBase
	{
        public TrackerItemViewModel() : base(null, null)
        {
        }

        public byte[] MarkerIcon { get; set; }
        public byte[] StatusIcon { get; set; }

        public string Group { get; set; }
        public string Time { get; set; }
        public string Name { get; set; }
        public GeoPosition Position { get; set; }
        public string Inr { get; set; }
        public string Description { get; set; }
        public string Updated { get; set; }
        public string Status { get; set; }
        public string ConstructionSite { get; set; }
        public string SerialNumber { get; set; }
        public string System { get; set; }
        public Guid Id { get; set; }
        public Guid TrackerId { get; set; }
        public bool IsVehicle { get; set; }
    }
}
