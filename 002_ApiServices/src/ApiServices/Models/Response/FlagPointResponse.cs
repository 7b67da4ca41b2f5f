/*
 * Describes a flagged point: position, bearing, accuracy, speed and distance from start, with
 * TimeStamp kept as a string.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class FlagPointResponse
    {
        public bool Status;
        public double DistanceFromStart;
        public int AppId;

        public string TimeStamp;
        public int Sequence;

        public double Altitude;
        public double Latitude;
        public double Longitude;
        public double Bearing;
        public double GpsAccuracy;
        public double Speed;
    }
}
