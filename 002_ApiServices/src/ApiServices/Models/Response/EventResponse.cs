/*
 * Models events in two shapes: EventResponse has typed fields and an EventPayloadBase payload,
 * while BaseEventResponseModel and its subclasses hold Created and Type as strings. Of those
 * subclasses, only the like and comment events add a track payload; the friend request and accept
 * events add nothing.
 */
using BrilaTix.Models;
using Newtonsoft.Json;
using JsonSubTypes;
using System;

namespace BrilaTix.ApiServices.Models.Response
{
    public class EventResponse : Response
    {
        public int Id { get; set; }
        public DateTime Created { get; set; }
        public EventType Type { get; set; }
        public string ApiVersion { get; set; }
        public OwnerResponse Source { get; set; }
        public EventPayloadBase Payload { get; set; }
        public bool Acknowledged { get; set; }
    }

    /// <summary>
    /// Properties that are null are skipped when Newtonsoft.Json serializes this object.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class BaseEventResponseModel : IEventResponseModel
    {
        public int Id { get; set; }
        public string Created { get; set; }
        public string Type { get; set; }
        public string ApiVersion { get; set; }
        public OwnerResponse Source { get; set; }
        public bool Acknowledged { get; set; }
    }

    public class LikeEventResponseModel : BaseEventResponseModel
    {
        public TrackPayloadEventModel payload;
    }

    public class CommentEventResponseModel : BaseEventResponseModel
    {
        public TrackPayloadEventModel payload;
    }

    public class FriendRequestEventResponseModel : BaseEventResponseModel
    {
    }

    public class FriendAcceptEventResponseModel : BaseEventResponseModel
    {
    }

    /// <summary>
    /// The same null handling applies here, so a null trackName is left out.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TrackPayloadEventModel
    {
        public int trackId;
        public string trackName;
    }
}
