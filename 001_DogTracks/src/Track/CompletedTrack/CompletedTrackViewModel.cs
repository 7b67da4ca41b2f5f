/*
 * Loads one track for the completed-track page and shows its details and the names behind its
 * likes. Shell query parameters give a local id, a web id or both. Init, which BasePageViewModel
 * runs on each appearance, prefers the local track. Otherwise it fetches the online one and
 * switches to the local copy when the track is the user's own. The loaded track gets its dog
 * mounted and becomes a CompletedTrackModel with notes, weather and temperature.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DogTracks.Helper;
using DogTracks.Resources.Localization;
using DogTracks.Shared;
using BrilaTix.Services;
using BrilaTix.Shared;
using System.Collections.ObjectModel;

namespace DogTracks.Track.CompletedTrack;

public partial class CompletedTrackViewModel : BasePageViewModel, IQueryAttributable, IDisposable
{
    [ObservableProperty]
    public CompletedTrackModel completedTrackModel;

    [ObservableProperty]
    public long? trackId;

    [ObservableProperty]
    public int? webTrackId;

    [ObservableProperty]
    public int zoomToExtentCounter;

    [ObservableProperty]
    public bool showLikeNamesBool;

    [ObservableProperty]
    public ObservableCollection<LikeNameViewModel> likeNames;

    private readonly TrackService _trackService;
    private readonly SocialService _socialService;

    public IUserViewModel User { get; }

    /// <summary>
    /// A positive id marks a stored local track; null or 0 means the track is known only by its web
    /// id.
    /// </summary>
    private bool IsLocalTrack => (TrackId ?? 0) > 0;

    public CompletedTrackViewModel(TrackService trackService, SocialService socialService, IUserViewModel userViewModel,
        IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
    {
        _trackService = trackService;
        _socialService = socialService;
        User = userViewModel;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Both ids are assigned on every navigation, so ids from an earlier visit do not carry
        // over.
        DictionaryHelper.TryGetValue(query, "trackId", out long? trackId);
        DictionaryHelper.TryGetValue(query, "webTrackId", out int? webTrackId);
        TrackId = trackId;
        WebTrackId = webTrackId;
    }

    protected override async Task Init()
    {
        Loading = true;
        await LoadTrack();
        // The counter is incremented rather than set, so every load raises a property change even
        // when nothing else differs.
        ZoomToExtentCounter += 1;
        Loading = false;
    }

    [RelayCommand]
    public async Task TrimTrack()
    {
        if (!IsLocalTrack)
            return;

        // A null WebTrackId is written as an empty value, giving "webTrackId=" in the route.
        await Shell.Current.GoToAsync($"{nameof(TrimTrackPage)}?trackId={TrackId}&webTrackId={WebTrackId}");
    }

    [RelayCommand]
    public async Task ShowLikeNames()
    {
        if (WebTrackId == null)
            return;

        var (details, failed) = await _socialService.GetDetails(WebTrackId.Value);
        // On failure the sheet stays closed and the previous names are kept.
        if (failed)
            return;

        // Each like becomes one row. The signed-in user's own like shows the localized "you" text
        // instead of a name.
        LikeNames = details.Likes.Select(x => new LikeNameViewModel
        {
            Id = x.Id,
            AuthorId = x.Author.Id,
            Name = x.Author.Id == User.Id ? AppRes.SocialControl_You : x.Author.FullName,
            AvatarUrl = x.Author.ImageUrl,
        }).ToObservableCollection();
        ShowLikeNamesBool = true;
    }

    [RelayCommand]
    public void HideLikeNames()
    {
        ShowLikeNamesBool = false;
    }

    private async Task LoadTrack()
    {
        BrilaTix.DbServices.Models.Track track = null;

        if (IsLocalTrack)
        {
            track = await _trackService.GetTrack(TrackId.Value);
        }
        else if (WebTrackId != null)
        {
            var (onlineTrack, error) = await _trackService.GetOnlineTrack(WebTrackId.Value);
            // A failed fetch sets Error and keeps the model from the last successful load.
            if (error)
            {
                Error = true;
                return;
            }

            // an own track has a local copy
            if (User.SignedIn && onlineTrack.Owner?.Id == User.Id)
            {
                track = await _trackService.GetTrackForWebId(WebTrackId.Value);
                // TrackId becomes the local copy's id, or null when there is none, which also
                // decides whether trimming is allowed.
                TrackId = track?.TrackId;
            }

            // Without a local copy, the online response is converted into a track model for
            // display.
            track ??= BrilaTix.Helpers.TrackHelper.Convert(onlineTrack);
        }

        // Reached with no track when neither id is set or the local id finds nothing. Error and
        // the shown model are then left as they were.
        if (track == null)
            return;

        await _trackService.MountDog(track);
        // A local track's web id fills WebTrackId when the query gave none, which lets
        // ShowLikeNames run.
        WebTrackId ??= (int?)track.WebTrackId;
        Error = false;

        var model = TrackHelper.ConvertToTrackFeedViewModel<CompletedTrackModel>(track);
        // The helper works on lists, so the single model is wrapped in a one-item list.
        TrackHelper.SetMyTrackFeedViewModelDetails(User, new List<TrackListViewModel> { model });
        model.TrackNotes = track.Description;
        model.Weathers = new ObservableCollection<Weather>
        {
            TrackHelper.ConvertToWeather(track.Weather),
            TrackHelper.ConvertToWind(track.Wind),
            TrackHelper.ConvertToWindDirection(track.WindDirection),
        };
        model.Temperature = track.Temperature;
        model.ShowTemperature = track.Temperature.HasValue;
        CompletedTrackModel = model;
    }

    public void Dispose()
    {
        // the page disposes its view model when it disappears: close the likes sheet (no location service or timer is held)
        ShowLikeNamesBool = false;
    }
}
