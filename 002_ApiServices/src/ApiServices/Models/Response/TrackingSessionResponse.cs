/*
 * Describes a tracking session: owner, dog, timestamps and visibility, plus person and dog tracks,
 * flags, weather, comment and social counts. TrackResponse groups a track's start and end times,
 * its length and its point array.
 */
using System;

namespace BrilaTix.ApiServices.Models.Response
{
    public class TrackingSessionResponse : Response
    {
        public int? Id;
        public string Name;
        public OwnerResponse Owner;
        public TrackingDogResponse Dog;
        public DateTime? Created;
        public DateTime? Modified;
        public DateTime? Deleted;
        public string Visibility;
        //when track was completed the following properties are populated
        public TrackResponse PersonTrack;
        public TrackResponse DogTrack;
        /// <summary>
        /// Flags use FlagPointResponse, whose TimeStamp is a string, unlike the DateTime in track
        /// points.
        /// </summary>
        public FlagPointResponse[] Flags;
        public string Weather;
        public string WindStrength;
        public string WindDirection;
        public string Comment;
        public SocialCountResponse SocialCounts;
    }

    public class TrackResponse
    {
        public DateTime? StartTime;
        public DateTime? EndTime;
        public double Length;
        public TrackPointResponse[] trackPoints;
    }
}
