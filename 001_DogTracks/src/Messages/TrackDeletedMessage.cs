using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DogTracks.Messages;

/// <summary>
/// Send when a new track is deleted = CompleteTrack
/// </summary>
public class TrackDeletedMessage : ValueChangedMessage<long>
{
    /// <summary>
    /// WebTrackId if let to 0 then it will be fetched from db with the complete track id
    /// </summary>
    public long WebTrackId { get; }

    public TrackDeletedMessage(long value, long webTrackId = 0) : base(value)
    {
        WebTrackId = webTrackId;
    }
}
