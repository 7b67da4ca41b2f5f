/*
 * Loads the user's events from the social service, marks them acknowledged and exposes them as
 * bindable EventViewModel rows that can be refreshed or tapped to navigate. Init and Refresh load
 * only when the user has a valid subscription. A failed load sets Error and leaves Events as it
 * was. Each row's Url is a Shell route, and selecting a row navigates to it.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DogTracks.Shared;
using DogTracks.Track.CompletedTrack;
using DogTracks.Friends;
using BrilaTix.Models;
using BrilaTix.Services;
using BrilaTix.Shared;
using System.Collections.ObjectModel;
using System.Globalization;

namespace DogTracks.Event;

public partial class EventListViewModel : BasePageViewModel
{
    readonly SocialService _socialService;
    
    public IUserViewModel User { get; }
    
    [ObservableProperty]
    public ObservableCollection<EventViewModel> events;

    [ObservableProperty]
    public bool isRefreshing;

    public EventListViewModel(SocialService socialService, IUserViewModel userViewModel, IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
    {
        _socialService = socialService;
        User = userViewModel;
    }

    protected override async Task Init()
    {
        if (User.ValidSubscription)
            await LoadEvents();
    }

    public async Task LoadEvents()
    {
        var (eventResponses, error) = await _socialService.GetEvents();
        if (error)
        {
            Error = true;
            return;
        }

        // Only the highest Id is sent, so one call covers every returned event. The call is
        // skipped on an empty list because Max throws on an empty sequence.
        if (eventResponses.Any())
        {
            //Acknowledge all events up to the latest one
            await _socialService.AcknowledgeAllEvent(eventResponses.Max(x => x.Id));
        }
        Events = eventResponses.Select(ToEventViewModel).ToObservableCollection();
        Error = false;
    }
    
    [RelayCommand]
    public async Task Refresh()
    {
        IsRefreshing = true;
        if (User.ValidSubscription)
        {
            await LoadEvents();
        }
        // The flag is cleared even without a subscription, so the refresh indicator stops; if
        // LoadEvents throws, it stays true.
        IsRefreshing = false;
    }

    [RelayCommand]
    public async Task SelectedEvent(EventViewModel selectedEvent)
    {
        if (selectedEvent?.Url == null)
            return;
        await Shell.Current.GoToAsync(selectedEvent.Url);
    }

    static EventViewModel ToEventViewModel(EventModel eventModel) => new()
    {
        EventId = eventModel.Id,
        EventMessage = eventModel.Message,
        Type = eventModel.Type,
        Created = eventModel.Created.ToString(CultureInfo.CurrentCulture),
        Url = ToEventUrl(eventModel),
        ImageUrl = eventModel.Source?.ImageUrl
    };

    static string? ToEventUrl(EventModel eventModel)
    {
        // Track-related types with a TrackEventPayloadModel payload route to the completed track
        // page; for example, TrackId 42 gives CompletedTrackPage?webTrackId=42. Friend events
        // route to the friend list, and anything else gets null, which SelectedEvent ignores.
        return eventModel.Payload is TrackEventPayloadModel trackEventPayloadModel && eventModel.Type is EventType.NewLike or EventType.NewComment or EventType.NewTrack or EventType.NewWebTrack
            ? $"{nameof(CompletedTrackPage)}?webTrackId={trackEventPayloadModel.TrackId}"
            : eventModel.Type switch
            {
                EventType.FriendAdded or EventType.FriendRequest or EventType.FriendAccept => nameof(FriendListPage),
                _ => null
            };
    }
}
