/*
 * Request shapes for uploading track points. A point carries its app id, time text, sequence
 * number, position, bearing, speed and GPS accuracy. A wrapper builds the point array from stored
 * track locations through TrackHelper.Convert.
 */
using System;
using System.Collections.Generic;
using BrilaTix.DbServices.Models;
using BrilaTix.Helpers;
using Newtonsoft.Json;

namespace BrilaTix.ApiServices.Models.Request
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TrackPointRequest
    {
        public long AppId;

        public string TimeStamp;
        public long Sequence;

        public double Altitude;
        public double Latitude;
        public double Longitude;
        public double Bearing;
        public double GpsAccuracy;
        public double Speed;
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TrackPointModelArray
    {
        private TrackPointRequest[] _trackPoints;

        public TrackPointRequest[] TrackPoints()
        {
            return _trackPoints;
        }

        public TrackPointModelArray(List<TrackLocation> trackLocations)
        {
            // ConvertAll keeps list order, so the points follow the stored locations, and a null
            // list throws.
            _trackPoints = trackLocations.ConvertAll<TrackPointRequest>(l => TrackHelper.Convert(l)).ToArray();
        }
    }
}
