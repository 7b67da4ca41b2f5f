// MapTypeChangedMessage.cs
using CommunityToolkit.Mvvm.Messaging.Messages;
using Microsoft.Maui.Maps;


namespace DogTracks.Controls
{
    /// <summary>
    /// Carries a new MapType for the toolkit messenger to send; receivers read it from Value.
    /// </summary>
    public class MapTypeChangedMessage : ValueChangedMessage<MapType>
    {
        public MapTypeChangedMessage(MapType value) : base(value) { }
    }
}
