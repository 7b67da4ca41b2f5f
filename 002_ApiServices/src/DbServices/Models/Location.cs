/*
 * Location is the abstract base for GPS points. It holds coordinates plus optional altitude,
 * bearing, accuracy and speed, all opted into JSON. Every DistanceTo overload ends in the same
 * haversine calculation and returns metres.
 */
using BrilaTix.Enums;
using BrilaTix.Helpers;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Numerics;

namespace BrilaTix.DbServices.Models
{
    public abstract class Location
    {
        [JsonProperty]
        public double? Altitude { get; set; }

        [JsonProperty]
        public double Latitude { get; set; }

        [JsonProperty]
        public double Longitude { get; set; }

        [JsonProperty]
        public double? Bearing { get; set; }
        [JsonProperty]
        public double? GpsAccuracy { get; set; }
        [JsonProperty]
        public double? Speed { get; set; }

        public double DistanceTo(double latitude, double longitude)
        {
            // The argument order does not change the result, because the haversine formula is
            // symmetric in its two points.
            return DistanceToHaversine(latitude, longitude, Latitude, Longitude);
        }

        public double DistanceTo(Location location)
        {
            return this.DistanceToHaversine(location);
        }

        public static double DistanceTo(Location from, Location to)
        {
            return from.DistanceTo(to);
        }

        #region Distance private method

        private double DistanceToHaversine(Location location)
        {
            return DistanceToHaversine(location.Latitude, location.Longitude, Latitude, Longitude);
        }

        private static double DistanceToHaversine(double lat1, double lon1, double lat2, double lon2)
        {

            // This is the mean earth radius in km, so d is in km and is scaled to metres at the
            // end; one degree of latitude, for example, gives about 111,195 m.
            int R = 6371; // Radius of the earth in km
            double dLat = ToRadians(lat2 - lat1);
            double dLon = ToRadians(lon2 - lon1);
            double a =
                Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                Math.Sin(dLon / 2) * Math.Sin(dLon / 2) *
                Math.Cos(ToRadians(lat1)) * Math.Cos(ToRadians(lat2));
            // Math.Min caps sqrt(a) at 1, so floating-point error cannot push Asin outside its
            // domain and return NaN.
            double c = 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
            double d = R * c;
            return d * 1000; // Distance in m
        }

        private static double ToRadians(double degrees)
        {
            return (Math.PI / 180) * degrees;
        }


        #endregion Distance private method
    }
}
