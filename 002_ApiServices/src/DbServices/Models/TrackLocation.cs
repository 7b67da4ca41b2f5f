/*
 * TrackLocation is one recorded GPS point of a track, tagged as part of the person's path or the
 * dog's. It carries row and track ids and a UTC timestamp exposed to JSON as a local time under
 * the key TimeStamp. A pair of ParseTrackType helpers converts the path type to and from the
 * strings PERSON and DOG.
 */
using System;
using BrilaTix.Helpers;
using Newtonsoft.Json;

namespace BrilaTix.DbServices.Models {
    public class TrackLocation : Location {
        /* Consts table definition - used in sql statements */
        public const string TABLE_NAME = "TRACKLOCATION";

        public const string COLUMN_NAME_ID = "ID";
        public const string COLUMN_NAME_TYPE = "TRACKTYPE";
        public const string COLUMN_NAME_TRACKID = "TRACKID";
        public const string COLUMN_NAME_SEQUENCE = "SEQUENCE";
        [Obsolete]
        public const string COLUMN_NAME_TIMESTAMP = "TIMESTAMP";
        public const string COLUMN_NAME_TIMESTAMP_UTC = "TIMESTAMP_UTC";
        public const string COLUMN_NAME_ALTITUDE = "ALTITUDE";
        public const string COLUMN_NAME_LATITUDE = "LATITUDE";
        public const string COLUMN_NAME_LONGITUDE = "LONGITUDE";
        public const string COLUMN_NAME_BEARING = "BEARING";
        public const string COLUMN_NAME_GPSACCURACY = "GPSACCURACY";
        public const string COLUMN_NAME_SPEED = "SPEED";

        /// <summary>
        /// These are the text forms of eTrackType used by both ParseTrackType overloads.
        /// </summary>
        public const string TYPE_PERSON = "PERSON";
        public const string TYPE_DOG = "DOG";
        public long Id { get; set; }
        public long TrackId { get; set; }

        [Obsolete("Use timestamputc instead")]
        [JsonProperty("TimeStamp")]
        public DateTime TimeStampLocal {
            get {
                return DateHelper.CUtcToLocal(TimeStampUtc);
            }
            set {
                // The incoming value is marked Local whatever its Kind, then converted to UTC; the
                // getter converts back, so JSON carries local time.
                DateTime dateLocal = DateTime.SpecifyKind(value, DateTimeKind.Local);
                TimeStampUtc = DateHelper.CLocalToUtc(dateLocal);
            }
        }

        /// <summary>
        /// Kept out of JSON; the timestamp is serialized only through TimeStampLocal.
        /// </summary>
        [JsonIgnore]
        public DateTime TimeStampUtc { get; set; }

        [Obsolete("Use timestamputc instead")]
        public long Sequence { get; set; }
        public eTrackType TrackType { get; set; }

        public enum eTrackType {
            Person,
            Dog
        }

        public TrackLocation() { }

        public static string ParseTrackType(eTrackType type) {
            // Any value other than Person, including an undefined enum number, gives DOG.
            return (type.Equals(eTrackType.Person)) ? TYPE_PERSON : TYPE_DOG;
        }

        public static eTrackType ParseTrackType(string value) {
            // The match is exact and case-sensitive: only "PERSON" gives Person, while "person" or
            // any other string gives Dog.
            return value.Equals(TYPE_PERSON) ? eTrackType.Person : eTrackType.Dog;
        }
    }
}
