/*
 * Runs the map screen where a person's track is recorded. Init sets the map type and record
 * button, starts the location service, resumes the last laying track from storage if one exists,
 * and then starts a 100 ms timer that refreshes the duration and blinks the record button. While
 * recording, location events from LocationService add points through TrackService, add to Distance
 * and trigger spoken distance milestones. Articles are dropped at the last recorded point.
 * Stopping asks for confirmation and then opens the summary page. NewTrackModel,
 * _lastKnownLocation and the milestone counters are shared by the timer thread, location events
 * and commands.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DogTracks.Helper;
using DogTracks.Locations;
using DogTracks.Messages;
using DogTracks.Services;
using DogTracks.Shared;
using BrilaTix.DbServices.Models;
using BrilaTix.Helpers;
using BrilaTix.Services;
using BrilaTix.Shared;
using Microsoft.Maui.Maps;
using System.Timers;
using System.Web;
using Nito.AsyncEx;
using static BrilaTix.DbServices.Models.TrackLocation;
using DogTracks.Resources.Localization;
using System.Collections.ObjectModel;
using Microsoft.Maui.Devices.Sensors;
using Location = Microsoft.Maui.Devices.Sensors.Location;
using TrackHelper = DogTracks.Helper.TrackHelper;
using DogTracks.Track.NewTrackSummary;

namespace DogTracks.Track.NewTrack;

[QueryProperty(nameof(NewTrackModel), nameof(NewTrackModel))]
public partial class NewTrackViewModel : BasePageViewModel, IDisposable
{
    private readonly TrackService _trackService;
    private readonly IMessageService _messageService;
    private readonly AudioService _audioService;
    private readonly GpsAllocationPopup _gpsAllocationPopup;
    private readonly ILocalizer _localizer;

    /// <summary>
    /// Nullable because Dispose disposes and clears it; Init resolves a new one from the service
    /// provider when the page is shown again.
    /// </summary>
    private LocationService? _locationService;
    private readonly BackgroundSettingsService _backgroundSettingsService;

    /// <summary>
    /// Most recent fix from the location service, kept whether or not recording is on; LocateMe,
    /// StartRecording and the accuracy check in InitOnce read it.
    /// </summary>
    private Location? _lastKnownLocation;
    /// <summary>
    /// Raises Elapsed on a thread-pool thread, so its handler runs off the UI thread.
    /// </summary>
    private System.Timers.Timer? _gameLoop;

    /// <summary>
    /// Spoken milestones: _distStepInterval is the audio interval setting (0 or less turns
    /// announcements off), _distStepCounter is the latest multiple of it reached, and
    /// _distPrevCounter is the last one spoken.
    /// </summary>
    private int _distStepCounter;
    private int _distPrevCounter;
    private int _distStepInterval;

    /// <summary>
    /// ToggleRecordButton alternates these two images while recording.
    /// </summary>
    private const string BUTTON_REC_OFF = "button_record_off.png";
    private const string BUTTON_REC_ON = "button_record_on.png";

    public IUserViewModel User { get; }

    [ObservableProperty]
    public double distance;

    [ObservableProperty]
    public double distanceFromArticle;

    [ObservableProperty]
    public NewTrackModel newTrackModel = new NewTrackModel();

    [ObservableProperty]
    private string duration;

    [ObservableProperty]
    private string recordButtonImageSource;

    [ObservableProperty]
    public double gpsAccuracy;

    [ObservableProperty]
    private Location currentLocation;

    /// <summary>
    /// Counters rather than flags, so each repeated zoom request still changes the value and raises
    /// a notification.
    /// </summary>
    [ObservableProperty]
    public int zoomToMeCounter;

    [ObservableProperty]
    public int zoomToExtentCounter;

    [ObservableProperty]
    private MapType mapType;

    [ObservableProperty]
    public bool showBottomSheetBool;

    [ObservableProperty]
    public bool showArticleBottomSheetBool;

    [ObservableProperty]
    public object selectedArticle;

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

    /// <summary>
    /// While true, OnLocationChanged stops moving CurrentLocation, so the map is not pulled back to
    /// the user.
    /// </summary>
    [ObservableProperty]
    public bool hasManuallyPanned;

    [ObservableProperty]
    public bool isShowingUser = true;

    public NewTrackViewModel(TrackService trackService, IMessageService messageService, AudioService audioService, GpsAllocationPopup gpsAllocationPopup, LocationService locationService, BackgroundSettingsService backgroundSettingsService, IUserViewModel user, ILocalizer localizer, IFirebaseAnalyticsService firebaseAnalyticsService)
        : base(firebaseAnalyticsService)
    {
        _trackService = trackService;
        _messageService = messageService;
        _audioService = audioService;
        _gpsAllocationPopup = gpsAllocationPopup;
        _locationService = locationService;
        _backgroundSettingsService = backgroundSettingsService;
        _localizer = localizer;

        // Read once here, so a later change to the setting does not reach this instance.
        _distStepInterval = SettingsHelper.AudioInterval;

        User = user;
    }

    /// <summary>
    /// Shows the GPS popup when the last known fix fails TrackHelper's accuracy check, including
    /// when there is no fix at all.
    /// </summary>
    protected override async Task InitOnce()
    {
        if (!TrackHelper.IsAcceptableGpsAccuracy(_lastKnownLocation))
        {
            DisplayGpsAllocationPopup();
        }
    }

    protected override async Task Init()
    {
        // Dispose sets _locationService to null, so a page shown again needs a fresh instance
        // before InitLocationService subscribes to it.
        _locationService ??= ServiceProvider.GetService<LocationService>();
        if (await _backgroundSettingsService.NeedsAdjustment())
        {
            await _messageService.BackgroundSettingsAsync(_backgroundSettingsService);
        }

        InitControls();
        InitRecordButton();
        // TryLoadLayingTrack sets up Locations, and the timer starts only after that, so its first
        // ticks already show a resumed track's duration.
        await InitLocationService();
        await TryLoadLayingTrack();
        InitGameLoop();

        SelectedArticleCommand = new RelayCommand(OnSelectedArticle);
    }

    public void OnSelectedArticle()
    {
        // Casts SelectedArticle to ArticleLocation; the sheet title is the article id as text.
        var articleLocation = (ArticleLocation)SelectedArticle;
        ArticleTitle = articleLocation.ArticleId.ToString();
        ArticleDistanceFromStart = articleLocation.DistanceFromStart;
        ArticleDistanceFromPreviousArticle = articleLocation.DistanceFromPrevArticle;
        ShowArticleBottomSheet();
    }

    [RelayCommand]
    public async Task LocateMeAsync()
    {
        // Setting true then false gives two change notifications and leaves auto-follow on.
        HasManuallyPanned = true;
        HasManuallyPanned = false;
        if (_lastKnownLocation == null)
        {
            await _messageService.AlertAsync(_localizer.GetString("Track_NewTrack_MissingLocationTitle"), _localizer.GetString("Track_NewTrack_MissingLocationMessage"));
            return;
        }

        // Assigning a point 0.000001 degrees south and then the real fix gives two separate
        // updates, even when the fix equals the value already shown.
        CurrentLocation = new Location(_lastKnownLocation.Latitude - 0.000001, _lastKnownLocation.Longitude);
        CurrentLocation = new Location(_lastKnownLocation.Latitude, _lastKnownLocation.Longitude);
        ZoomToMeCounter++;
    }

    [RelayCommand]
    public async Task Record()
    {
        // Record does not stop recording; it only asks for confirmation, and DoneRecording or
        // ContinueRecording handles the answer.
        if (this.NewTrackModel.Recording)
        {
            ShowConfirmStopRecording = true;
        }
        else
        {
            await StartRecording();
        }
    }

    [RelayCommand]
    public void ZoomToExtent()
    {
        HasManuallyPanned = true;
        ZoomToExtentCounter++;
    }

    [RelayCommand]
    public void ToggleMapType()
    {
        // Cycles Street to Hybrid to Satellite to Street; any other map type goes back to Street.
        switch (MapType)
        {
            case MapType.Street:
                MapType = MapType.Hybrid;
                break;
            case MapType.Hybrid:
                MapType = MapType.Satellite;
                break;
            default:
                MapType = MapType.Street;
                break;
        }
    }

    [RelayCommand]
    public async void DropArticle()
    {
        // An article is placed at the last recorded point, so one needs active recording and at
        // least one point.
        if (!this.NewTrackModel.Recording)
        {
            return;
        }

        if (this.NewTrackModel?.Locations == null || this.NewTrackModel.Locations.Count < 1)
        {
            return;
        }

        await AddNewArticleLocation();
    }

    [RelayCommand]
    public void ContinueRecording()
    {
        ShowConfirmStopRecording = false;
    }

    [RelayCommand]
    public async Task DoneRecording()
    {
        if (_distStepInterval > 0)
        {
            // Not awaited, so stopping and navigation go ahead while the message plays.
            _audioService.SpeakAsync(AppRes.AudioAlert_RecordingStopped);
        }

        ShowConfirmStopRecording = false;
        await StopRecording();
        // callbackPath "../.." is URL-encoded so its slashes survive inside the query string.
        await Shell.Current.GoToAsync($"{nameof(NewTrackSummaryPage)}?trackId={this.NewTrackModel.TrackId}&callbackPath={HttpUtility.UrlEncode("../..")}");
    }

    [RelayCommand]
    private void ShowBottomSheet()
    {
        // Toggles rather than opens, so the same command also closes the sheet.
        ShowBottomSheetBool = !ShowBottomSheetBool;
    }

    [RelayCommand]
    public void HideBottomSheet()
    {
        ShowBottomSheetBool = false;
    }

    [RelayCommand]
    private void ShowArticleBottomSheet()
    {
        ShowArticleBottomSheetBool = !ShowArticleBottomSheetBool;
    }

    [RelayCommand]
    public void HideArticleBottomSheet()
    {
        ShowArticleBottomSheetBool = false;
    }

    [RelayCommand]
    public async Task DeleteArticle()
    {
        ShowArticleBottomSheetBool = false;
        if (!this.NewTrackModel.trackId.HasValue || SelectedArticle == null)
        {
            return;
        }

        // Articles is rebuilt from the flags the service returns rather than by removing one item
        // locally.
        var newFlags = await _trackService.RemoveArticleFromTrack(this.NewTrackModel.trackId.Value, ((ArticleLocation)SelectedArticle).ArticleId.Value);
        this.NewTrackModel.Articles = TrackHelper.ConvertFlagsToArticleLocation(newFlags).ToObservableCollection();
    }

    [RelayCommand]
    private async void DeleteTrack()
    {
        ShowBottomSheetBool = false;

        var answer = await _messageService.ConfirmAsync(_localizer.GetString("Track_NewTrack_DeleteTrackTitle"), _localizer.GetString("Track_NewTrack_DeleteTrackMessage"));
        if (!answer)
        {
            return;
        }

        await DeleteTrackAsync();
    }

    private void InitControls()
    {
        // Hybrid wins when both map settings are on; with neither, the map is Street.
        if (SettingsHelper.UseMapHybrid)
        {
            MapType = MapType.Hybrid;
        }
        else if (SettingsHelper.UseMapSatellite)
        {
            MapType = MapType.Satellite;
        }
        else
        {
            MapType = MapType.Street;
        }
    }

    private void DisplayGpsAllocationPopup()
    {
        try
        {
            // The popup's "no GPS" button leaves this page by going back one level.
            _gpsAllocationPopup.NoGpsButtonClicked += async (s, e) => await Shell.Current.GoToAsync("..");
            Shell.Current.ShowPopup(_gpsAllocationPopup);
        }
        catch (Exception ex)
        {
        }
    }

    private async Task TryLoadLayingTrack()
    {
        var track = await _trackService.GetLastLayingTrack();
        // Locations is reset to an empty collection before the null check, so later LastOrDefault
        // and Add calls work even when no track is resumed.
        this.NewTrackModel.Locations = new ObservableCollection<Location>();

        if (track == null)
        {
            return;
        }

        this.NewTrackModel.TrackId = track.TrackId;
        this.NewTrackModel.RecordingStartedUtc = track.PersonTrack.StartTimeUtc;
        this.NewTrackModel.Articles = TrackHelper.ConvertFlagsToArticleLocation(track.Flags).ToObservableCollection();
        this.NewTrackModel.Locations = TrackHelper.ConvertTrackLocationToLocation(track.PersonTrack.TrackLocations).ToObservableCollection();
        // Distance starts from the stored length, so new points add to the resumed total.
        Distance = track.PersonTrack.Length;

        UpdateDuration();
    }

    private void InitRecordButton()
    {
        RecordButtonImageSource = BUTTON_REC_OFF;
    }

    private void InitGameLoop()
    {
        // setup a timer
        _gameLoop?.Dispose();
        // 100 ms interval; the handler only reads the model and sets bound properties.
        _gameLoop = new System.Timers.Timer(100);
        _gameLoop.Elapsed += OnTimedEvent;
        _gameLoop.Enabled = true;
    }

    private void OnTimedEvent(object? source, ElapsedEventArgs e)
    {
        UpdateDuration();
        ToggleRecordButton();
    }

    private void UpdateDuration()
    {
        // While recording, the stop time is now. After stopping, it is the stored stop time. With
        // no start time both sides are now and the duration is zero. For example, a start at
        // 10:00:00 and now 10:05:30 gives 5 min 30 s.
        var stop = this.NewTrackModel?.RecordingStoppedUtc ?? DateTime.UtcNow;
        var start = this.NewTrackModel?.RecordingStartedUtc ?? DateTime.UtcNow;
        TimeSpan ts = stop - start;
        Duration = DateFormatHelper.FormatDurationShort(ts);
    }

    private void UpdateGpsAccuracy(Location? location)
    {
        // Called from location events and init on any thread, so bound values are set on the main
        // thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            var accuracy = location?.Accuracy;
            GpsAccuracy = accuracy ?? 0; // used for binding
            _gpsAllocationPopup?.SetGpsAccuracy(accuracy); // used to update popup
        });
    }

    private void ToggleRecordButton()
    {
        if (!this.NewTrackModel.Recording)
        {
            return;
        }

        // The image changes with the current second: even seconds show ON, odd seconds OFF, so the
        // button blinks on a two-second cycle.
        var isTimeEven = DateTime.UtcNow.Second % 2 == 0;

        RecordButtonImageSource = isTimeEven ? BUTTON_REC_ON : BUTTON_REC_OFF;
    }

    private async Task InitLocationService()
    {
        try
        {
            _locationService!.OnLocationChangedEvent += OnLocationChanged;
            _locationService!.InitLocations();

            // Uses a fresh fix first and falls back to the cached one; if both are null, the map
            // and _lastKnownLocation stay as they were.
            var currentLocation = await _locationService.GetCurrentLocation();
            if (currentLocation == null)
            {
                currentLocation = await _locationService.GetCachedLocation();
            }

            if (currentLocation != null)
            {
                _lastKnownLocation = currentLocation;
                UpdateGpsAccuracy(currentLocation);
                CurrentLocation = currentLocation;
                ZoomToMeCounter++;
            }
        }
        catch (Exception ex) 
        {
            // Any failure while starting the location service ends in a generic error alert and no
            // rethrow.
            await _messageService.AlertAsync(_localizer.GetString("Core_ErrorTitleLabel"), _localizer.GetString("Core_ErrorMessageLabel"));
        }
    }

    private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
    {
        UpdateGpsAccuracy(e.Location);
        // Follows the user only until they pan the map themselves.
        if (!HasManuallyPanned)
        {
            CurrentLocation = e.Location;
        }

        if (this.NewTrackModel.Recording && e.HasMoved)
        {
            // AsyncContext.Run blocks this event handler until the point is stored, so points are
            // added one at a time in event order.
            AsyncContext.Run(async () =>
            {
                await AddNewLocation(e.Location);
            });
        }

        _lastKnownLocation = e.Location;
    }

    private async Task AddNewLocation(Location? location)
    {
        // No track means nowhere to store the point, so nothing is recorded.
        if (!this.NewTrackModel.TrackId.HasValue)
        {
            return;
        }

        var lastLocation = this.NewTrackModel.Locations.LastOrDefault();
        // The first point adds no distance. Later points add the step from the previous point.
        // DistanceFromArticle is Distance minus the last article's distance from start, for
        // example 120 − 80 = 40, or 0 when there are no articles.
        if (lastLocation != null)
        {
            var newDist = LocationService.DistanceBetweenLocations(lastLocation, location);
            Distance += newDist;

            var distStart = Distance;
            var lastArticlePoint = this.NewTrackModel.Articles.LastOrDefault()?.DistanceFromStart;
            var dist = lastArticlePoint == null ? (double?)null : distStart - lastArticlePoint.Value;
            DistanceFromArticle = dist ?? 0;
        }

        // The point is stored with the cumulative distance at that moment.
        await _trackService.AddLocationToTrack(this.NewTrackModel.TrackId.Value, Distance, BrilaTix.DbServices.Models.TrackLocation.eTrackType.Person, location);
        this.NewTrackModel.Locations.Add(location);

        if (_distStepInterval > 0)
        {
            // The distance is converted by DistanceInUnit and cut to an int. For example, with
            // interval 50 and 137 the step is 100; if the last spoken step was 50, "100" is spoken
            // and remembered, so each milestone is spoken once.
            var distanceValue = DistanceFormatHelper.DistanceInUnit(Distance);
            _distStepCounter = GetStepIncrement((int)distanceValue, _distStepInterval);

            if (_distStepCounter > _distPrevCounter)
            {
                string message = DistanceFormatHelper.FormatDistanceInUnitLong(_distStepCounter);
                _audioService.SpeakAsync(message);
                _distPrevCounter = _distStepCounter;
            }
        }
    }

    private static int GetStepIncrement(int value, int step)
    {
        // Rounds down to a multiple of step, for example (137, 50) gives 100; step must be
        // nonzero, which the caller's check ensures.
        return value - (value % step);
    }

    private async Task AddNewArticleLocation()
    {
        if (!this.NewTrackModel.TrackId.HasValue || this.NewTrackModel.Locations.Count == 0)
        {
            return;
        }

        var location = this.NewTrackModel.Locations.LastOrDefault();
        // The article is stored at the last recorded point, not the latest GPS fix.
        var flag = await _trackService.AddArticleToTrack(this.NewTrackModel.TrackId.Value, location, BrilaTix.DbServices.Models.FlagLocation.eFlagStatus.Undefined);

        double distStart = flag.GetDistanceFromStart();
        var lastArticlePoint = this.NewTrackModel.Articles.LastOrDefault()?.DistanceFromStart;
        // Distance from the previous article; the first article gets 0. For example, a new flag at
        // 250 after one at 180 gives 70.
        var dist = lastArticlePoint == null ? 0 : distStart - lastArticlePoint.Value;
        var newArticle = new ArticleLocation(flag.Id, location, dist, distStart, false);
        this.NewTrackModel.Articles.Add(newArticle);
    }

    private async Task StartRecording()
    {
        // An existing TrackId means resume: the model, points and start time stay, so time spent
        // paused still counts in the duration.
        if (this.NewTrackModel?.TrackId != null)
        {
            if (_distStepInterval > 0)
            {
                _audioService.SpeakAsync(AppRes.AudioAlert_RecordingResumed);
            }
        }
        else
        {
            if (_distStepInterval > 0)
            {
                _audioService.SpeakAsync(AppRes.AudioAlert_RecordingStarted);
            }

            var track = await _trackService.CreateNewTrack(User?.Id);
            // A new track replaces the whole model, so bindings see a new NewTrackModel with empty
            // collections.
            this.NewTrackModel = new NewTrackModel
            {
                TrackId = track.TrackId,
                RecordingStartedUtc = track.PersonTrack.StartTimeUtc ?? DateTime.UtcNow,
                Articles = new ObservableCollection<ArticleLocation>(),
                Locations = new ObservableCollection<Location>()
            };
            // Seeds the track with the last known fix so it starts where the user stands.
            if (_lastKnownLocation != null)
            {
                await AddNewLocation(_lastKnownLocation);
            }
        }

        // Clearing the stop time makes UpdateDuration count up to now again.
        this.NewTrackModel.RecordingStoppedUtc = null;
        this.NewTrackModel.Recording = true;
    }

    private async Task StopRecording()
    {
        // Recording is turned off before the service call, so location events stop adding points
        // while the stop is saved.
        this.NewTrackModel.Recording = false;
        this.NewTrackModel.RecordingStoppedUtc = DateTime.UtcNow;
        if (!this.NewTrackModel.TrackId.HasValue)
        {
            return;
        }

        await _trackService.StopPersonTracking(this.NewTrackModel.TrackId.Value);
    }

    private async Task DeleteTrackAsync()
    {
        if (!this.NewTrackModel.TrackId.HasValue)
        {
            return;
        }

        await _trackService.DeleteTrack(this.NewTrackModel.TrackId.Value);
        // Tells other listeners the track is gone before leaving the page.
        WeakReferenceMessenger.Default.Send(new TrackDeletedMessage(this.NewTrackModel.TrackId.Value, 0));
        await Shell.Current.GoToAsync("..");
    }

    public void Dispose()
    {
        _gameLoop?.Dispose();
        // Clearing the field makes the next Init resolve a new location service.
        _locationService?.Dispose();
        _locationService = null;
        IsShowingUser = false;
    }

    /// <summary>
    /// Returns true when back navigation should be blocked, because the user chose not to abort; it
    /// returns false after this page has popped itself.
    /// </summary>
    internal async Task<bool> OnBackNavigationRequest()
    {
        if (this.NewTrackModel.Recording == false)
        {
            await Shell.Current.Navigation.PopAsync();
            return false;
        }

        var answer = await _messageService.ConfirmAsync(_localizer.GetString("Track_NewTrack_AbortTrackTitle"), _localizer.GetString("Track_NewTrack_AbortTrackMessage"), _localizer.GetString("Core_NoButton"), _localizer.GetString("Core_YesButton"));
        if (answer)
        {
            this.NewTrackModel.Recording = false;

            // The track is aborted in storage before the page is popped.
            await _trackService.AbortPersonTrack(this.NewTrackModel.TrackId.Value);
            await Shell.Current.Navigation.PopAsync();

            return false;
        }

        return true;
    }
}
