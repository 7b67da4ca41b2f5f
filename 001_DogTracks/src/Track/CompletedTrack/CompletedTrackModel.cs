/*
 * Holds bindable data for one comment and for the extra details of a finished track. Each field
 * marked ObservableProperty gets a generated property that raises change notifications when
 * assigned, so views bound to these objects refresh as values are set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;

namespace DogTracks.Track.CompletedTrack;

public partial class CommentModel : ObservableObject
{
    [ObservableProperty]
    public int id;
    [ObservableProperty]
    public string userId;
    [ObservableProperty]
    public string firstName;
    [ObservableProperty]
    public string lastName;
    [ObservableProperty]
    public string imageUrl;
    [ObservableProperty]
    public string comment;
    [ObservableProperty]
    public DateTime created;
    /// <summary>
    /// Nullable, so a comment can carry no modification time at all.
    /// </summary>
    [ObservableProperty]
    public DateTime? modified;
    [ObservableProperty]
    public bool isDeleted;
    [ObservableProperty]
    public bool me;
    [ObservableProperty]
    public bool edit;
}

public partial class CompletedTrackModel : TrackListViewModel
{
    [ObservableProperty]
    public string trackNotes;
    [ObservableProperty]
    public ObservableCollection<Weather> weathers;
    [ObservableProperty]
    public double? temperature;
    [ObservableProperty]
    public bool showTemperature;
}
