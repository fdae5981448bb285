/*
 * Immutable latitude/longitude pair with value equality: Equals, the == and != operators and
 * GetHashCode all compare or combine both coordinates, and Empty supplies the position 0,0.
 */
using System;
using System.Collections.Generic;
using MvvmCross;

namespace PelnoRio.Core.Models
{
    [Preserve(AllMembers = true)]
    public struct GeoPosition
    {
        private readonly double _latitude;
        private readonly double _longitude;

        public double Latitude => _latitude;

        public double Longitude => _longitude;

        public GeoPosition(double latitude, double longitude)
        {
            _latitude = latitude;
            _longitude = longitude;
        }

        public override bool Equals(object obj)
        {
            // Uses double.Equals rather than ==, so two NaN coordinates count as equal. A boxed
            // value of any other type is simply not equal.
            return obj is GeoPosition position
                   && EqualityComparer<double>.Default.Equals(_latitude, position.Latitude)
                   && EqualityComparer<double>.Default.Equals(_longitude, position.Longitude);
        }

        public override int GetHashCode()
        {
            var hashCode = 568732665;
            // Multiply-then-add mixes the coordinates in order, so swapping latitude and longitude
            // usually changes the hash.
            hashCode = (hashCode * -1521134295) + _latitude.GetHashCode();
            hashCode = (hashCode * -1521134295) + _longitude.GetHashCode();
            return hashCode;
        }

        public static GeoPosition Empty
        {
            get
            {
                // A real point at 0,0 compares equal to Empty.
                return new GeoPosition(0, 0);
            }
        }

        public static bool operator ==(GeoPosition c1, GeoPosition c2)
        {
            return c1.Equals(c2);
        }

        public static bool operator !=(GeoPosition c1, GeoPosition c2)
        {
            return !c1.Equals(c2);
        }
    }
}
