/*
 * Defines the shape of one flagged GPS point sent to the API and a wrapper that turns stored flag
 * locations into an array of them. The wrapper converts each location once, when it is
 * constructed, and Flags() hands back that same array.
 */
using System;
using System.Collections.Generic;
using BrilaTix.DbServices.Models;
using BrilaTix.Helpers;
using Newtonsoft.Json;

namespace BrilaTix.ApiServices.Models.Request
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class FlagPointRequest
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

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class FlagPointModelArray
    {
        private FlagPointRequest[] _flags;

        public FlagPointRequest[] Flags()
        {
            return _flags;
        }

        /// <summary>
        /// Each FlagLocation is passed through TrackHelper.Convert, and the list order is kept, so
        /// the nth location becomes the nth request. A null list throws here.
        /// </summary>
        public FlagPointModelArray(List<FlagLocation> flags)
        {
            _flags = flags.ConvertAll<FlagPointRequest>(f => TrackHelper.Convert(f)).ToArray();
        }
    }
}
