/*
 * Keeps a paged feed of tracks for the bound page. InitOnce loads the first page through
 * LoadTracks, LoadMoreTracks appends later pages from the offset held in _loaded, and Refresh
 * replaces the whole list. When the list already holds tracks, Init reloads the last tapped track
 * and asks whether newer tracks exist. A TrackDeletedMessage removes the matching entry.
 * _loadingTracks stops Refresh and LoadMoreTracks from overlapping each other or an initial load.
 */
using DogTracks.Helper;
using DogTracks.Messages;
using DogTracks.Services;
using DogTracks.Shared;
using DogTracks.Track.CompletedTrack;
using DogTracks.Friends;
using DogTracks.Event;
using BrilaTix;
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.DbServices.Models;
using BrilaTix.Services;
using BrilaTix.Shared;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using DogTracks.Resources.Localization;


namespace DogTracks.Track.TrackListFeed;

public partial class TrackListFeedViewModel : BasePageViewModel,
    IRecipient<TrackDeletedMessage> //IRecipient is for the message sent when a track is deleted
{
    private readonly TrackService _trackService;
    private readonly BackgroundSettingsService _backgroundSettingsService;
    private readonly SocialService _socialService;
    private readonly IMessageService _messageService;
    /// <summary>
    /// Offset for the next page request. A full load resets it to the size of the first page, and
    /// appending or deleting sets it to Tracks.Count.
    /// </summary>
    private int _loaded;
    /// <summary>
    /// Set while a load runs, so a Refresh or LoadMoreTracks call made during it returns at once.
    /// </summary>
    private bool _loadingTracks;
   
    [ObservableProperty] ObservableCollection<TrackListViewModel> tracks;
    [ObservableProperty] public TrackListViewModel selectedTrack;
    [ObservableProperty] public bool hasTracks;
    [ObservableProperty] public bool isRefreshing;
    [ObservableProperty] public bool newTracksExists;
    public IUserViewModel User { get; }

    public TrackListFeedViewModel(TrackService trackService, BackgroundSettingsService backgroundSettingsService,
        SocialService socialService, IMessageService messageService, IUserViewModel userViewModel,
        IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
    {
        _trackService = trackService;
        _backgroundSettingsService = backgroundSettingsService;
        _socialService = socialService;
        _messageService = messageService;
        User = userViewModel;
        // Starts true and is only cleared by InitOnce for a user without sign-in or subscription,
        // or by LoadTracks when the result is empty.
        HasTracks = true;

        // RegisterAll subscribes this instance for each IRecipient interface it implements. The
        // messenger holds it only weakly.
        WeakReferenceMessenger.Default.RegisterAll(this); //register the message
    }

    protected override async Task Init()
    {

        if (!initRan)
            return;

        // With no tracks, a full load runs. Otherwise the list is kept, with only the tapped track
        // updated and a check for newer tracks.
        if (Tracks is null || !Tracks.Any())
        {
            await InitOnce();
        }
        else
        {
            await UpdateTrackOnNavigateBack();
            await CheckForNewTracks();
        }

    }

    protected override async Task InitOnce()
    {
        // Nothing is fetched without sign-in and a valid subscription.
        if (!User.SignedIn || !User.ValidSubscription)
        {
            HasTracks = false;
            return;
        }
        Loading = true;
        _loadingTracks = true;
        
        var tracksLoaded = await LoadTracks();
        Error = !tracksLoaded;

        _loadingTracks = false;
        Loading = false;
    }

    [RelayCommand]
    public async Task SelectedTrackTapped(TrackListViewModel currentSelectedTrack)
    {
        Loading = true;
        if (currentSelectedTrack == null)
        {
            Loading = false;
            return;
        }
        // Navigation only goes ahead when the policy is confirmed. Loading is reset on every exit
        // path.
        if (!await _backgroundSettingsService.ShowAndConfirmPolicy())
        {
            Loading = false;
            return;
        }

        await Shell.Current.GoToAsync($"{nameof(CompletedTrackPage)}?trackId={currentSelectedTrack.TrackId}&webTrackId={currentSelectedTrack.WebTrackId}");
        Loading = false;
    }

    [RelayCommand]
    public async Task SelectedTrackLiked(object currentSelectedTrackId)
    {
        // The command parameter must be a boxed long for this cast to succeed.
        var track = tracks.FirstOrDefault(t => t.WebTrackId == (long)currentSelectedTrackId);
      
        if (track == null)
            return;

        if (!track.webTrackId.HasValue)
            return;

        var isSuccessful = false;
        
        // Adds or removes the like depending on the current state. A non-null reply counts as
        // success.
        if (!track.ILike) 
            isSuccessful = await _socialService.AddLike((int)track.WebTrackId.Value) != null;
        else
            isSuccessful = await _socialService.DeleteLike((int)track.WebTrackId.Value) != null;
            
        if (isSuccessful)
        {
            // After success the flag is flipped, and the counts are read back from the service
            // instead of being adjusted locally.
            track.ILike = !track.ILike;
            var details = await _socialService.GetDetails((int)track.WebTrackId.Value);
            track.LikesCount = details.Item1.Likes.Count();
            track.CommentsCount = details.Item1.Comments.Count();
        }
        else
            await _messageService.AlertAsync(AppRes.Core_ErrorTitleLabel, AppRes.Core_ErrorMessageLabel);
    }

    [RelayCommand]
    public async Task Refresh()
    {
        if (!User.ValidSubscription)
        {
            _loadingTracks = false;
            return;
        }
        // A load is already running, so this call is dropped.
        if (_loadingTracks)
            return;

        Loading = true;
        _loadingTracks = true;
        IsRefreshing = true;
        try
        {
            var tracksLoaded = await LoadTracks();
            Error = !tracksLoaded;
            IsRefreshing = false;
        }
        finally
        {
            _loadingTracks = false;
            // The list was just reloaded, so the new-tracks hint is cleared.
            NewTracksExists = false;
            Loading = false;
        }
    }

    [RelayCommand]
    public async Task LoadMoreTracks()
    {
        if (!User.ValidSubscription)
        {
            _loadingTracks = false;
            return;
        }
        if (_loadingTracks)
            return;

        _loadingTracks = true;
        try
        {
            // Requests the page that starts at _loaded. For example, with 20 tracks shown this
            // calls GetTracks(20).
            var (apiTracks, error) = await _trackService.GetTracks(_loaded);
            
            if (error)
            {
                Error = true;
                // Returning inside try still runs finally, so _loadingTracks is cleared.
                return;
            }

            var trackListViewModel = TrackHelper.ConvertToTrackFeedViewModels<TrackListViewModel>(apiTracks);
            TrackHelper.SetMyTrackFeedViewModelDetails(User, trackListViewModel);
            foreach(var track in trackListViewModel) 
                Tracks.Add(track);
            // The offset follows the real item count, including entries added earlier or removed
            // by deletion.
            _loaded = Tracks.Count;
        }
        finally
        {
            _loadingTracks = false;
        }
    }

    [RelayCommand]
    public async Task NewTrack()
    {
        if (await _backgroundSettingsService.ShowAndConfirmPolicy())
            await Shell.Current.GoToAsync("NewTrackPage");
    }

    [RelayCommand]
    public async Task ShowFriends()
    {
        await Shell.Current.GoToAsync(nameof(FriendListPage));
    }

    [RelayCommand]
    public async Task ShowEvents()
    {
        await Shell.Current.GoToAsync(nameof(EventListPage));
    }
    
    async Task<bool> LoadTracks()
    {
        NewTracksExists = false;
        var (apiTracks, error) = await _trackService.GetTracks();
        if (error) return false;
        // The first page size becomes the next offset. A first page of 20 makes LoadMoreTracks ask
        // from 20.
        _loaded = apiTracks.Count;
        var tlvm = TrackHelper.ConvertToTrackFeedViewModels<TrackListViewModel>(apiTracks);
        TrackHelper.SetMyTrackFeedViewModelDetails(User, tlvm);
        // The collection is replaced instead of cleared, so the Tracks property raises its change.
        Tracks = tlvm.ToObservableCollection();
        HasTracks = Tracks?.Count > 0;
        return true;
    }

    async Task CheckForNewTracks()
    {
        // The newest WebCreatedUtc in the list. It is null for an empty list, and then no request
        // is made.
        var createdUtc = Tracks.MaxBy(x => x.WebCreatedUtc)?.WebCreatedUtc;
        if (createdUtc != null)
        {
            var result = await _trackService.GetNewTracksCount(createdUtc.Value);
            // NewTracksExists is left unchanged when the service returns no count.
            if (result != null && result.NewTracks != null) 
                NewTracksExists = result.NewTracks > 0;
        }
    }

    async Task UpdateTrackOnNavigateBack()
    {
        if (SelectedTrack?.WebTrackId != null)
        {
            // Reloads the entry that was last tapped, using its web id.
            var track = await _trackService.GetTrackForWebId((int)SelectedTrack.WebTrackId.Value);
            if (track != null)
            {
                //get index
                var tlvm = TrackHelper.ConvertToTrackFeedViewModel<TrackListViewModel>(track);
                TrackHelper.SetMyTrackFeedViewModelDetails(User, [tlvm]);
                // The entry is found by reference and replaced in place, so the list order is
                // kept. If it is no longer present, nothing is replaced.
                var index = Tracks.IndexOf(SelectedTrack);
                if (index >= 0)
                    Tracks[index] = tlvm;
            }
            // Cleared whether or not the fetch returned a track, so a later return does not fetch
            // it again.
            SelectedTrack = null;
        }
    }

    public void Receive(TrackDeletedMessage message)
    {
        // The removal is posted to the main thread, where the bound collection is changed.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // Ids of zero or below are ignored.
            if (Tracks != null && message.WebTrackId > 0)
            {
                var track = Tracks.FirstOrDefault(x => x.WebTrackId == message.WebTrackId);
                // When no track matches, IndexOf(null) gives -1 and nothing is removed.
                var trackIndex = Tracks.IndexOf(track);
                if (trackIndex >= 0)
                {
                    Tracks.RemoveAt(trackIndex);
                    // Lowers the paging offset by the removed entry before the service refreshes
                    // its web tracks.
                    _loaded = Tracks.Count;
                    await _trackService.RefreshWebTracks();
                }
            }
        });
    }
}
