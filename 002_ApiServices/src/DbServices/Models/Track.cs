/*
 * Track models one session holding a person's path and a dog's path, each a TrackSet that refers
 * back to this Track, plus an ordered flag list, weather, owner and social counters. Under opt-in
 * serialization only the name, visibility, person path and flags go to JSON. Sync state is read
 * from timestamps: a set ModifiedUTC means unsent local changes, and a set DeletedUTC marks the
 * track for deletion. AddTrackLocations rebuilds both paths from one flat list of points, sorted
 * by point type.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using BrilaTix.Enums;
using System;
using Newtonsoft.Json;

namespace BrilaTix.DbServices.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Track
    {
        /* Consts table definition - used in sql statements */
        public const string TABLE_NAME = "TRACK";

        public const string COLUMN_NAME_ID = "ID";
        public const string COLUMN_NAME_LOC_CREATED_UTC = "CREATED_UTC";
        public const string COLUMN_NAME_LOC_MODIFIED_UTC = "MODIFIED_UTC";
        public const string COLUMN_NAME_LOC_DELETED_UTC = "DELETED_UTC";

        public const string COLUMN_NAME_WEB_ID = "WEB_ID";
        public const string COLUMN_NAME_WEB_CREATED_UTC = "WEB_CREATED_UTC";
        public const string COLUMN_NAME_WEB_MODIFIED_UTC = "WEB_MODIFIED_UTC";

        public const string COLUMN_NAME_NAME = "NAME";
        public const string COLUMN_NAME_OWNER_ID = "OWNER_ID";
        public const string COLUMN_NAME_DOG_ID = "DOGID";
        public const string COLUMN_NAME_STATE = "STATE";
        public const string COLUMN_NAME_VISIBILITY = "VISIBILITY";
        public const string COLUMN_NAME_DISTANCE_PERSON = "DISTANCE_PERSON";
        public const string COLUMN_NAME_DISTANCE_DOG = "DISTANCE_DOG";
        [Obsolete("Use UTC attribute instead")]
        public const string COLUMN_NAME_STARTDATE_PERSON = "STARTDATE_PERSON";
        [Obsolete("Use UTC attribute instead")]
        public const string COLUMN_NAME_ENDDATE_PERSON = "ENDDATE_PERSON";
        [Obsolete("Use UTC attribute instead")]
        public const string COLUMN_NAME_STARTDATE_DOG = "STARTDATE_DOG";
        [Obsolete("Use UTC attribute instead")]
        public const string COLUMN_NAME_ENDDATE_DOG = "ENDDATE_DOG";

        public const string COLUMN_NAME_STARTDATE_PERSON_UTC = "STARTDATE_PERSON_UTC";
        public const string COLUMN_NAME_ENDDATE_PERSON_UTC = "ENDDATE_PERSON_UTC";
        public const string COLUMN_NAME_STARTDATE_DOG_UTC = "STARTDATE_DOG_UTC";
        public const string COLUMN_NAME_ENDDATE_DOG_UTC = "ENDDATE_DOG_UTC";

        public const string COLUMN_NAME_SUM_WEATHER = "SUM_WEATHER";
        public const string COLUMN_NAME_SUM_WIND = "SUM_WIND";
        public const string COLUMN_NAME_SUM_WIND_DIRECTION = "SUM_WIND_DIRECTION";
        public const string COLUMN_NAME_SUM_COMMENTS = "SUM_COMMENTS";
        public const string COLUMN_NAME_SUM_TEMPERATURE = "SUM_TEMPERATURE";
        public const string COLUMN_NAME_FACEBOOK_POST_ID = "FACEBOOK_POST_ID";
        public const string COLUMN_NAME_SOCIAL_LIKES_COUNT = "SOCIAL_LIKES_COUNT";
        public const string COLUMN_NAME_SOCIAL_LIKES_I_LIKE = "SOCIAL_LIKES_I_LIKE";
        public const string COLUMN_NAME_SOCIAL_COMMENTS_COUNT = "SOCIAL_COMMENTS_COUNT";

        /// <summary>
        /// Short aliases with the same values as the matching COLUMN_NAME_ constants, used as
        /// shorter names in SQL text.
        /// </summary>
        public const string TABLE = TABLE_NAME, ID = COLUMN_NAME_ID, DOGID = COLUMN_NAME_DOG_ID, DELETED_UTC = COLUMN_NAME_LOC_DELETED_UTC,
            DISTANCE_DOG = COLUMN_NAME_DISTANCE_DOG, STARTDATE_DOG_UTC = COLUMN_NAME_STARTDATE_DOG_UTC, ENDDATE_DOG_UTC = COLUMN_NAME_ENDDATE_DOG_UTC;



        #region Consts

        private Dog _dog;
        #endregion Consts
        #region Database fields
        public bool IsOriginLocalDB { get; set; }

        /// <summary>
        /// A track counts as synced only when a web id above zero exists and no local change is
        /// pending. A null WebTrackId compares as false, so a track never sent is never synced.
        /// </summary>
        public bool IsSyncedToWeb
        {
            get
            {
                return WebTrackId > 0 && HasLocalChanges==false;
            }
        }

        /// <summary>
        /// Any set ModifiedUTC counts as a pending local change; the timestamp's value itself is
        /// not examined.
        /// </summary>
        public bool HasLocalChanges
        {
            get
            {
                return this.ModifiedUTC.HasValue;
            }
        }

        public bool IsMarkedForDeletion
        {
            get
            {
                return this.DeletedUTC.HasValue;
            }
        }
        /// <summary>
        /// Main ID of this track. This ID identify track localy (in extended DB) and remotelly (table track) - primary key
        /// </summary>
        public long TrackId { get; set; }
        public DateTime CreatedUTC { get; set; }
        public DateTime? ModifiedUTC { get; set; }
        public DateTime? DeletedUTC { get; set; }
        /// <summary>
        /// A null or zero value means no web copy; IsSyncedToWeb requires a value above zero.
        /// </summary>
        public long? WebTrackId { get; set; }
        public DateTime? WebCreatedUTC { get; set; }
        public DateTime? WebModifiedUTC { get; set; }
        public int LikesCount { get; set; }
        public bool ILike { get; set; }
        public int CommentsCount { get; set; }

        [JsonProperty]
        public string Name { get; set; }

        public TrackOwner Owner { get; set; }

        public Dog Dog
        {
            get { return _dog; }
            set { _dog = value; }
        }

        public string PersonName
        {
            // Null-conditional access yields empty parts when Owner is null, and Trim removes the
            // joining space. A missing owner therefore gives an empty string, and a lone first
            // name gives no trailing space.
            get { return $"{Owner?.FirstName} {Owner?.LastName}".Trim(); }
        }

        /// <summary>
        /// Current state of track: Laying, Laid, Taking, Completed
        /// </summary>
        public eTrackState State { get; set; }

        [JsonProperty]
        public eTrackVisibility Visibility { get; set; }

        public bool IsBlind
        {
            get { return Visibility.Equals(eTrackVisibility.Blind); }
        }

        public bool IsLaying
        {
            get { return State.Equals(eTrackState.Laying); }
        }

        public bool IsLaid
        {
            get { return State.Equals(eTrackState.Laid); }
        }

        public bool IsTaking
        {
            get { return State.Equals(eTrackState.Taking); }
        }

        public bool IsCompleted
        {
            get { return State.Equals(eTrackState.Completed); }
        }
        /// <summary>
        /// A null value means the field was not recorded; HasWeather tests these four.
        /// </summary>
        public eWind? Wind { get; set; }
        public eWindDirection? WindDirection { get; set; }
        public eWeather? Weather { get; set; }
        public float? Temperature { get; set; }
        public string Description { get; set; }
        public string FacebookPostId { get; set; }
        
        /// <summary>
        ///     Track of dog
        /// </summary>
        public TrackSet DogTrack { get; set; }

        /// <summary>
        ///     Track of a person
        /// </summary>
        [JsonProperty]
        public TrackSet PersonTrack { get; set; }

        /// <summary>
        /// Kept in insertion order. The previous-flag and last-flag lookups read positions in this
        /// list, not distances or sequence numbers.
        /// </summary>
        protected List<FlagLocation> _flags = new List<FlagLocation>();

        [JsonProperty]
        public List<FlagLocation> Flags
        {
            get
            {
                return _flags;
            }
            internal set
            {
                _flags = value;
            }
        }

        public void ClearFlags()
        {
            _flags.Clear();
        }

        /// <summary>
        /// The long distance widens to double, and the new flag is stamped with the current UTC
        /// time and the default status NotFound.
        /// </summary>
        public void AddFlag(long distanceFromStart)
        {
            _flags.Add(new FlagLocation(distanceFromStart));
        }

        public void AddFlag(FlagLocation flag)
        {
            _flags.Add(flag);
        }

        /// <summary>
        /// Appends each flag in list order through the single-flag overload.
        /// </summary>
        public void AddFlag(List<FlagLocation> flagList)
        {
            foreach (FlagLocation location in flagList)
            {
                AddFlag(location);
            }
        }

        public double GetDistanceFromPrevFlag(FlagLocation location)
        {
            // FlagLocation declares no == operator, so this finds the same instance. An absent
            // flag gives -1 and the first flag gives 0, and both return 0.
            var index = _flags.FindIndex(f => f == location);

            if (index <= 0)
                return 0;

            // distance to this flag from start
            double toFlag = location.GetDistanceFromStart();

            // distance to prev flag from start
            double toPrevFlag = _flags[index - 1].GetDistanceFromStart();

            // This is the difference of the two distances from the start: flags at 120 m and 300 m
            // give 180 m. The result is negative if the list is not in distance order.
            return toFlag - toPrevFlag;
        }

        public bool HasFlags()
        {
            return _flags.Count > 0;
        }

        public int GetFlagCount()
        {
            return _flags.Count;
        }

        /// <summary>
        /// Removes the first entry that is the same instance; if the flag is absent, nothing
        /// happens.
        /// </summary>
        public void RemoveFlag(FlagLocation flag)
        {
            _flags.Remove(flag);
        }

        public List<FlagLocation> FlagList()
        {
            // Returns a new list, so callers can add or remove entries without changing the track,
            // but the FlagLocation objects themselves are shared.
            return new List<FlagLocation>(_flags);
        }

        /// <summary>
        /// Return list of flags with given status
        /// </summary>
        /// <param name="status">Searched flag status</param>
        /// <returns></returns>
        public List<FlagLocation> FlagList(FlagLocation.eFlagStatus status)
        {
            var flagList = new List<FlagLocation>();
            // get all with status
            flagList.AddRange(_flags.FindAll(f => f.Status.Equals(status)));

            return flagList;
        }

        /// <summary>
        /// Return number of founded flags in this trct
        /// </summary>
        /// <returns>Number of found flags</returns>
        public int GetFlagFoundCount()
        {
            int found = 0;
            if (_flags.Count > 0)
            {
                // Counts only Found flags; NotFound and Undefined are both left out.
                found = _flags.FindAll(f => f.IsFound()).Count;
            }

            return found;
        }

        /// <summary>
        /// Return last runned flag on track.
        /// </summary>
        /// <returns></returns>
        public FlagLocation GetLastFlag()
        {
            // Returns the last flag by list position, not by time or sequence, and null for an
            // empty list.
            FlagLocation lastFlag = null;

            if (_flags.Count > 0)
            {
                lastFlag = _flags[_flags.Count - 1];
            }
            return lastFlag;
        }

        /// <summary>
        /// Return previous flag before given flag on track.
        /// </summary>
        /// <returns></returns>
        public FlagLocation GetPrevFlag(FlagLocation flag)
        {
            FlagLocation prevFlag = null;
            // IndexOf uses reference equality for FlagLocation. The result is null when the flag
            // is first in the list or absent.
            int indexOfFlag = _flags.IndexOf(flag);
            if (indexOfFlag > 0)
            {
                prevFlag = _flags[indexOfFlag - 1];
            }

            return prevFlag;
        }
        #endregion Flags and Flag methods

        #region Calculated properties

        /// <summary>
        /// Seconds from the person's start to the dog's start, or to now while the dog has not
        /// started. PersonTrack.StartTimeUtc must be set, or reading .Value on the null difference
        /// throws InvalidOperationException.
        /// </summary>
        public int LayTime
        {
            get {
                return (int)((DogTrack.StartTimeUtc ?? DateTime.UtcNow) 
                          - PersonTrack.StartTimeUtc).Value.TotalSeconds;
            }
        }

        public int LayTimeSec
        {
            get
            {
                // Splits LayTime into hours, minutes and seconds: 3725 s gives 1 hr, then
                // (3725-3600)/60 = 2 min, then 3725-3600-120 = 5 s.
                var hrsSec = LayTimeHrs * 3600;
                var minSec = LayTimeMin * 60;

                return LayTime - hrsSec - minSec;
            }
        }

        public int LayTimeMin
        {
            get
            {
                var hrsSec = LayTimeHrs * 3600;
                return (LayTime - hrsSec) / 60;
            }
        }

        public int LayTimeHrs
        {
            get
            {
                return LayTime / 3600;
            }
        }

        /// <summary>
        /// A new track starts as Laid and Normal, with empty person and dog paths bound to this
        /// track.
        /// </summary>
        public Track()
        {
            State = eTrackState.Laid;
            Visibility = eTrackVisibility.Normal;
            PersonTrack = new TrackSet(this);
            DogTrack = new TrackSet(this);
        }



        #endregion Calculated properties

        #region Facebook Post
        public bool HasWeather()
        {
            // True when any one of the four weather fields is set; Description is not considered.
            return (Weather.HasValue || Wind.HasValue || WindDirection.HasValue || Temperature.HasValue);
        }

        /// <summary>
        /// Check if track has saved post on Facebook, where track was shared.
        /// </summary>
        /// <returns></returns>
        public bool HasFacebookPost()
        {
            // A stored error code makes this false even though FacebookPostId is not null.
            return FacebookPostId != null && HasFacebookPostError() == false;
        }

        /// <summary>
        /// When error occurred, he is saved as -ErrorId. This means if Posted ID contains error ID.
        /// </summary>
        public bool HasFacebookPostError()
        {
            try
            {
                // An error is stored as a negative number such as "-3". A real post id that
                // Convert.ToInt32 cannot parse, whether non-numeric or too large, throws, and the
                // catch treats it as no error.
                return FacebookPostId != null && Convert.ToInt32(FacebookPostId) < 0;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        public void AddTrackLocations(List<TrackLocation> locations)
        {
            // Both paths are cleared first, so the call replaces their points instead of appending
            // to them.
            PersonTrack.ClearLocation();
            DogTrack.ClearLocation();
            foreach (TrackLocation location in locations)
            {
                // Every point whose type is not Person goes to the dog path. Input order is kept,
                // and each TrackSet adds segment lengths in that order.
                if (location.TrackType.Equals(TrackLocation.eTrackType.Person))
                {
                    PersonTrack.AddLocation(location);
                }
                else
                {
                    DogTrack.AddLocation(location);
                }
            }
        }


        /// <summary>
        /// A track with no owner, or with an empty owner id, counts as belonging to anyone.
        /// Otherwise the ids must match exactly and case-sensitively.
        /// </summary>
        internal bool IsMyTrack(string ownerId)
        {
            if (Owner == null || string.IsNullOrEmpty(Owner.Id))
            {
                return true;
            }

            return Owner.Id.Equals(ownerId, StringComparison.InvariantCulture);
        }
    }
}
