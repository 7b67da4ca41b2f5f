/*
 * Shows the user's laid tracks as a paged list, fetched ten at a time from TrackService, converted
 * through TrackHelper and filled in with the current user's details. Init and Refresh replace the
 * whole collection through LoadTracks, LoadMoreTracks appends the next page at the _loaded offset,
 * and added or deleted track messages trigger a reload on the main thread. The _loadingTracks flag
 * lets Refresh and LoadMoreTracks skip work while another load runs. A bottom sheet stores one
 * chosen track in _trackToShare, which the share and clone commands then act on. A 200 ms timer
 * keeps each track's elapsed lay time current.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.Messaging;
using DogTracks.Helper;
using DogTracks.Messages;
using DogTracks.Shared;
using DogTracks.Track.NewTrackSummary;
using DogTracks.Track.NewTrack;
using DogTracks.Track.LaidTrack;
using DogTracks.Friends;
using DogTracks.Event;
using BrilaTix.Enums;
using BrilaTix.Services;
using BrilaTix.Shared;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;

namespace DogTracks.Track.TrackListLaid;

public partial class TrackListLaidViewModel : BasePageViewModel, IRecipient<LaidTrackAddedMessage>,
    IRecipient<TrackDeletedMessage>
{
    private readonly TrackService _trackService;
    private readonly Services.BackgroundSettingsService _backgroundSettingsService;
    private readonly DogTracks.Services.IMessageService _messageService;
    private readonly BrilaTix.Services.IFirebaseAnalyticsService _firebaseAnalyticsService;
    /// <summary>
    /// Set while Init, Refresh or LoadMoreTracks is fetching; Refresh and LoadMoreTracks return
    /// early while it is set, so they do not start a second fetch.
    /// </summary>
    private bool _loadingTracks;
    /// <summary>
    /// Count of tracks now in the list, used as the skip offset for the next page; after two full
    /// pages of 10, LoadMoreTracks asks for offset 20.
    /// </summary>
    private int _loaded;
    /// <summary>
    /// Track chosen in the bottom sheet; the share and clone commands read it later.
    /// </summary>
    private TrackListViewModel _trackToShare = null!;

    [ObservableProperty] public bool isRefreshing;

    [ObservableProperty] private ObservableCollection<TrackListViewModel> tracks;

    [ObservableProperty] public bool showBottomSheetBool;

    private System.Timers.Timer _layTimeTimer;

    public IUserViewModel User { get; }

    public TrackListLaidViewModel(TrackService trackService,
        Services.BackgroundSettingsService backgroundSettingsService,
        IUserViewModel userViewModel,
        Services.IMessageService messageService, BrilaTix.Services.IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
    {
        _trackService = trackService;
        _backgroundSettingsService = backgroundSettingsService;
        _messageService = messageService;
        _firebaseAnalyticsService = firebaseAnalyticsService;
        User = userViewModel;
        // RegisterAll subscribes this instance for both message types it implements IRecipient
        // for.
        WeakReferenceMessenger.Default.RegisterAll(this);
    }

    protected override async Task Init()
    {
        Loading = true;
        // Setting the flag before the first fetch makes an early Refresh or LoadMoreTracks return
        // without fetching.
        _loadingTracks = true;
        try
        {
            await LoadTracks();
            // Started after the first load so the timer finds Tracks filled; the null check inside
            // ignores repeat starts.
            StartLayTimeCounter();
        }
        finally
        {
            _loadingTracks = false;
            Loading = false;
        }
    }

    [RelayCommand]
    public async Task Refresh()
    {
        // A pull-to-refresh during another load only clears the spinner instead of fetching again.
        if (_loadingTracks)
        {
            IsRefreshing = false;
            return;
        }

        Loading = true;
        _loadingTracks = true;
        IsRefreshing = true;
        try
        {
            await LoadTracks();
        }
        finally
        {
            _loadingTracks = false;
            IsRefreshing = false;
            Loading = false;
        }
    }

    private void StartLayTimeCounter()
    {
        if (_layTimeTimer != null)
            return;

        // Ticks every 200 ms; Elapsed runs off the UI thread, so the update below is queued on the
        // main thread.
        _layTimeTimer = new System.Timers.Timer(200);

        _layTimeTimer.Elapsed += (sender, e) =>
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // ToList takes a snapshot before updating each entry; a track with no person start
                // time gets a null lay time. Example: a start at 10:00 UTC and a current time of
                // 10:05 give 5 minutes.
                Tracks.ToList().ForEach(t => t.LayTime = (t.PersonStartDateTime != null)
                    ? (DateTime.UtcNow - t.PersonStartDateTime)
                    : null);
            });
        };

        _layTimeTimer.Start();
    }

    [RelayCommand]
    public async Task SelectedTrackTapped(TrackListViewModel selectedTrack)
    {
        if (selectedTrack is null)
            return;

        // Navigation goes ahead only when the background settings policy is confirmed.
        if (!await _backgroundSettingsService.ShowAndConfirmPolicy())
        {
            return;
        }

        var trackId = selectedTrack.TrackId;
        // New tracks open the new-track page, others the laid-track page, each with the trackId in
        // the query.
        await Shell.Current.GoToAsync(selectedTrack.State == eTrackState.New 
            ? $"{nameof(NewTrackPage)}?trackId={trackId}" 
            : $"{nameof(LaidTrackPage)}?trackId={trackId}");
    }

    [RelayCommand]
    public async Task LoadMoreTracks()
    {
        if (_loadingTracks)
            return;

        _loadingTracks = true;
        try
        {
            // Fetches the next 10 tracks after those already shown.
            var userTrackSummaries = await _trackService.GetMyLaidTracks(_loaded, 10);
            var trackListviewModels = TrackHelper.ConvertToTrackFeedViewModels<TrackListViewModel>(userTrackSummaries);
            TrackHelper.SetMyTrackFeedViewModelDetails(User, trackListviewModels);
            foreach (var track in trackListviewModels)
            {
                Tracks.Add(track);
            }

            // Taken from the collection count rather than adding 10, so a short page moves the
            // offset only by the tracks that arrived.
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
        {
            await Shell.Current.GoToAsync($"{nameof(NewTrackPage)}");
        }
    }

    [RelayCommand]
    public async Task ShowFriends()
    {
        await Shell.Current.GoToAsync($"{nameof(FriendListPage)}");
    }

    [RelayCommand]
    public async Task ShowEvents()
    {
        await Shell.Current.GoToAsync($"{nameof(EventListPage)}");
    }

    [RelayCommand]
    public void ShowBottomSheet(TrackListViewModel track)
    {
        // Storing the track lets the share or clone command fired from the sheet know its target.
        ShowBottomSheetBool = true;
        _trackToShare = track;
    }
    
    [RelayCommand]
    public void HideBottomSheet()
    {
        ShowBottomSheetBool = false;
    }
    
    [RelayCommand]
    public async Task ShareNormalTrack()
    {
        if (_trackToShare is null)
            return;
        await ShareTrack(_trackToShare, false);
        HideBottomSheet();
    }

    [RelayCommand]
    public async Task ShareBlindTrack()
    {
        if (_trackToShare is null)
            return;
        await ShareTrack(_trackToShare, true);
        HideBottomSheet();
    }
    
    [RelayCommand]
    public async Task CloneTrack()
    {
        if (_trackToShare is null)
            return;
        // The sheet stays open here; CloneTrackComplete closes it.
        await CloneTrack(_trackToShare);
    }

    [RelayCommand]
    public void CloneTrackComplete()
    {
        HideBottomSheet();
    }

    private async Task ShareTrack(TrackListViewModel track, bool shareAsBlindTrack)
    {
        // With no email client, no file is written and the user gets an alert instead.
        if (!EmailHelper.IsEmailClientAvailableAsync())
        {
            await _messageService.AlertAsync(Resources.Localization.AppRes.Track_TrackListLaid_NoEmailClientTitle,
                Resources.Localization.AppRes.Track_TrackListLaid_NoEmailClientMessage);
            return;
        }

        var xml = await _trackService.GetTrackAsTrx(track.trackId.Value,shareAsBlindTrack);
        // Each share overwrites the same Track.trx file in local application data before attaching
        // it.
        var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Track.trx");

        await File.WriteAllTextAsync(filePath,xml);

        var subject = shareAsBlindTrack
            ? Resources.Localization.AppRes.Track_TrackListLaid_BlindTrackEmailSubject
            : Resources.Localization.AppRes.Track_TrackListLaid_NormalTrackEmailSubject;
        var body = shareAsBlindTrack
            ? Resources.Localization.AppRes.Track_TrackListLaid_BlindTrackEmailBody
            : Resources.Localization.AppRes.Track_TrackListLaid_NormalTrackEmailBody;
        await EmailHelper.CreateEmail(subject, body, filePath);
        
        _firebaseAnalyticsService.Log(EventName.share, ParamName.content_type, "success");
    }
    
    private async Task CloneTrack(TrackListViewModel track)
    {
        // The clone gets a localized name, then is fetched again to build its entry, which is
        // appended at the end of the list.
        long newTrackId = await _trackService.CloneTrack(track.trackId.Value,DogTracks.Resources.Localization.AppRes.Track_TrackListLaid_CloneTrackName);
        var clonedTrack = await _trackService.GetTrack(newTrackId);
        Tracks.Add(TrackHelper.ConvertToTrackFeedViewModel<TrackListViewModel>(clonedTrack));
        // Keeps the paging offset in step with the added entry.
        _loaded = Tracks.Count;
        
        _firebaseAnalyticsService.Log(EventName.select_content, ParamName.content_type, "success");
    }

    private async Task LoadTracks()
    {
        // Reloads only the first page; later pages come back only through LoadMoreTracks.
        List<BrilaTix.DbServices.Models.Track> userTrackSummaries = await _trackService.GetMyLaidTracks(0, 10);
        List<TrackListViewModel> trackListviewModels = TrackHelper.ConvertToTrackFeedViewModels<TrackListViewModel>(userTrackSummaries);
        TrackHelper.SetMyTrackFeedViewModelDetails(User, trackListviewModels);
        // Replaces the collection instance instead of clearing it; the timer reads Tracks on every
        // tick, so it picks up the new one.
        Tracks = trackListviewModels.ToObservableCollection();
        _loaded = Tracks.Count;
    }

    public void Receive(LaidTrackAddedMessage message)
    {
        // The reload is queued on the main thread because it replaces the bound collection.
        MainThread.BeginInvokeOnMainThread(async () => { await LoadTracks(); });
    }
    
    public void Receive(TrackDeletedMessage message)
    {
        MainThread.BeginInvokeOnMainThread(async () => { await LoadTracks(); });
    }
}
