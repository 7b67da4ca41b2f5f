/*
 * Carries the id of a newly completed laid track to messenger recipients.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DogTracks.Track.NewTrackSummary;

public class LaidTrackAddedMessage : ValueChangedMessage<long>
{
    public LaidTrackAddedMessage(long value) : base(value)
    {
    }
}
