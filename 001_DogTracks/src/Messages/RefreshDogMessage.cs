using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DogTracks.Messages;

/// <summary>
/// Send when the dogs should be reloaded
/// </summary>
public class RefreshDogMessage : ValueChangedMessage<object>
{
    public RefreshDogMessage(object value) : base(value)
    {
    }
}
