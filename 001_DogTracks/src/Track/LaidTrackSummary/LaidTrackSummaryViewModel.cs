/*
 * Backs the summary page shown after a track is laid. Shell navigation passes in the track id and
 * an optional return route. On first initialisation it loads the dog list and then the track into
 * LaidTrackSummaryModel. The user can then edit the found articles and the three weather entries
 * through bottom sheets. Save validates the form, completes the track through TrackService,
 * broadcasts messages and navigates away. LoadTrack and Save both depend on _trackId, which only
 * ApplyQueryAttributes sets.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DogTracks.Helper;
using DogTracks.Messages;
using DogTracks.Services;
using DogTracks.Shared;
using BrilaTix.Enums;
using BrilaTix.Services;
using System.Collections.ObjectModel;

namespace DogTracks.Track.LaidTrackSummary;

public partial class LaidTrackSummaryViewModel : BasePageViewModel, IQueryAttributable
{
    /// <summary>
    /// Keys compared against Weather.Type by GetWeather and SelectedWeatherTapped to tell the three
    /// weather entries apart.
    /// </summary>
    private const string WEATHER = "WEATHER";
    private const string WIND = "WIND";
    private const string WIND_DIRECTION = "WIND_DIRECTION";

    private readonly TrackService _trackService;
    private readonly DogService _dogService;
    private readonly IMessageService _messageService;
    private readonly ILocalizer _localizer;
    /// <summary>
    /// Stays 0 until ApplyQueryAttributes runs.
    /// </summary>
    private long _trackId;
    /// <summary>
    /// Route passed to Shell after a successful save; ".." when the query gives none.
    /// </summary>
    private string _callbackPath;

    [ObservableProperty]
    public LaidTrackSummaryModel laidTrackSummaryModel = new LaidTrackSummaryModel();
    [ObservableProperty]
    public bool hasDogs;
    [ObservableProperty]
    public ObservableCollection<DogSummaryModel> dogSummaryListModel = new ObservableCollection<DogSummaryModel>();
    [ObservableProperty]
    public DogSummaryModel selectedDog;
    [ObservableProperty]
    public ArticleLocation selectedArticle;
    [ObservableProperty]
    public Weather selectedWeather;
    [ObservableProperty]
    public bool showArticleBottomSheetBool;
    [ObservableProperty]
    public bool showWeatherBottomSheetBool;
    [ObservableProperty]
    public bool showWindBottomSheetBool;
    [ObservableProperty]
    public bool showWindDirectionBottomSheetBool;

    public LaidTrackSummaryViewModel(TrackService trackService, DogService dogService, IMessageService messageService,
        ILocalizer localizer, IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
    {
        _trackService = trackService;
        _dogService = dogService;
        _messageService = messageService;
        _localizer = localizer;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Throws if "trackId" is missing or not numeric. The callback path arrives URL-encoded, so
        // it is decoded before use.
        _trackId = long.Parse((string)query["trackId"]);
        _callbackPath = query.ContainsKey("callbackPath") ? System.Web.HttpUtility.UrlDecode((string)query["callbackPath"]) : "..";
    }

    protected override async Task InitOnce()
    {
        Loading = true;
        try
        {
            // Dogs must load first, because LoadTrack selects the track's dog from
            // DogSummaryListModel.
            await LoadDogs();
            await LoadTrack();
        }
        finally
        {
            // Runs even when loading throws, so the busy indicator is always cleared.
            Loading = false;
        }
    }

    private async Task LoadDogs()
    {
        var dogs = await _dogService.GetAllDogs();
        DogSummaryListModel = dogs.Select(d => new DogSummaryModel { Id = d.DogId, Name = d.Name }).ToObservableCollection();
        // Decides whether validation and saving use a picked dog or a typed dog name.
        HasDogs = DogSummaryListModel.Any();
    }

    private async Task LoadTrack()
    {
        var track = await _trackService.GetTrack(_trackId);
        // Dog is read null-conditionally, so a track without a dog gives DogName null. Weathers is
        // built in the fixed order weather, wind, wind direction.
        LaidTrackSummaryModel = new LaidTrackSummaryModel
        {
            TrackId = track.TrackId,
            TrackName = track.Name,
            DogName = track.Dog?.Name,
            RecordingStartedUtc = track.DogTrack.StartTimeUtc,
            RecordingStoppedUtc = track.DogTrack.EndTimeUtc,
            DistancePerson = track.PersonTrack.Length,
            DistanceDog = track.DogTrack.Length,
            DurationPerson = track.PersonTrack.Duration,
            DurationDog = track.DogTrack.Duration,
            Duration = DateFormatHelper.FormatDurationShort(track.DogTrack.Duration),
            TrackNotes = track.Description,
            Articles = TrackHelper.ConvertFlagsToArticleLocation(track.Flags).ToObservableCollection(),
            Weathers = new ObservableCollection<Weather>
            {
                TrackHelper.ConvertToWeather(track.Weather),
                TrackHelper.ConvertToWind(track.Wind),
                TrackHelper.ConvertToWindDirection(track.WindDirection),
            },
            Temperature = track.Temperature,
            ShowTemperature = track.Temperature.HasValue,
        };
        // Null when the track has no dog or its dog is not in the list. For example, dog id 5
        // against a list holding 3 and 7 gives null, so validation will demand a choice.
        SelectedDog = DogSummaryListModel.FirstOrDefault(d => d.Id == track.Dog?.DogId);
    }

    [RelayCommand]
    public async Task Save()
    {
        Loading = true;
        try
        {
            // Each failing check has already shown its alert, so the page simply stays open.
            if (!await ValidateFormAsync())
            {
                return;
            }

            if (!await SaveTrackToDB())
            {
                return;
            }

            // Notifies listeners with this track's id before leaving the page, then switches the
            // tab bar to My Tracks.
            WeakReferenceMessenger.Default.Send(new CompletedTrackAddedMessage(_trackId));
            await Shell.Current.GoToAsync(_callbackPath);
            WeakReferenceMessenger.Default.Send(new SwitchTabBarMessage(Tabs.MyTracks));
        }
        finally
        {
            Loading = false;
        }
    }

    private async Task<bool> ValidateFormAsync()
    {
        // Checks run in order and only the first failure is reported: a track name, then a picked
        // dog when dogs exist, otherwise a typed dog name.
        if (string.IsNullOrWhiteSpace(LaidTrackSummaryModel.TrackName))
        {
            await _messageService.AlertAsync(_localizer.GetString("Track_LaidTrackSummary_TrackNameMissingTitle"),
                _localizer.GetString("Track_LaidTrackSummary_TrackNameMissingMessage"));
            return false;
        }

        if (HasDogs && SelectedDog == null)
        {
            await _messageService.AlertAsync(_localizer.GetString("Track_LaidTrackSummary_DogMissingTitle"),
                _localizer.GetString("Track_LaidTrackSummary_DogMissingMessage"));
            return false;
        }

        if (!HasDogs && string.IsNullOrWhiteSpace(LaidTrackSummaryModel.DogName))
        {
            await _messageService.AlertAsync(_localizer.GetString("Track_LaidTrackSummary_DogNameMissingTitle"),
                _localizer.GetString("Track_LaidTrackSummary_DogNameMissingMessage"));
            return false;
        }

        return true;
    }

    private async Task<bool> SaveTrackToDB()
    {
        try
        {
            // With no dogs loaded, the typed name is looked up or created through DogService. The
            // `!` only silences the nullable warning, so `.Value` throws if the id has no value.
            // Such exceptions, like any from the service calls, land in the catch below.
            var dogId = HasDogs ? SelectedDog.Id : (await _dogService.GetOrCreateDog(LaidTrackSummaryModel.DogName)).DogId;
            await _trackService.CompleteLaidTrack(_trackId, LaidTrackSummaryModel.TrackName, dogId!.Value,
                TrackHelper.ConvertToFlagLocation(LaidTrackSummaryModel.Articles),
                LaidTrackSummaryModel.TrackNotes,
                TrackHelper.ConvertToWeather(GetWeather(WEATHER).Key),
                TrackHelper.ConvertToWind(GetWeather(WIND).Key),
                TrackHelper.ConvertToWindDirection(GetWeather(WIND_DIRECTION).Key));
            return true;
        }
        catch (Exception)
        {
            // Any failure shows a generic error alert and returns false, so Save neither sends
            // messages nor navigates.
            await _messageService.AlertAsync(_localizer.GetString("Core_ErrorTitleLabel"), _localizer.GetString("Core_ErrorMessageLabel"));
            return false;
        }
    }

    /// <summary>
    /// First throws InvalidOperationException when no entry has the requested type.
    /// </summary>
    private Weather GetWeather(string type) => LaidTrackSummaryModel.Weathers.First(w => w.Type == type);

    private void SetWeatherItem(Weather weather)
    {
        // Replacing by index keeps the entry's position, so the three entries stay in their
        // original order.
        var index = LaidTrackSummaryModel.Weathers.IndexOf(GetWeather(weather.Type));
        LaidTrackSummaryModel.Weathers[index] = weather;
    }

    [RelayCommand]
    public void SelectedArticleTapped()
    {
        // A tap with no article selected is ignored.
        if (SelectedArticle == null) return;
        ShowArticleBottomSheetBool = true;
    }

    [RelayCommand]
    public void ToggleSelectedArticle()
    {
        // The sheet is hidden before the null check, so it closes even when the selection is gone.
        ShowArticleBottomSheetBool = false;
        if (SelectedArticle == null) return;
        SelectedArticle.IsFound = !SelectedArticle.IsFound;
    }

    [RelayCommand]
    public void DeleteSelectedArticle()
    {
        ShowArticleBottomSheetBool = false;
        if (SelectedArticle == null) return;
        LaidTrackSummaryModel.Articles.Remove(SelectedArticle);
        // TrackHelper recomputes distances over the remaining articles after the removal.
        TrackHelper.RecalculateDistances(LaidTrackSummaryModel.Articles);
    }

    [RelayCommand]
    public void HideArticleBottomSheet()
    {
        ShowArticleBottomSheetBool = false;
    }

    [RelayCommand]
    public void SelectedWeatherTapped()
    {
        // At most one sheet opens, the one matching the tapped entry's type. None opens when
        // nothing is selected or the type matches no key.
        ShowWeatherBottomSheetBool = SelectedWeather?.Type == WEATHER;
        ShowWindBottomSheetBool = SelectedWeather?.Type == WIND;
        ShowWindDirectionBottomSheetBool = SelectedWeather?.Type == WIND_DIRECTION;
    }

    [RelayCommand]
    public void SetWeather(eWeather weather)
    {
        ShowWeatherBottomSheetBool = false;
        // The converted value replaces whichever entry has the same Type, via SetWeatherItem.
        SetWeatherItem(TrackHelper.ConvertToWeather(weather));
    }

    [RelayCommand]
    public void HideWeatherBottomSheet()
    {
        ShowWeatherBottomSheetBool = false;
    }

    [RelayCommand]
    public void SetWind(eWind wind)
    {
        ShowWindBottomSheetBool = false;
        // Same replace-by-type path as SetWeather, for the wind entry.
        SetWeatherItem(TrackHelper.ConvertToWind(wind));
    }

    [RelayCommand]
    public void HideWindBottomSheet()
    {
        ShowWindBottomSheetBool = false;
    }

    [RelayCommand]
    public void SetWindDirection(eWindDirection windDirection)
    {
        ShowWindDirectionBottomSheetBool = false;
        // Same replace-by-type path, for the wind direction entry.
        SetWeatherItem(TrackHelper.ConvertToWindDirection(windDirection));
    }

    [RelayCommand]
    public void HideWindDirectionBottomSheet()
    {
        ShowWindDirectionBottomSheetBool = false;
    }
}
