/*
 * Runs the page that trims a completed track. Navigation supplies either a local TrackId through
 * ApplyQueryAttributes or a WebTrackId through the query-property attribute. Init picks the map
 * type from settings, then loads the track, from the local store or online, and wraps it in a
 * TrimTrackModel. After that it asks the view to zoom. Trimming asks the user to confirm and saves
 * only for local tracks: it writes the locations, distances and end times, broadcasts
 * TracksUpdatedMessage and navigates back.
 */
using CommunityToolkit.Mvvm.Messaging;
using DogTracks.Helper;
using DogTracks.Messages;
using DogTracks.Services;
using DogTracks.Shared;
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.DbServices.Models;
using BrilaTix.Helpers;
using TrackHelper = BrilaTix.Helpers.TrackHelper;
using BrilaTix.Services;
using BrilaTix.Shared;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Maps;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DogTracks.Track.CompletedTrack;

[QueryProperty(nameof(WebTrackId), "webTrackId")]
public partial class TrimTrackViewModel : BasePageViewModel, IQueryAttributable
{
    /// <summary>
    /// Raised by one on every zoom request, so each request changes the property even when it
    /// repeats.
    /// </summary>
    [ObservableProperty]
    public int zoomToExtentCounter;

    [ObservableProperty]
    public TrimTrackModel trimTrackModel;

    [ObservableProperty]
    public long? trackId;

    [ObservableProperty]
    public int? webTrackId;

    [ObservableProperty]
    public MapType mapType;

    /// <summary>
    /// Cleared whenever a zoom to the full extent is requested.
    /// </summary>
    private bool _hasManuallyPanned;

    private readonly TrackService _trackService;
    private readonly IMessageService _messageService;
    private readonly ILocalizer _localizer;
    public IUserViewModel User;

    /// <summary>
    /// A TrackId that is null or zero means the track is not stored locally.
    /// </summary>
    private bool IsLocalTrack => (TrackId ?? 0) > 0;

    public TrimTrackViewModel(TrackService trackService, IMessageService messageService,
        IUserViewModel userViewModel, ILocalizer localizer, IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
    {
        _trackService = trackService;
        _messageService = messageService;
        _localizer = localizer;
        User = userViewModel;
    }

    /// <summary>
    /// The map type must be set and the track loaded before zooming, so the zoom covers the loaded
    /// track.
    /// </summary>
    protected override async Task Init()
    {
        Loading = true;

        InitControls();
        await LoadTrack();

        ZoomToExtent();

        Loading = false;
    }


    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Only trackId is read here; webTrackId arrives through the QueryProperty attribute.
        DictionaryHelper.TryGetValue(query, "trackId", out long? trackId);
        this.TrackId = trackId;
    }

    [RelayCommand]
    public void ZoomToExtent()
    {
        _hasManuallyPanned = false;
        ZoomToExtentCounter += 1;
    }

    [RelayCommand]
    public void ToggleMapType()
    {
        // Cycles Street, then Hybrid, then Satellite, then back to Street; any other value resets
        // to Street.
        switch (this.MapType)
        {
            case MapType.Street:
                this.MapType = MapType.Hybrid;
                break;
            case MapType.Hybrid:
                this.MapType = MapType.Satellite;
                break;
            default:
                this.MapType = MapType.Street;
                break;
        }
    }

    [RelayCommand]
    public async void TrimTrack()
    {
        // Nothing is changed unless the user confirms the dialog.
        var confirm = await this._messageService.ConfirmAsync(_localizer.GetString("Track_TrimTrack_ConfirmTrimTitle"),
            _localizer.GetString("Track_TrimTrack_ConfirmTrimMessage"));

        if (confirm)
        {
            await TrimTrackAsync();
        }
    }

    private void InitControls()
    {
        // The hybrid setting wins when both hybrid and satellite are set.
        if (SettingsHelper.UseMapHybrid)
        {
            this.MapType = MapType.Hybrid;
        }
        else if (SettingsHelper.UseMapSatellite)
        {
            this.MapType = MapType.Satellite;
        }
        else
        {
            this.MapType = MapType.Street;
        }
    }

    private async Task LoadTrack()
    {
        BrilaTix.DbServices.Models.Track track = null;

        if (IsLocalTrack)
        {
            // local track
            track = await this._trackService.GetTrack(TrackId.Value);
            // Copies the web id so the page knows both ids for a local track.
            this.WebTrackId = (int?)track.WebTrackId;
        }
        else
        {
            // With neither id set, track stays null and the existing TrimTrackModel is left
            // unchanged.
            if (WebTrackId != null)
            {
                // online track
                var (onlineTrack, error) = await this._trackService.GetOnlineTrack(WebTrackId.Value);

                if (error)
                {
                    // A failed download clears the model and sets Error instead of showing a
                    // partial track.
                    TrimTrackModel = null;
                    Error = true;
                    return;
                }

                if (User.SignedIn)
                {
                    // user is signed in, check if this track is owned by him/her
                    if (onlineTrack.Owner?.Id == User.Id)
                    {
                        // track is owned, check if there is a local copy
                        track = await this._trackService.GetTrackForWebId(WebTrackId.Value);
                        // A local copy gives TrackId a positive value, which makes IsLocalTrack
                        // true so the trim can later be saved.
                        TrackId = track?.TrackId;
                    }
                }

                // anyway, the track is not local, I have to convert the onlineTrack to a track
                if (track == null)
                {
                    // A converted online track leaves TrackId unset, so confirming a trim saves
                    // nothing.
                    track = TrackHelper.Convert(onlineTrack);
                }
            }
        }

        if (track != null)
        {
            Error = false;
            TrimTrackModel = new TrimTrackModel(
                track.PersonTrack,
                track.DogTrack,
                track.FlagList());
            // Each pointer starts at its list's count: 120 person locations give a pointer of 120.
            // A missing track gives 0.
            TrimTrackModel.PersonTrackPointer = track.PersonTrack?.TrackLocations.Count ?? 0;
            TrimTrackModel.DogTrackPointer = track.DogTrack?.TrackLocations.Count ?? 0;
        }
    }

    private async Task TrimTrackAsync()
    {
        // Returns silently, even though the user has already confirmed.
        if (!IsLocalTrack)
        {
            // track is not a local track, so no changes..
            return;
        }

        // Reads the distances and location lists that the model holds after the user's trimming.
        var distancePerson = this.TrimTrackModel.DistancePerson;
        var distanceDog = this.TrimTrackModel.DistanceDog;

        var personTrack = this.TrimTrackModel.PersonTrackLocations;
        var dogTrack = this.TrimTrackModel.DogTrackLocations;

        await _trackService.SetTrackLocations(TrackId.Value, distancePerson, personTrack, distanceDog, dogTrack);

        // adjust end time
        if (personTrack.Count > 0)
        {
            // The end time becomes the timestamp of the last kept location; an empty list leaves
            // the stored end time untouched.
            await _trackService.SetPersonTrackEndTime(TrackId.Value, personTrack.Last().TimeStampUtc);
        }

        if (dogTrack.Count > 0)
        {
            await _trackService.SetDogTrackEndTime(TrackId.Value, dogTrack.Last().TimeStampUtc);
        }

        // Broadcast before navigating back, so other views can reload the changed track.
        WeakReferenceMessenger.Default.Send(new TracksUpdatedMessage(true));

        await Shell.Current.GoToAsync("..");
    }
}
