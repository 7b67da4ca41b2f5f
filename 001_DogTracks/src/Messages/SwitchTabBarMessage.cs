using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DogTracks.Messages;

/// <summary>
/// Send when the main tab should be switched from outside the TabbedBar, e.g. from within the Tracks or Dog view
/// </summary>
public class SwitchTabBarMessage : ValueChangedMessage<Tabs>
{
    public SwitchTabBarMessage(Tabs value) : base(value)
    {
    }
}
