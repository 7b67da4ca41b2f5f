/*
 * Loads a track file passed in through Shell navigation, lets the user shift its times between UTC
 * and local time, and saves it through the track service. Init reads the file at TrackData's local
 * path and tries the Trx parser first, falling back to Gpx when that throws. Only the Gpx path
 * shows the advanced button and may switch on the local-time shift. The AdjustToLocalTime setter
 * rewrites timestamps in the loaded Track, so Track must be set before it changes.
 */
using Microsoft.Maui.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DogTracks.Services;
using DogTracks.Shared;
using BrilaTix.Services;
using BrilaTix.Shared;
using System;
using System.Threading.Tasks;

namespace DogTracks.Track.ImportTrack;

[QueryProperty(nameof(TrackData), "trackData")]
public partial class ImportTrackViewModel : BasePageViewModel
{
    readonly TrackService _trackService;
    readonly IMessageService _messagingService;
    readonly ILocalizer _localizer;
    readonly IUserViewModel _user;
    [ObservableProperty]
    public Uri trackData;
    [ObservableProperty]
    public BrilaTix.DbServices.Models.Track track;

    [ObservableProperty]
    public bool showAdvancedButton;
    [ObservableProperty]
    public bool showAdjustToLocalTime;

    private bool adjustToLocalTime;

    public ImportTrackViewModel(TrackService trackService, IMessageService messageService, IUserViewModel userViewModel, ILocalizer localizer, IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
    {
        _trackService = trackService;
        _messagingService = messageService;
        _localizer = localizer;
        _user = userViewModel;
    }

    protected override async Task Init()
    {
        try
        {
            // A failure reading the file or in both parsers lands in the outer catch, skips the
            // file cleanup, shows the error alert and leaves Track unset.
            var xml = System.IO.File.ReadAllText(TrackData.LocalPath);
            try
            {
                Track = _trackService.GetTrackFromTrx(xml);
            }
            catch
            {
                Track = _trackService.GetTrackFromGpx(xml);
                ShowAdvancedButton = true;
                // A start time in the future turns the shift on, and the setter applies it to the
                // times at once.
                AdjustToLocalTime = Track.PersonTrack.StartTimeUtc > DateTime.UtcNow;
            }
            // Reached only after a successful parse.
            DeleteAllTrxFiles();
        }
        catch (Exception)
        {
            await _messagingService.AlertAsync(Resources.Localization.AppRes.Track_ImportTrack_ImportErrorTitle, Resources.Localization.AppRes.Track_ImportTrack_ImportErrorMessage);
        }
    }

    [RelayCommand]
    public void ShowAdvanced()
    {
        // Each call flips whether the local-time option is visible.
        ShowAdjustToLocalTime = !ShowAdjustToLocalTime;
    }

    public bool AdjustToLocalTime
    {
        get => adjustToLocalTime;
        set
        {
            // Only a real change shifts the times, so assigning the same value twice does not
            // shift them twice.
            if (value != adjustToLocalTime)
            {
                // Turning on adds UtcNow minus Now and turning off adds the reverse, so toggling
                // twice restores the times; at UTC+2, on subtracts two hours and off adds them
                // back.
                AdjustTrackTimes(value ? DateTime.UtcNow - DateTime.Now : DateTime.Now - DateTime.UtcNow);
                adjustToLocalTime = value;
                OnPropertyChanged(nameof(AdjustToLocalTime));
            }
        }
    }

    private void AdjustTrackTimes(TimeSpan diff)
    {
        var track = Track;
        // Start time, every location and every flag move by the same offset, in place.
        track.PersonTrack.StartTimeUtc += diff;
        Track.PersonTrack.TrackLocations.ForEach(t => t.TimeStampUtc += diff);
        Track.Flags.ForEach(f => f.TimeStampUtc += diff);
        // Assigning null first makes the generated setter see a change and notify, since setting
        // the same reference again would be ignored.
        Track = null;
        Track = track;
    }

    [RelayCommand]
    public async Task Import()
    {
        try
        {
            // Without sign-in, no owner is set here.
            if (_user.SignedIn)
                Track.Owner = new BrilaTix.DbServices.Models.TrackOwner { Id = _user.Id };
            await _trackService.AddTrack(Track, true);
            await _messagingService.AlertAsync(Resources.Localization.AppRes.Track_ImportTrack_ImportSuccessTitle, Resources.Localization.AppRes.Track_ImportTrack_ImportSuccessMessage);
            await Shell.Current.GoToAsync("..");
        }
        catch (Exception ex)
        {
            _ = ex.Message;
            await _messagingService.AlertAsync(Resources.Localization.AppRes.Track_ImportTrack_ImportErrorTitle, Resources.Localization.AppRes.Track_ImportTrack_ImportErrorMessage);
        }
    }

    [RelayCommand]
    public async Task Cancel()
    {
        await Shell.Current.GoToAsync("..");
    }

    private void DeleteAllTrxFiles()
    {
        try
        {
            // Searches only the top level of the local application data folder.
            var trxFiles = System.IO.Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "*.trx");
            foreach (string file in trxFiles)
            {
                System.IO.File.Delete(file);
            }
        }
        catch (Exception ex)
        {
            // Errors are swallowed so a failed delete cannot turn a successful parse into the
            // import error alert.
            _ = ex.Message;
        }
    }
}
