using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DogTracks.Messages;

/// <summary>
/// Will send to display a input dialog with the text of the current dog
/// </summary>
public class UpdateDogMessage : ValueChangedMessage<int>
{
    /// <summary>
    /// Receivers read the int from Value.
    /// </summary>
    public UpdateDogMessage(int value) : base(value)
    {
    }
}
