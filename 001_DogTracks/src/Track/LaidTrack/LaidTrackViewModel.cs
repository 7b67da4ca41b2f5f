/*
 * Drives the page where a previously laid track is followed with the dog: it loads the track by
 * the "trackId" query value, shows the person's and dog's paths, and records new dog positions
 * while recording is on. Location events from LocationService feed the dog path and the last known
 * position. A 100 ms timer reads that same position to blink the record button, update the dog's
 * duration and mark flags as found once the dog stays near them long enough. Track, flag and
 * recording state are saved through TrackService, and LaidTrackModel.trackId must be set by
 * LoadTrack before recording or flag actions do anything.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Maui.Views;
using DogTracks.Helper;
using DogTracks.Locations;
using DogTracks.Messages;
using DogTracks.Services;
using BrilaTix.DbServices.Models;
using BrilaTix.Enums;
using BrilaTix.ShareServices;
using DogTracks.Resources.Localization;
using DogTracks.Shared;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Location = Microsoft.Maui.Devices.Sensors.Location;
using TrackHelper = DogTracks.Helper.TrackHelper;
using DogTracks.Track.LaidTrackSummary;
using DogTracks.Track.NewTrackSummary;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Storage;
using System.Timers;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using static DogTracks.Helper.TrackHelper;
using BrilaTix.Services;
using BrilaTix.Helpers;
using Nito.AsyncEx;

namespace DogTracks.Track.LaidTrack;

[QueryProperty(nameof(LaidTrackModel), nameof(LaidTrackModel))]
public partial class LaidTrackViewModel : BasePageViewModel, IQueryAttributable, IDisposable
{
    private const string BUTTON_REC_OFF = "button_record_off.png";
    private const string BUTTON_REC_ON = "button_record_on.png";

    /// <summary>
    /// Persists the track, locations and flag status. Every change made on this page goes through
    /// it.
    /// </summary>
    private readonly TrackService _trackService;
    private readonly IMessageService _messageService;
    private readonly AudioService _audioService;
    private readonly ILocalizer _localizer;
    private readonly GpsAllocationPopup _gpsAllocationPopup;
    /// <summary>
    /// Serializes CheckFlagProximity, which runs on timer threads whose ticks can overlap.
    /// </summary>
    private readonly object _checkFlagLock = new object();
    
    /// <summary>
    /// Raw id taken from the navigation query. Recording and article actions check
    /// LaidTrackModel.trackId, which LoadTrack sets only when the track exists.
    /// </summary>
    private long? _trackId;

    /// <summary>
    /// Not readonly because Dispose clears it and Init fetches a new instance from the service
    /// provider when it is null.
    /// </summary>
    private LocationService _locationService;

    private readonly BackgroundSettingsService _backgroundSettingsService;
    private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
    /// <summary>
    /// Latest position from the location service, read by the flag check on the timer thread and
    /// used to seed the first dog point.
    /// </summary>
    private Location _lastKnownLocation = null;
    private System.Timers.Timer _gameLoop;
    /// <summary>
    /// Maximum distance to a flag, compared with the result of
    /// LocationService.DistanceBetweenLocations, for the dog to count as near it.
    /// </summary>
    private int _proximityDistanceLimit;
    /// <summary>
    /// Seconds the dog must stay within range of one flag before it is marked found.
    /// </summary>
    private int _proximityTimeLimit;
    /// <summary>
    /// The unfound flag currently being timed. Only one flag is tracked at a time.
    /// </summary>
    private ArticleLocation _currentFlagWithinRange;
    /// <summary>
    /// Local time at which the current flag came within range.
    /// </summary>
    private DateTime _timeFlagAddedToRange;
    /// <summary>
    /// Only used here as a switch: audio cues are spoken only when this setting is greater than
    /// zero.
    /// </summary>
    private int _distStepInterval;

    [ObservableProperty]
    public LaidTrackModel laidTrackModel = new LaidTrackModel();
    [ObservableProperty]
    public double distancePerson = 0;
    [ObservableProperty]
    public double distanceDog = 0;
    [ObservableProperty]
    public string durationPerson = DateFormatHelper.FormatDurationShort(0);
    [ObservableProperty]
    public string durationDog = DateFormatHelper.FormatDurationShort(0);
    [ObservableProperty]
    public double gpsAccuracy = 0;
    [ObservableProperty]
    public Location currentLocation;
    [ObservableProperty]
    public int zoomToMeCounter;
    [ObservableProperty]
    public int zoomToExtentCounter;
    [ObservableProperty]
    public MapType mapType;
    [ObservableProperty]
    public string recordButtonImageSource;
    [ObservableProperty]
    public bool showBottomSheetBool;
    [ObservableProperty]
    public bool showArticleBottomSheetBool;
    [ObservableProperty]
    public object selectedArticle;
    [ObservableProperty]
    public bool selectedArticleIsFound;
    [ObservableProperty]
    public RelayCommand selectedArticleCommand;
    [ObservableProperty]
    public string articleTitle;
    [ObservableProperty]
    public double articleDistanceFromStart;
    [ObservableProperty]
    public double articleDistanceFromPreviousArticle;
    [ObservableProperty]
    public bool showConfirmStopRecording;
    [ObservableProperty]
    public bool hasManuallyPanned;
    [ObservableProperty]
    public bool isShowingUser = true;

    /// <summary>
    /// Copies the selected flag's details into the article sheet properties. It assumes
    /// SelectedArticle holds an ArticleLocation, so the cast throws for any other type. The sheet
    /// is toggled, not simply opened.
    /// </summary>
    public void OnSelectedArticle()
    {
        var selectedFlag = (ArticleLocation)this.SelectedArticle;
        this.SelectedArticleIsFound = selectedFlag.IsFound;
        this.ArticleTitle = selectedFlag.ArticleId.ToString();
        this.ArticleDistanceFromStart = selectedFlag.DistanceFromStart;
        this.ArticleDistanceFromPreviousArticle = selectedFlag.DistanceFromPrevArticle;
        ShowArticleBottomSheet();
    }

    /// <summary>
    /// The proximity limits and audio setting are read once here, so settings changed later take
    /// effect only for a new view model.
    /// </summary>
    public LaidTrackViewModel(
        TrackService trackService,
        IMessageService messageService, AudioService audioService,
        GpsAllocationPopup gpsAllocationPopup,
        LocationService locationService,
        BackgroundSettingsService backgroundSettingsService, ILocalizer localizer,
        IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
    {
        _trackService = trackService;
        _messageService = messageService;
        _audioService = audioService;
        _gpsAllocationPopup = gpsAllocationPopup;
        _proximityDistanceLimit = SettingsHelper.ProximityDistanceLimit;
        _proximityTimeLimit = SettingsHelper.ProximityTimeLimit;
        _locationService = locationService;
        _backgroundSettingsService = backgroundSettingsService;
        _localizer = localizer;
        _firebaseAnalyticsService = firebaseAnalyticsService;
        this._distStepInterval = SettingsHelper.AudioInterval;
        SelectedArticleCommand = new RelayCommand(OnSelectedArticle);
    }

    /// <summary>
    /// Fills _trackId from the "trackId" entry. Without it LoadTrack leaves the model empty and
    /// most actions return early.
    /// </summary>
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        DictionaryHelper.TryGetValue(query, "trackId", out _trackId);
    }

    /// <summary>
    /// The GPS popup appears when the helper rejects the last known position. The blind-track alert
    /// depends on IsBlindTrack, which LoadTrack sets.
    /// </summary>
    protected override async Task InitOnce()
    {
        if (!TrackHelper.IsAcceptableGpsAccuracy(_lastKnownLocation))
        {
            DisplayGpsAllocationPopup();
        }
        await PromtIfBlindTrack();
    }

    /// <summary>
    /// The order matters: the track is loaded before the timer starts and before location events
    /// can add points to it. A service cleared by Dispose is fetched again here.
    /// </summary>
    protected override async Task Init()
    {
        if (_locationService == null) _locationService = ServiceProvider.GetService<LocationService>();
        if (await _backgroundSettingsService.NeedsAdjustment())
        {
            await _messageService.BackgroundSettingsAsync(_backgroundSettingsService);
        }
        await LoadTrack();
        InitControls();
        InitRecordButton();
        InitGameLoop();
        await InitLocationService();
    }

    private async Task PromtIfBlindTrack()
    {
        if (this.LaidTrackModel.IsBlindTrack)
        {
            //display message that it is blind
            await _messageService.AlertAsync(_localizer.GetString("Track_LaidTrack_BlindTrackTitle"), _localizer.GetString("Track_LaidTrack_BlindTrackMessage"));
        }
    }

    [RelayCommand]
    public async Task LocateMe()
    {
        // Ignore if no location is known
        if (_lastKnownLocation == null) return;

        // Setting true then false raises two change notifications and leaves the flag false, so
        // OnLocationChanged goes back to following the user.
        this.HasManuallyPanned = true;
        this.HasManuallyPanned = false;

        // Update the map to jump to current location
        this.CurrentLocation = new Location(_lastKnownLocation.Latitude - 0.000001, _lastKnownLocation.Longitude);
        this.CurrentLocation = new Location(_lastKnownLocation.Latitude, _lastKnownLocation.Longitude);
        // A counter is used as the trigger, so each request is a distinct change the view can
        // react to.
        this.ZoomToMeCounter++;
    }

    [RelayCommand]
    public async Task Record()
    {
        // While recording, stopping needs confirmation through the dialog bound to
        // ShowConfirmStopRecording. Otherwise this starts or resumes recording.
        if (this.LaidTrackModel.Recording)
        {
            this.ShowConfirmStopRecording = true;
        }
        else
        {
            await StartRecording();
        }
    }

    [RelayCommand]
    public void ZoomToExtent()
    {
        // Marks the map as panned so incoming locations no longer recenter it over the whole-track
        // view.
        this.HasManuallyPanned = true;
        this.ZoomToExtentCounter++;
    }

    [RelayCommand]
    public void ToggleMapType()
    {
        // Cycles Street to Hybrid to Satellite and back to Street. Any other value restarts the
        // cycle at Street.
        switch(this.MapType)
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
    public void ContinueRecording()
    {
        this.ShowConfirmStopRecording = false;
    }

    [RelayCommand]
    public async Task DoneRecording()
    {
        if (this._distStepInterval > 0)
        {
            // Not awaited, so the announcement plays while recording stops and the page navigates.
            _audioService.SpeakAsync(AppRes.AudioAlert_RecordingStopped);
        }
        //confirm preview track
        this.ShowConfirmStopRecording = false;
        // Stopping before navigating sets RecordingStoppedUtc and saves the stop, so the summary
        // sees a finished dog track.
        await this.StopRecording();

        //go to track summery
        await Shell.Current.GoToAsync($"{nameof(LaidTrackSummaryPage)}?trackId={this.LaidTrackModel.trackId}&callbackPath={System.Web.HttpUtility.UrlEncode("../..")}&recorded=true");
    }

    [RelayCommand]
    public void ShowBottomSheet()
    {
        this.ShowBottomSheetBool = !this.ShowBottomSheetBool;
    }

    [RelayCommand]
    public async Task EditTrack()
    {
        this.ShowBottomSheetBool = false;
        await EditTrackAsync();
    }

    [RelayCommand]
    public async Task ExportAsGpx()
    {
        this.ShowBottomSheetBool = false;
        await ExportAsGpxAsync();
    }

    [RelayCommand]
    public void HideBottomSheet()
    {
        this.ShowBottomSheetBool = false;
    }


    [RelayCommand]
    private void ShowArticleBottomSheet()
    {
        this.ShowArticleBottomSheetBool = !this.ShowArticleBottomSheetBool;
    }

    [RelayCommand]
    public void HideArticleBottomSheet()
    {
        this.ShowArticleBottomSheetBool = false;
    }

    [RelayCommand]
    public async Task DeleteArticle()
    {
        this.ShowArticleBottomSheetBool = false;
        // Nothing happens without a loaded track or a selected flag. The sheet is closed either
        // way.
        if (!this.LaidTrackModel.trackId.HasValue
            || this.SelectedArticle == null)
        {
            return;
        }
        var updatedFlags = await _trackService.RemoveArticleFromTrack(this.LaidTrackModel.trackId.Value, ((ArticleLocation)this.SelectedArticle).ArticleId!.Value);
        // The list is rebuilt from the flags the service returns rather than edited locally, so it
        // matches the stored state.
        this.LaidTrackModel.Articles = ConvertFlagsToArticleLocation(updatedFlags).ToObservableCollection();
    }

    [RelayCommand]
    public async Task SetArticleAsFound()
    {
        this.ShowArticleBottomSheetBool = false;
        await SetArticleStatus(true);
    }

    [RelayCommand]
    public async Task SetArticleAsNotFound()
    {
        this.ShowArticleBottomSheetBool = false;
        await SetArticleStatus(false);
    }

    private async Task SetArticleStatus(bool isFound)
    {
        if (!this.LaidTrackModel.trackId.HasValue
            || this.SelectedArticle == null)
        {
            return;
        }
        var selectedArticle = ((ArticleLocation)this.SelectedArticle);
        // The in-memory flag is changed before saving, and then replaced by the collection built
        // from the service result.
        selectedArticle.IsFound = isFound;
        var updatedFlags = await _trackService.SetArticleStatus(this.LaidTrackModel.trackId.Value, selectedArticle.ArticleId!.Value, selectedArticle.isFound);
        this.LaidTrackModel.Articles = ConvertFlagsToArticleLocation(updatedFlags).ToObservableCollection();
    }

    [RelayCommand]
    public async Task DeleteTrack()
    {
        this.ShowBottomSheetBool = false;
        var accept = await _messageService.ConfirmAsync(_localizer.GetString("Track_LaidTrack_DeleteTrackTitle"), _localizer.GetString("Track_LaidTrack_DeleteTrackMessage"));
        if (accept)
        {
            await DeleteTrackAsync();
        }
    }

    private void DisplayGpsAllocationPopup()
    {
        try
        {
            // Pressing the popup's no-GPS button leaves this page by navigating back one level.
            _gpsAllocationPopup.NoGpsButtonClicked += async (s, e) =>
            {
                await Shell.Current.GoToAsync("..");
            };

            // Any failure while subscribing or showing the popup is swallowed, and the page keeps
            // working without it.
            Shell.Current.ShowPopup(_gpsAllocationPopup);
        }
        catch (Exception)
        {
            //do nothing ;
        }
    }

    private void InitControls()
    {
        // The hybrid setting takes priority over satellite. Street is the fallback.
        if (SettingsHelper.UseMapHybrid) this.MapType = MapType.Hybrid;
        else if ((SettingsHelper.UseMapSatellite)) this.MapType = MapType.Satellite;
        else this.MapType = MapType.Street;
    }

    private async Task LoadTrack()
    {
        // Returns without error when no id was given or the track does not exist, leaving trackId
        // unset.
        if (!this._trackId.HasValue) return;
        // Get the track
        var track = await this._trackService.GetTrack(this._trackId.Value);
        if (track == null) return;
        this.LaidTrackModel.trackId = track.TrackId;
        this.LaidTrackModel.IsBlindTrack = track.IsBlind;
        this.LaidTrackModel.TrackName = track.Name;
        // ??= keeps a start time already held in memory and takes the stored dog start time only
        // when none is known.
        this.LaidTrackModel.RecordingStartedUtc ??= track.DogTrack.StartTimeUtc;

        this.LaidTrackModel.LocationsPerson = TrackHelper.ConvertTrackLocationToLocation(track.PersonTrack.TrackLocations).ToObservableCollection();
        this.LaidTrackModel.LocationsDog = TrackHelper.ConvertTrackLocationToLocation(track.DogTrack.TrackLocations).ToObservableCollection();
        this.LaidTrackModel.Articles = ConvertFlagsToArticleLocation(track.Flags).ToObservableCollection();

        this.DistancePerson = track.PersonTrack.Length;
        this.DurationPerson = DateFormatHelper.FormatDurationShort(track.PersonTrack.Duration);
        this.DistanceDog = track.DogTrack.Length;
        // Computes the duration from the start and stop times, so it is correct even before the
        // timer starts.
        UpdateDogDuration();
    }

    private void InitRecordButton()
    {
        RecordButtonImageSource = BUTTON_REC_OFF;
    }

    private void InitGameLoop()
    {
        // Elapsed fires on a thread-pool thread every 100 ms, which is why UI changes are
        // dispatched to the main thread and the flag check takes a lock.
        this._gameLoop = new System.Timers.Timer(100);
        this._gameLoop.Elapsed += OnTimedEvent;
        this._gameLoop.Enabled = true;
    }

    private void OnTimedEvent(Object source, ElapsedEventArgs e)
    {
        UpdateDogDuration();
        ToggleRecordButton();
        CheckFlagProximity();
    }

    /// <summary>
    /// A null start time means the dog track has not begun, so the duration shows zero. Otherwise
    /// it runs from the start to the stop time or to now. For example, a start 330 seconds ago with
    /// no stop gives 330 seconds.
    /// </summary>
    private void UpdateDogDuration()
    {
        if (!this.LaidTrackModel.RecordingStartedUtc.HasValue)
        {
            //track has not been started
            DurationDog = DateFormatHelper.FormatDurationShort(0);
            return;
        }

        var recordingStarted = (DateTime)this.LaidTrackModel.RecordingStartedUtc;
        var duration = (this.LaidTrackModel.RecordingStoppedUtc ?? DateTime.UtcNow) - recordingStarted;
        DurationDog = DateFormatHelper.FormatDurationShort(duration);
    }

    private void UpdateGpsAccuracy(Location? location)
    {
        // Dispatched because location events may arrive off the UI thread. A missing location or
        // accuracy shows as 0 on the page and is passed to the popup as null.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            double? accuracy = location?.Accuracy;
            GpsAccuracy = accuracy ?? 0;
            _gpsAllocationPopup?.SetGpsAccuracy(accuracy);
        });
    }

    private void ToggleRecordButton()
    {
        // Blinking happens only while recording. The image stays at whichever state it last had
        // once recording stops.
        if (!this.LaidTrackModel.Recording) return;

        // The image follows the clock second: even seconds show the "on" image and odd seconds the
        // "off" image, so the button blinks once per two seconds even though ticks come every 100
        // ms.
        var isTimeEven = DateTime.UtcNow.Second % 2 == 0;
        MainThread.BeginInvokeOnMainThread(() =>
        {
            RecordButtonImageSource = isTimeEven ? BUTTON_REC_ON : BUTTON_REC_OFF;
        });
    }


    #region Location Service

    private async Task InitLocationService()
    {
        try
        {
            // Subscribing before InitLocations makes sure the first reported positions reach
            // OnLocationChanged.
            _locationService.OnLocationChangedEvent += OnLocationChanged;
            _locationService.InitLocations();

            var location = await _locationService.GetCurrentLocation();

            // Falls back to the cached position when no current fix is available. If both are
            // null, the map and accuracy are left unchanged.
            if (location == null)
            {
                location = await _locationService.GetCachedLocation();
            }

            if (location != null)
            {
                _lastKnownLocation = location;
            }

            if (_lastKnownLocation == null)
            {
                return;
            }

            // Update the map to jump to current location
            this.CurrentLocation = new Location(_lastKnownLocation.Latitude - 0.000001, _lastKnownLocation.Longitude);
            this.CurrentLocation = new Location(_lastKnownLocation.Latitude, _lastKnownLocation.Longitude);
            this.ZoomToMeCounter++;

            UpdateGpsAccuracy(location);
        }
        catch (Exception)
        {
            //do nothing
        }
    }


    private void OnLocationChanged(object sender, LocationChangedEventArgs e)
    {
        UpdateGpsAccuracy(e.Location);

        // The map follows the user only until they pan manually. LocateMe resets this.
        if (this.HasManuallyPanned == false)
        {
            this.CurrentLocation = e.Location;
        }

        if (this.LaidTrackModel.Recording && e.HasMoved)
        {
            // AsyncContext.Run blocks this handler until the point is saved, so points are stored
            // one after another in arrival order.
            AsyncContext.Run(async () =>
            {
                await AddNewLocation(e.Location);
            });
        }
        // Updated after the point is stored. The timer's flag check reads this value.
        _lastKnownLocation = e.Location;
    }

    private async Task AddNewLocation(Location location)
    {
        // The distance is a running sum of straight-line segments. With a previous point 3.2 apart
        // and DistanceDog at 100, the total becomes 103.2. The first point adds nothing.
        if (!this.LaidTrackModel.trackId.HasValue) return;

        var lastPreviousLocation = this.LaidTrackModel.LocationsDog.LastOrDefault();
        if (lastPreviousLocation != null)
        {
            // Add distance between last location and latest location
            var curDistance = LocationService.DistanceBetweenLocations(lastPreviousLocation, location);
            this.DistanceDog = this.DistanceDog + curDistance;
        }

        // The running total is saved with each point, and the point is added to the in-memory path
        // only after the save.
        await _trackService.AddLocationToTrack(this.LaidTrackModel.trackId.Value, this.DistanceDog, TrackLocation.eTrackType.Dog, location);
        this.LaidTrackModel.LocationsDog.Add(location);
    }

    private async Task StartRecording()
    {
        // Without a start time this is the first start: the service starts the track, and the last
        // known position becomes the first dog point. With a start time it is a resume, and the
        // existing start time is kept.
        if (!this.LaidTrackModel.trackId.HasValue) return;

        // Clearing the stop time makes UpdateDogDuration count up to now again after a resume.
        this.LaidTrackModel.RecordingStoppedUtc = null;
        if(!this.LaidTrackModel.RecordingStartedUtc.HasValue)
        {
            if (this._distStepInterval > 0)
            {
                _audioService.SpeakAsync(AppRes.AudioAlert_RecordingStarted);
            }
            var updatedTrack = await _trackService.StartLaidTrack(this.LaidTrackModel.trackId.Value);
            this.LaidTrackModel.RecordingStartedUtc ??= updatedTrack.DogTrack.StartTimeUtc;

            if (_lastKnownLocation != null)
            {
                await AddNewLocation(_lastKnownLocation);
            }
        }
        else
        {
            if (this._distStepInterval > 0)
            {
                _audioService.SpeakAsync(AppRes.AudioAlert_RecordingResumed);
            }
            await _trackService.RestartDogTracking(this.LaidTrackModel.trackId.Value);
        }
        // Set last, so location events and the flag check begin only once the service has started
        // or restarted tracking.
        this.LaidTrackModel.Recording = true;
    }

    private async Task StopRecording()
    {
        if (!this.LaidTrackModel.trackId.HasValue) return;

        // Cleared first so OnLocationChanged stops adding points before the stop is saved. The
        // stop time freezes the displayed duration.
        this.LaidTrackModel.Recording = false;
        this.LaidTrackModel.RecordingStoppedUtc = DateTime.UtcNow;
        await _trackService.StopDogTracking(this.LaidTrackModel.trackId.Value);
    }

    #endregion



    #region Check Location Against Flag Proximity

    private void CheckFlagProximity()
    {
        lock (_checkFlagLock)
        {
            if (!this.LaidTrackModel.Recording) return;
            if (_lastKnownLocation == null) return;
            var locationFlags = this.LaidTrackModel.Articles;
            if (locationFlags == null) return;

            // When no flag is being timed, this picks the first unfound flag in list order that
            // lies within the distance limit and starts its timer.
            if (_currentFlagWithinRange == null)
            {
                var flagWithinRange = locationFlags.FirstOrDefault(f => f.IsFound == false && IsWithinRange(_lastKnownLocation, f.Location));
                if (flagWithinRange != null)
                {
                    _currentFlagWithinRange = flagWithinRange;
                    this._timeFlagAddedToRange = DateTime.Now;
                }
            }

            if (_currentFlagWithinRange == null)
            {
                return;
            }

            // If dog has walked away from the proximity distance, we remove current flag from radar and continue searching for next flag in list
            if (!IsWithinRange(_lastKnownLocation, _currentFlagWithinRange.Location))
            {
                _currentFlagWithinRange = null;
                return;
            }

            // has been within range long enough?
            if (HasBeenInRangeLongEnough(this._timeFlagAddedToRange))
            {
                if (this._distStepInterval > 0)
                {
                    // Not awaited, so the announcement does not delay the tick.
                    _audioService.SpeakAsync(AppRes.AudioAlert_MarkerFound);
                }
                // Set flag found;
                _currentFlagWithinRange.IsFound = true;

                // Save the flag as found in the database
                AsyncContext.Run(async () =>
                {
                    await _trackService.SetFlagStatus(this._trackId.Value, ConvertToFlagLocation(_currentFlagWithinRange));
                });
                _currentFlagWithinRange = null;
                
                // A new collection instance replaces the old one, so the Articles change
                // notification fires and the map redraws the found flag.
                this.LaidTrackModel.Articles = this.LaidTrackModel.Articles!.ToList().ToObservableCollection<ArticleLocation>();

            }
        }
    }

    private bool IsWithinRange(Location dogLocation, Location flagLocation)
    {
        return LocationService.DistanceBetweenLocations(dogLocation, flagLocation) <= this._proximityDistanceLimit;
    }

    /// <summary>
    /// Compared in local time, which is consistent with how _timeFlagAddedToRange is stamped.
    /// </summary>
    private bool HasBeenInRangeLongEnough(DateTime timeStamp)
    {
        return DateTime.Now.Subtract(timeStamp).TotalSeconds >= this._proximityTimeLimit;
    }

    #endregion

    #region Track Actions

    private async Task DeleteTrackAsync()
    {
        // Deletes without further confirmation; DeleteTrack asks the user first. Other pages learn
        // of the deletion through the messenger before this page closes.
        if (!this._trackId.HasValue) return;
        // Best to call the service directly
        await this._trackService.DeleteTrack(this._trackId.Value);

        WeakReferenceMessenger.Default.Send(new TrackDeletedMessage(this._trackId.Value, 0));

        await Shell.Current.GoToAsync("..");
    }

    private async Task EditTrackAsync()
    {
        await Shell.Current.GoToAsync($"{nameof(NewTrackSummaryPage)}?trackId={this._trackId}");
    }

    private async Task ExportAsGpxAsync()
    {
        if (!this._trackId.HasValue) return;

        // The export always writes to the same cache file name, so each export overwrites the
        // previous file before it is shared.
        string gpxContent = GpxTrackManager.Serialize(await _trackService.GetTrack(this._trackId.Value));
        string filePath = Path.Combine(Microsoft.Maui.Storage.FileSystem.CacheDirectory, "Track.gpx");
        await File.WriteAllTextAsync(filePath, gpxContent);

        await Share.Default.RequestAsync(new ShareFileRequest
        {
            Title = AppRes.Track_LaidTrack_ShareTrackAsGpxTitle,
            File = new ShareFile(filePath)
        });

        // Logged once the share request returns.
        _firebaseAnalyticsService.Log(EventName.track_share, ParamName.share_destination, "success");
        return;
    }

    #endregion

    #region IDisposable

    /// <summary>
    /// Clearing the location service here makes Init fetch a fresh one if the page is shown again.
    /// </summary>
    public void Dispose()
    {
        _gameLoop?.Dispose();
        _gameLoop = null;
        _locationService?.Dispose();
        _locationService = null;
        IsShowingUser = false;
    }

    #endregion

    /// <summary>
    /// Returns true to cancel the back navigation and false when this method has already popped the
    /// page itself. Leaving during recording needs confirmation and aborts the dog track through
    /// the service.
    /// </summary>
    internal async Task<bool> OnBackNavigationRequest()
    {
        // If no recording has been started, we're good to navigate back to previous page
        if (!this.LaidTrackModel.Recording)
        {
            await Shell.Current.Navigation.PopAsync();
            return false;
        }

        var confirmed = await _messageService.ConfirmAsync(_localizer.GetString("Track_LaidTrack_AbortTrackTitle"), _localizer.GetString("Track_LaidTrack_AbortTrackMessage"), _localizer.GetString("Core_NoButton"), _localizer.GetString("Core_YesButton"));
        if (confirmed)
        {
            // Cleared before aborting, so location events stop adding points while the abort is
            // saved.
            this.LaidTrackModel.Recording = false;
            await _trackService.AbortDogTrack(this.LaidTrackModel.trackId!.Value);
            await Shell.Current.Navigation.PopAsync();
            return false;
        }
        else
        {
            //do not navigate back
            return true;
        }
    }
}
