/*
 * One recorded GPS point with position, bearing, accuracy and speed; ids are long and TimeStamp is
 * a nullable DateTime.
 */
using System;

namespace BrilaTix.ApiServices.Models.Response
{
    public class TrackPointResponse
    {
        public long AppId;

        public DateTime? TimeStamp;
        public long Sequence;

        public double Altitude;
        public double Latitude;
        public double Longitude;
        public double Bearing;
        public double GpsAccuracy;
        public double Speed;
    }
}
