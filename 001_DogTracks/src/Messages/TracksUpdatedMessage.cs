using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DogTracks.Messages;

/// <summary>
/// Send when tracks has new values or new tracks exist and map view should be updated with the new tracks
/// </summary>
public class TracksUpdatedMessage : ValueChangedMessage<bool>
{
    /// <summary>
    /// Receivers read the bool from Value.
    /// </summary>
    public TracksUpdatedMessage(bool value) : base(value)
    {
    }
}
