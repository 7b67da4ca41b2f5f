/*
 * Newtonsoft.Json serializes these public fields as a tracking session: a person track and a dog
 * track, each with times, length and points, plus flags, weather, wind, visibility and a comment.
 */
using Newtonsoft.Json;

namespace BrilaTix.ApiServices.Models.Request
{
    /// <summary>
    /// Null fields are left out of the JSON, so an unset Id or Dog is not sent; the int Length is
    /// always written, 0 included.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TrackingSessionRequest
    {
        public long? Id;
        public long? Dog;
        public string Name;
        public string Created;
        public string Modified;
        public string Deleted;
        public TrackRequest PersonTrack;
        public TrackRequest DogTrack;
        public FlagPointRequest[] Flags;
        public string Weather;
        public string WindStrength;
        public string WindDirection;
        public string Visibility;
        public string Comment;
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TrackRequest
    {
        public string StartTime;
        public string EndTime;
        public int Length;
        public TrackPointRequest[] TrackPoints;
    }
}
