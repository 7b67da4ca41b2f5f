/*
 * Keeps the original person and dog tracks and lets each be cut down to a prefix by an index
 * pointer. Setting PersonTrackPointer or DogTrackPointer raises PropertyChanged, and this class
 * handles that event itself. It rebuilds the matching partial Location collection from the first
 * pointer points, then recomputes that track's duration in seconds and its summed distance. Flags
 * are turned into articles once, in the constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using DogTracks.Helper;
using DogTracks.Locations;
using BrilaTix.DbServices.Models;
using Microsoft.Maui.Devices.Sensors;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace DogTracks.Track.CompletedTrack;

public partial class TrimTrackModel : ObservableObject
{
    [ObservableProperty]
    public long? trackId;
    [ObservableProperty]
    public long? webTrackId;
    [ObservableProperty]
    public string trackName;
    [ObservableProperty]
    public double distancePerson;
    [ObservableProperty]
    public double distanceDog;
    [ObservableProperty]
    public int personDuration;
    [ObservableProperty]
    public int dogDuration;
    [ObservableProperty]
    public ObservableCollection<ArticleLocation> articles;
    [ObservableProperty]
    public TrackSet originalPersonTrack;
    [ObservableProperty]
    public TrackSet originalDogTrack;
    [ObservableProperty]
    public int personTrackPointer = 0;
    [ObservableProperty]
    public int dogTrackPointer = 0;

    [ObservableProperty]
    public ObservableCollection<Location> personTrack = new();
    [ObservableProperty]
    public ObservableCollection<Location> dogTrack = new();


    /// <summary>
    /// The last pointer applied to each track. Both start at 0, matching the pointers, so the
    /// partial tracks stay empty until a pointer moves off 0.
    /// </summary>
    private int _prevPersonTrackPointer = 0;
    private int _prevDogTrackPointer = 0;

    /// <summary>
    /// Prefix of the original person points, taken with LINQ Take: a pointer of 3 gives the first
    /// three points, and a pointer past the end gives all of them.
    /// </summary>
    public List<TrackLocation> PersonTrackLocations
    {
        get
        {
            return OriginalPersonTrack.TrackLocations.Take(PersonTrackPointer).ToList();
        }
    }
    public List<TrackLocation> DogTrackLocations
    {
        get
        {
            return OriginalDogTrack.TrackLocations.Take(DogTrackPointer).ToList();
        }
    }

    public TrimTrackModel(TrackSet personTrackSet, TrackSet dogTrackSet, List<FlagLocation> flagLocations)
    {
        this.OriginalPersonTrack = personTrackSet;
        this.OriginalDogTrack = dogTrackSet;
        this.Articles = new ObservableCollection<ArticleLocation>(TrackHelper.ConvertFlagsToArticleLocation(flagLocations));
        // This subscription is what makes later pointer changes rebuild the partial tracks and
        // their figures.
        this.PropertyChanged += TrimTrackModel_PropertyChanged;
    }

    private void TrimTrackModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "PersonTrackPointer" && PersonTrackPointer != _prevPersonTrackPointer)
        {
            // Assigning PersonTrack raises PropertyChanged under another name, so it does not
            // re-enter these branches.
            PersonTrack = GetPartialTrack(OriginalPersonTrack, PersonTrackPointer);
            PersonDuration = CalculateDuraction(PersonTrack);
            DistancePerson = CalculateDistance(PersonTrack);
            // Stored after the recalculation so a repeated notification with the same pointer is
            // skipped.
            _prevPersonTrackPointer = PersonTrackPointer;
        }
        if (e.PropertyName == "DogTrackPointer" && DogTrackPointer != _prevDogTrackPointer)
        {
            DogTrack = GetPartialTrack(OriginalDogTrack, DogTrackPointer);
            DogDuration = CalculateDuraction(DogTrack);
            DistanceDog = CalculateDistance(DogTrack);
            _prevDogTrackPointer = DogTrackPointer;
        }
    }

    private ObservableCollection<Location> GetPartialTrack(TrackSet trackSet, int pointer)
    {
        return new(TrackHelper.ConvertTrackLocationToLocation(trackSet.TrackLocations.Take(pointer).ToList()));
    }

    /// <summary>
    /// Span from first to last point, cut to whole seconds, and 0 for fewer than two points.
    /// Example: 10:00:00 to 10:02:30.8 gives 150.
    /// </summary>
    private int CalculateDuraction(Collection<Location> locations)
    {
        if (locations?.Count < 2) return 0;
        var duration = locations?.LastOrDefault()?.Timestamp - locations?.FirstOrDefault()?.Timestamp;
        return (int)duration.Value.TotalSeconds;
    }

    private double CalculateDistance(Collection<Location> locations)
    {
        double distance = 0;
        // Adds the distance of each consecutive pair, so n points give n-1 legs and fewer than two
        // points give 0.
        for (int i = 1; i < locations?.Count; i++)
        {
            distance += LocationService.DistanceBetweenLocations(locations[i], locations[i - 1]);
        }
        return distance;
    }
}
