/*
 * FlagLocation is a flag on a track: a Location carrying a row id, track id, sequence, found
 * status and a distance from the start in metres. Its timestamp is held as UTC and exposed to JSON
 * as a local time under the key TimeStamp. The ParseStatus overloads convert the status to and
 * from strings and booleans.
 */
using BrilaTix.Helpers;
using Newtonsoft.Json;
using System;

namespace BrilaTix.DbServices.Models
{
    public class FlagLocation : Location
    {
        /* Consts table definition - used in sql statements */
        public const string TABLE_NAME = "TRACKFLAG";

        public const string COLUMN_NAME_ID = "ID";
        public const string COLUMN_NAME_TRACKID = "TRACKID";
        public const string COLUMN_NAME_SEQUENCE = "SEQUENCE";
        public const string COLUMN_NAME_STATUS = "FLAGSTATUS";
        [Obsolete]
        public const string COLUMN_NAME_TIMESTAMP = "TIMESTAMP";
        public const string COLUMN_NAME_TIMESTAMP_UTC = "TIMESTAMP_UTC";
        public const string COLUMN_NAME_ALTITUDE = "ALTITUDE";
        public const string COLUMN_NAME_LATITUDE = "LATITUDE";
        public const string COLUMN_NAME_LONGITUDE = "LONGITUDE";
        public const string COLUMN_NAME_DISTANCE_FLAG = "DISTANCE_FLAG";

        public const string TABLE = TABLE_NAME, TRACKID = COLUMN_NAME_TRACKID, FLAGSTATUS = COLUMN_NAME_STATUS;

        /// <summary>
        /// JSON reads and writes this local view. The setter marks the incoming value as Local
        /// before converting it, so a value of any Kind is taken as local time.
        /// </summary>
        [JsonProperty("TimeStamp")]
        public DateTime TimeStampLocal { 
            get { 
                return DateHelper.CUtcToLocal(TimeStampUtc); 
            }
            set {
                DateTime dateLocal = DateTime.SpecifyKind(value, DateTimeKind.Local);
                TimeStampUtc = DateHelper.CLocalToUtc(dateLocal);
            }
        }
        
        /// <summary>
        /// Kept out of JSON so the timestamp is serialized only once, through TimeStampLocal.
        /// </summary>
        [JsonIgnore]
        public DateTime TimeStampUtc { get; set; }

        public enum eFlagStatus
        {
            NotFound,
            Found,
            Undefined
        }
       
        public long Id;         /* Row ID */
        public long TrackId;    /* global Track Id */
        public long Sequence;   /* Current Flag Seq */
        public eFlagStatus Status; /* 1 = Found, 0 = Not found */
        /// <summary>
        /// Private, but Json.NET serializes it because of [JsonProperty], so the distance survives
        /// a JSON round trip while in code only the constructors can set it.
        /// </summary>
        [JsonProperty]
        private double _distanceFromStart; /* Distance from Start in meter */

        public double GetDistanceFromStart()
        {
            return _distanceFromStart;
        }

        public FlagLocation() { }

        /// <summary>
        /// Stamps the flag with the current UTC time; Status keeps its default, NotFound.
        /// </summary>
        public FlagLocation(double distanceFromStart)
            : this(DateTime.UtcNow, distanceFromStart)
        {

        }

        public FlagLocation(DateTime timeStampUtc, double distanceFromStart)
        {
            TimeStampUtc = timeStampUtc;
            _distanceFromStart = distanceFromStart;
        }

        public bool IsFound()
        {
            return Status == eFlagStatus.Found;
        }

        /// <summary>
        /// Any status other than Found, including Undefined, becomes Found.
        /// </summary>
        public void ToggleStatus()
        {
            if (IsFound())
                Status = eFlagStatus.NotFound;
            else
                Status = eFlagStatus.Found;
        }

        /// <summary>
        /// Undefined is written as "NOT_FOUND", the same as NotFound.
        /// </summary>
        public static string ParseStatus(eFlagStatus status)
        {
            return status == eFlagStatus.Found ? "FOUND" : "NOT_FOUND";
        }

        public static eFlagStatus ParseStatus(string status)
        {
            // Only "NOT_FOUND", in any case, gives NotFound. Every other string, even an empty
            // one, gives Found, so Undefined is never produced here.
            return status.Equals("NOT_FOUND", StringComparison.InvariantCultureIgnoreCase) ? eFlagStatus.NotFound : eFlagStatus.Found;
        }

        internal static eFlagStatus ParseStatus(bool status)
        {
            return status == false ? eFlagStatus.NotFound : eFlagStatus.Found;
        }
    }
}
