/*
 * One bindable event row filled by EventListViewModel, where Created is already culture-formatted
 * text and Url is a Shell route or null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using BrilaTix.Models;

namespace DogTracks.Event;

public partial class EventViewModel : ObservableObject
{
    [ObservableProperty]
    public int eventId;
    [ObservableProperty]
    public string created;
    [ObservableProperty]
    public EventType type;
    [ObservableProperty]
    public string eventMessage;
    [ObservableProperty]
    public string url;
    [ObservableProperty]
    public string imageUrl;
}
