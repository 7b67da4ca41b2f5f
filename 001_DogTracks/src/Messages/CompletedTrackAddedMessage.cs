using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DogTracks.Messages;

/// <summary>
/// Send when a new completed track is added
/// </summary>
public class CompletedTrackAddedMessage : ValueChangedMessage<long>
{
    /// <summary>
    /// Reload all complete tracks from database if there is something wrong with the tracks
    /// </summary>
    public bool Reload { get; }

    public CompletedTrackAddedMessage(long value, bool reload = false) : base(value)
    {
        Reload = reload;
    }
}
