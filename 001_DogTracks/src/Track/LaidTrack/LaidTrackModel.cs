/*
 * Holds the bindable state of a laid track: its name, blind-track flag, recorded person and dog
 * locations, placed articles, UTC recording start and stop times, and whether recording is active.
 * Each ObservableProperty field gets a generated property that raises change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using BrilaTix.DbServices.Models;
using System.Collections.ObjectModel;
using BrilaTix.Services;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace DogTracks.Track.LaidTrack;

public partial class LaidTrackModel : ObservableObject
{

    #pragma warning disable CS0169, IDE0060, IDE0044, IDE0051
    /// <summary>
    /// A plain field with no generated property, so changing it raises no notification.
    /// </summary>
    public long? trackId;

    [ObservableProperty]
    public string trackName;

    [ObservableProperty]
    public bool isBlindTrack;

    [ObservableProperty]
    public ObservableCollection<Location> locationsPerson = new ObservableCollection<Location>();
    [ObservableProperty]
    public ObservableCollection<Location> locationsDog = new ObservableCollection<Location>();
    [ObservableProperty]
    public ObservableCollection<ArticleLocation> articles = new ObservableCollection<ArticleLocation>();

    [ObservableProperty]
    public DateTime? recordingStartedUtc;

    [ObservableProperty]
    public DateTime? recordingStoppedUtc;

    [ObservableProperty]
    public bool recording;

    #pragma warning restore CS0169, IDE0060, IDE0044, IDE0051

}
