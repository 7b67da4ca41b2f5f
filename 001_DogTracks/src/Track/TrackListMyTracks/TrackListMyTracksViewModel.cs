/*
 * Drives the list of the user's own completed tracks, loading them from TrackService in pages of
 * 10 and wrapping each one as a TrackListViewModel. The first visit does a full load through
 * InitOnce. Later visits refresh the track that was last opened, then check whether newer tracks
 * exist. Messages from WeakReferenceMessenger reload the list or patch single entries on the main
 * thread. The _loadingTracks flag keeps the user-triggered loads from overlapping, and _loaded
 * holds the offset for the next page.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DogTracks.Services;
using DogTracks.Helper;
using DogTracks.Messages;
using DogTracks.Shared;
using DogTracks.Track.NewTrack;
using DogTracks.Track.CompletedTrack;
using DogTracks.Friends;
using DogTracks.Event;
using BrilaTix.Services;
using BrilaTix.Shared;
using System.Collections.ObjectModel;

namespace DogTracks.Track.TrackListMyTracks;

public partial class TrackListMyTracksViewModel : BasePageViewModel, IRecipient<CompletedTrackAddedMessage>, IRecipient<TrackDeletedMessage>, IRecipient<TracksUpdatedMessage>
{
    private readonly TrackService _trackService;
    private readonly BackgroundSettingsService _backgroundSettingsService;
    /// <summary>
    /// Checked and set by InitOnce, Refresh and LoadMoreTracks so that only one of them loads at a
    /// time; LoadTracks itself and the message handlers neither check nor set it.
    /// </summary>
    private bool _loadingTracks;
    /// <summary>
    /// Offset for the next page, kept equal to Tracks.Count after each load; for example, after a
    /// first page of 10, LoadMoreTracks requests items starting at 10.
    /// </summary>
    private int _loaded;

    [ObservableProperty]
    ObservableCollection<TrackListViewModel> tracks;

    [ObservableProperty]
    public bool isRefreshing;

    [ObservableProperty]
    public TrackListViewModel selectedTrack;

    [ObservableProperty]
    public bool newTracksExists;

    public IUserViewModel User { get; }

    public TrackListMyTracksViewModel(TrackService trackService, BackgroundSettingsService backgroundSettingsService,
        IUserViewModel userViewModel,
        IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
    {
        _trackService = trackService;
        _backgroundSettingsService = backgroundSettingsService;
        User = userViewModel;

        // RegisterAll subscribes this instance for every IRecipient interface it implements, so
        // each of the three Receive methods gets its message type.
        WeakReferenceMessenger.Default.RegisterAll(this);
    }

    protected override async Task Init()
    {
        // Does nothing unless the base class's initRan flag is set.
        if (!initRan) return;

        // An empty or not yet created list gets a full first load instead of an in-place update.
        if (Tracks is null || !Tracks.Any())
        {
            await InitOnce();
            return;
        }

        // The opened track is refreshed first, so its current data is already in Tracks when the
        // newest CreatedUtc is compared.
        await UpdateTrackOnNavigateBack();
        await CheckForNewTracks();
    }

    protected override async Task InitOnce()
    {
        Loading = true;
        _loadingTracks = true;
        await LoadTracks();
        _loadingTracks = false;
        Loading = false;
    }

    [RelayCommand]
    public async Task SelectedTrackTapped(TrackListViewModel currentSelectedTrack)
    {
        if (currentSelectedTrack is null)
            return;

        // Navigation happens only if the user confirms the background policy.
        if (!await _backgroundSettingsService.ShowAndConfirmPolicy())
            return;

        await Shell.Current.GoToAsync($"{nameof(CompletedTrackPage)}?trackId={currentSelectedTrack.TrackId}&webTrackId={currentSelectedTrack.WebTrackId}");
    }

    [RelayCommand]
    public async Task Refresh()
    {
        // While another load is running, this only stops the pull-to-refresh spinner.
        if (_loadingTracks)
        {
            IsRefreshing = false;
            return;
        }

        _loadingTracks = true;
        try
        {
            // Local tracks are refreshed before reloading so that LoadTracks reads the updated
            // data. The finally block resets the flags and hides the new-tracks banner even if
            // either call throws.
            await _trackService.RefreshLocalTracks();
            await LoadTracks();
        }
        finally
        {
            _loadingTracks = false;
            IsRefreshing = false;
            NewTracksExists = false;
        }
    }

    [RelayCommand]
    public async Task LoadMoreTracks()
    {
        if (_loadingTracks) return;

        _loadingTracks = true;
        try
        {
            // An empty page adds nothing, so _loaded stays unchanged and a later call asks for the
            // same offset again.
            var tracks = TrackHelper.ConvertToTrackFeedViewModels<TrackListViewModel>(await _trackService.GetMyCompletedTracks(_loaded, 10));

            TrackHelper.SetMyTrackFeedViewModelDetails(User, tracks);

            foreach (var track in tracks)
                Tracks!.Add(track);
            // Tracks is assumed to exist already, because LoadTracks ran during the first load.
            _loaded = Tracks!.Count;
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
        {
            await Shell.Current.GoToAsync(nameof(NewTrackPage));
        }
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

    private async Task LoadTracks()
    {
        var tracks = TrackHelper.ConvertToTrackFeedViewModels<TrackListViewModel>(await _trackService.GetMyCompletedTracks(0, 10));

        TrackHelper.SetMyTrackFeedViewModelDetails(User, tracks);

        // Replaces the whole collection, dropping any pages added by LoadMoreTracks, and resets
        // _loaded to the number just returned.
        Tracks = tracks.ToObservableCollection();
        _loaded = Tracks.Count;
    }

    private async Task CheckForNewTracks()
    {
        // Null when the list is empty, in which case no check is made.
        var newestTrack = Tracks?.MaxBy(x => x?.CreatedUtc)?.CreatedUtc;
        if (newestTrack == null) return;

        var latest = await _trackService.GetMyCompletedTracks(0, 10);
        // Only raises the banner and leaves the list unchanged until Refresh runs; for example, if
        // the newest shown track is from 10:00 and the service returns one from 10:05,
        // NewTracksExists becomes true.
        if (latest.Any(x => x.CreatedUTC > newestTrack))
            NewTracksExists = true;
    }

    /// <summary>
    /// Updates a track in the UI that has changed.
    /// </summary>
    /// <param name="trackId"></param>
    private async Task UpdateTrackOnNavigateBack(long? trackId = null)
    {
        // Falls back to the track the user last tapped.
        trackId ??= SelectedTrack?.TrackId;

        if (trackId.HasValue && Tracks is not null)
        {
            var track = await _trackService.GetTrack(trackId.Value);
            await _trackService.MountDog(track);

            TrackListViewModel? trackViewModel = null;
            if(track != null)
            {
                trackViewModel = TrackHelper.ConvertToTrackFeedViewModel<TrackListViewModel>(track);
                TrackHelper.SetMyTrackFeedViewModelDetails(User, new List<TrackListViewModel>() { trackViewModel });
            }

            // If the entry is found and the track still comes back from the service, it is
            // replaced in place. If it is found but no track comes back, it is removed. If it is
            // not found but the track exists, it is inserted at the top.
            var track2Del = Tracks.FirstOrDefault(x => x?.TrackId == trackId);
            var idx = track2Del != null ? Tracks.IndexOf(track2Del) : -1;

            if (idx >= 0)
            {
                if (trackViewModel != null)
                {
                    Tracks[idx] = trackViewModel;
                }
                else
                {
                    Tracks.RemoveAt(idx);
                }
            }
            else if (trackViewModel != null)
            {
                // Add new track on the top
                Tracks.Insert(0, trackViewModel);
            }

            // Clears the selection so that a later Init does not re-fetch the same track.
            SelectedTrack = null;
        }
    }

    public void Receive(CompletedTrackAddedMessage message)
    {
        // Collection changes are marshalled onto the main thread, because bound UI collections
        // must be changed there.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // The Reload flag chooses between a full reload and a single-track update by id.
            if (message.Reload)
                await LoadTracks();
            else
                await UpdateTrackOnNavigateBack(message.Value);
        });
    }

    public void Receive(TrackDeletedMessage message)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // If the service no longer returns the track, its entry is removed from the list.
            await UpdateTrackOnNavigateBack(message.Value);
        });
    }

    public void Receive(TracksUpdatedMessage message)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            await LoadTracks();
        });
    }
}
