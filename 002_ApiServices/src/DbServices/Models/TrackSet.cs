/*
 * TrackSet holds one path of a Track, either the person's or the dog's, as an ordered list of
 * TrackLocation points with start and end times, and passes identity fields through to the Track
 * it was built with. Start, end, resume and cancel set or clear the UTC times, and Duration
 * measures from the start to the end, or to now while the path is running. Times are held as UTC
 * and exposed to JSON as local StartTime and EndTime, and only members marked [JsonProperty] are
 * serialized. AddLocation keeps a running path length in a private total that is separate from the
 * serialized Length.
 */
using BrilaTix.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace BrilaTix.DbServices.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TrackSet
    {
        /// <summary>
        /// The back-reference is set once by the constructor. It has no [JsonProperty], so under
        /// opt-in serialization the Track–TrackSet loop is not walked.
        /// </summary>
        Track Reference { get; set; }
        protected List<TrackLocation> _locations = new List<TrackLocation>();
        /// <summary>
        /// The sum of segment distances in metres added by AddLocation. Only CancelTrack resets it,
        /// and it is separate from Length.
        /// </summary>
        private double _totalLength;

        public TrackSet(Track track)
        {
            Reference = track;
        }

        #region Track basic info (proxy to reference)

        public Track Track
        {
            get
            {
                return Reference;
            }
        }

        /// <summary>
        ///     Track Id proxy to reference
        /// </summary>
        public long TrackId
        {
            get
            {
                // Reads through to the Track on every call, so it reflects later changes made to
                // the track.
                return Reference.TrackId;
            }
        }

        /// <summary>
        ///     Track WebId proxy to reference
        /// </summary>
        public long? WebId
        {
            get
            {
                return Reference.WebTrackId;
            }
        }

        /// <summary>
        ///     Track name proxy to reference
        /// </summary>
        public string TrackName
        {
            get
            {
                return Reference.Name;
            }
        }

        public string Comments
        {
            get
            {
                return Reference.Description;
            }
        }

        /// <summary>
        ///     Dog proxy to reference
        /// </summary>
        public Dog Dog
        {
            get { return Reference.Dog; }
        }
        #endregion

        #region Track start stop methods

        public void StartTrack()
        {
            // Calling this again overwrites the earlier start time.
            StartTimeUtc = DateTime.UtcNow ;
        }

        public void EndTrack()
        {
            EndTimeUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// Clears only the end time, so Duration again counts from the original start up to now.
        /// </summary>
        public void ResumeTrack()
        {
            EndTimeUtc = null;
        }

        /// <summary>
        /// Returns the set to its unstarted state: no times, no points and a zero running length.
        /// </summary>
        public void CancelTrack()
        {
            StartTimeUtc = null;
            EndTimeUtc = null;
            _locations.Clear();
            _totalLength = 0;
        }

        public bool IsStarted()
        {
            return StartTimeUtc != null;
        }

        public bool IsStopped()
        {
            return EndTimeUtc != null;
        }
        #endregion Track start, end methods
        #region Track locations

        public TrackLocation LastTrackLocation
        {
            get
            {
                // The null check also covers the internal TrackLocations setter being given null.
                if (_locations == null || _locations.Count == 0)
                {
                    return null;
                }
                return _locations[_locations.Count - 1];
            }
        }

        [JsonProperty]
        public List<TrackLocation> TrackLocations
        {
            get
            {
                return _locations;
            }
            internal set
            {
                _locations = value;
            }
        }

        /// <summary>
        /// Returns only first location of track as list.
        /// </summary>
        public List<TrackLocation> FirstTrackLocation
        {
            get
            {
                // Never returns null: the result is a new one-element list holding the first
                // point, or an empty list.
                if (_locations == null || _locations.Count < 1)
                {
                    return new List<TrackLocation>();
                }
                return new List<TrackLocation> { _locations[0] };
            }
        }

        /// <summary>
        /// Appends the point, then adds the haversine distance between it and the point before it.
        /// For points A, B and C this adds AB and then BC, so the total follows list order.
        /// </summary>
        public void AddLocation(TrackLocation location)
        {
            _locations.Add(location);
            int locCount = _locations.Count;
            if (locCount > 1)
            {
                var loc = _locations[locCount - 1];
                var prevLoc = _locations[locCount - 2];
                _totalLength += BrilaTix.DbServices.Models.Location.DistanceTo(loc,prevLoc);
            }
        }

        public void ClearLocation()
        {
            _locations.Clear();
        }

        public bool HasLocations
        {
            get
            {
                return _locations.Count > 0;
            }
        }

        public TrackLocation FirstLocation
        {
            get
            {
                if (HasLocations)
                {
                    return _locations[0];
                }
                return null;
            }
        }
        #endregion Track locations related methods

        #region Track time and length 

        /// <summary>
        /// Serialized under the key "Lenght". The value is only set from outside and is not
        /// computed from the points here.
        /// </summary>
        [JsonProperty("Lenght")]
        public double Length { get; set; }

        [JsonProperty("StartTime")]
        public DateTime? StartTimeLocal { /* When tracking of this track is started */
            get
            {
                return DateHelper.CUtcToLocal(StartTimeUtc);
            }
            set
            {
                // The value is marked Local before conversion, so a JSON time is taken as local
                // whatever its Kind.
                DateTime? dateLocal = DateHelper.SpecifyKind(value, DateTimeKind.Local);
                StartTimeUtc = DateHelper.CLocalToUtc(dateLocal);
            }
        }

        public DateTime? StartTimeUtc { get; set; }

        [JsonProperty("EndTime")]
        public DateTime? EndTimeLocal {  /* When tracking of this track is stopped */
            get
            {
                return DateHelper.CUtcToLocal(EndTimeUtc);
            }
            set
            {
                DateTime? dateLocal = DateHelper.SpecifyKind(value, DateTimeKind.Local);
                EndTimeUtc = DateHelper.CLocalToUtc(dateLocal);
            }
        }

        public DateTime? EndTimeUtc { get; set; }

        /// <summary>
        /// Whole seconds since the start: 0 before starting, up to now while running, and up to
        /// EndTimeUtc once stopped. The cast drops fractions.
        /// </summary>
        public int Duration
        {
            get
            {
                if (StartTimeUtc == null)
                {
                    return 0;
                }

                DateTime dateNow = EndTimeUtc ?? DateTime.UtcNow;

                return (int)(dateNow - StartTimeUtc).Value.TotalSeconds;
            }
        }

        public int DurationMinutes
        {
            get
            {
                // These are total minutes, not minutes within an hour: 3725 s gives (3725-5)/60 =
                // 62.
                return (Duration - DurationSeconds) / 60;
            }
        }

        public int DurationSeconds
        {
            get
            {
                // The remainder after whole minutes, so 3725 s gives 5.
                return Duration % 60;
            }
        }
        #endregion Track time and length

        #region TrackSet private methods

        /// <summary>
        /// Internal method to assign date of track start. It overried previous date of start.
        /// </summary>
        /// <param name="dateUtc"></param>
        protected void SetStartDate(DateTime dateUtc)
        {
            StartTimeUtc = dateUtc;
        }
        /// <summary>
        /// Internal method to assign date of track stop. It overried previous date of stop.
        /// </summary>
        /// <param name="dateUtc"></param>
        protected void SetEndDate(DateTime dateUtc)
        {
            EndTimeUtc = dateUtc;
        }

        protected DateTime? GetStartDateUtc()
        {
            return StartTimeUtc;
        }

        protected DateTime? GetEndDate()
        {
            return EndTimeUtc;
        }
        #endregion TrackSet private methods

        public bool IsShort()
        {
            // Compares the Length property, not the running total kept by AddLocation; any value
            // below 10 counts as short.
            return (Length < 10);
        }
    }
}
