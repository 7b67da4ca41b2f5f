using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DogTracks.Messages;

/// <summary>
/// Will send to display a message for confirmation of deletion of the current dog
/// </summary>
public class DeleteDogMessage : ValueChangedMessage<int>
{
    public DeleteDogMessage(int value) : base(value)
	{
	}
}
