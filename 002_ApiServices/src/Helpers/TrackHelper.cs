/*
 * Converts tracking data in both directions between the web API's request and response models and
 * the local Track, TrackSet, TrackLocation and FlagLocation models. Every conversion is a static
 * overload named Convert, and the argument type picks which one runs. Inbound, the session
 * converter builds the Track, then its person and dog track sets, whose point arrays are ordered
 * by Sequence; flags are ordered by Sequence and then timestamp. Outbound, the Track converter
 * calls the TrackSet and flag converters, and Nullify turns blank strings into null. The class
 * holds no state.
 */
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.DbServices.Models;
using BrilaTix.Enums;

namespace BrilaTix.Helpers;

public static class TrackHelper
{
    public static Track Convert(TrackingSessionResponse trackSession)
    {
        // A Dog object is always created here, so when the response has no dog, both its Name and
        // its WebDogId stay null.
        var track = new Track()
        {
            WebTrackId = trackSession.Id == null? null: (long?)trackSession.Id, 
            Name = trackSession.Name,
            Owner = Convert(trackSession.Owner),
            WebCreatedUTC = trackSession.Created,
            WebModifiedUTC = trackSession.Modified,
            Visibility = EnumHelper.ParseVisibility(trackSession.Visibility),
            Flags = Convert(trackSession.Flags),
            Weather = EnumHelper.ParseWeather(trackSession.Weather),
            Wind = EnumHelper.ParseWind(trackSession.WindStrength),
            WindDirection = EnumHelper.ParseWindDirection(trackSession.WindDirection),
            Description = trackSession.Comment,
            Dog = new Dog
            {
                Name = trackSession.Dog?.Name,
                WebDogId = trackSession.Dog?.Id == null ? null : (long?)trackSession.Dog.Id
            }
        };
        // The track sets are built after the initializer because each TrackSet constructor takes
        // the Track that owns it, and that Track must already exist.
        track.PersonTrack = Convert(trackSession.PersonTrack, track, TrackLocation.eTrackType.Person);
        track.DogTrack = Convert(trackSession.DogTrack, track, TrackLocation.eTrackType.Dog);
        // When SocialCounts is null, the comment count, like count and ILike keep whatever values
        // the new Track starts with.
        if (trackSession.SocialCounts != null)
        {
            track.CommentsCount = trackSession.SocialCounts.CommentCount;
            track.LikesCount = trackSession.SocialCounts.LikeCount;
            track.ILike = trackSession.SocialCounts.ILikeIt;
        }
        // Every track built from a server response is marked Completed, whatever the response
        // contains.
        track.State = eTrackState.Completed;
        return track;

    }
    /// <summary>
    /// A null owner gives a null TrackOwner, which leaves Track.Owner null.
    /// </summary>
    private static TrackOwner Convert(OwnerResponse owner)
    {
        if (owner == null) return null;
        return new TrackOwner()
        {
            Id = owner.Id,
            FirstName = owner.FirstName,
            LastName = owner.LastName,
            ImageUrl = owner.ImageUrl
        };
    }

    /// <summary>
    /// Flags are sorted by Sequence, with timestamp breaking ties: two flags with Sequence 3 come
    /// out earliest first. A null array makes OrderBy throw.
    /// </summary>
    public static List<FlagLocation> Convert(FlagPointResponse[] flags)
    {
        var flagList = new List<FlagLocation>();
        var orderedFlags = flags.OrderBy(f => f.Sequence).ThenBy(f => f.TimeStamp);
        foreach (var flag in orderedFlags)
        {

            flagList.Add(Convert(flag));
        }
        return flagList;
    }

    /// <summary>
    /// Flags are sent in the same order the inbound path uses, but here the tie is broken by
    /// TimeStampUtc.
    /// </summary>
    public static FlagPointRequest[] Convert(List<FlagLocation> flags)
    {
        var flagList = new List<FlagPointRequest>();
        foreach (var flag in flags.OrderBy(f => f.Sequence).ThenBy(f => f.TimeStampUtc))
        {
            flagList.Add(Convert(flag));
        }
        return flagList.ToArray();
    }

    public static FlagLocation Convert(FlagPointResponse flag)
    {

        // The distance goes to the FlagLocation constructor, and the server's AppId becomes the
        // local Id.
        return new FlagLocation(flag.DistanceFromStart)
        {
            Status = FlagLocation.ParseStatus(flag.Status),
            Id = flag.AppId,
            TimeStampUtc = DateHelper.FormatDateTime(flag.TimeStamp).Value,
            Sequence = flag.Sequence,
            Altitude = flag.Altitude,
            Latitude = flag.Latitude,
            Longitude = flag.Longitude,
            Bearing = flag.Bearing,
            Speed = flag.Speed,
            GpsAccuracy = flag.GpsAccuracy
        };
    }

    public static TrackSet Convert(TrackResponse trackModel, Track track, TrackLocation.eTrackType trackType)
    {
        // The start time, end time and length are copied as they are, and every point in the set
        // is tagged with the given track type.
        return new TrackSet(track)
        {
            StartTimeUtc = trackModel.StartTime,
            EndTimeUtc = trackModel.EndTime,
            Length = trackModel.Length,
            TrackLocations = Convert(trackModel.trackPoints, trackType)
        };
    }

    public static List<TrackLocation> Convert(TrackPointResponse[] trackPoints, TrackLocation.eTrackType trackType)
    {
        var locations = new List<TrackLocation>();
        // Points are ordered by Sequence only, and OrderBy is stable, so points with equal
        // Sequence keep their array order.
        foreach (var point in trackPoints.OrderBy(t => t.Sequence))
        {
            locations.Add(Convert(point, trackType));
        }
        return locations;
    }

    public static TrackLocation Convert(TrackPointResponse point, TrackLocation.eTrackType trackType)
    {
        // A missing timestamp becomes the default value of its type instead of failing.
        return new TrackLocation()
        {
            Id = point.AppId,
            TrackType = trackType,
            TimeStampUtc = point.TimeStamp.GetValueOrDefault(),
            Sequence = point.Sequence,

            Altitude = point.Altitude,
            Latitude = point.Latitude,
            Longitude = point.Longitude,
            Bearing = point.Bearing,
            Speed = point.Speed,
            GpsAccuracy = point.GpsAccuracy,
        };
    }

    public static TrackingSessionRequest Convert(Track track)
    {
        // Deleted is sent only when the track is marked for deletion. Blank weather, wind strength
        // and wind direction are sent as "NONE", while blank visibility or comment are sent as
        // null.
        var model = new TrackingSessionRequest()
        {
            Id = track.WebTrackId,
            Dog = track.Dog?.WebDogId,
            Name = track.Name,
            Created = DateHelper.FormatDateTime(track.CreatedUTC),
            Modified = DateHelper.FormatDateTime(track.ModifiedUTC),

            Deleted = track.IsMarkedForDeletion ? DateHelper.FormatDateTime(track.DeletedUTC) : null,
            PersonTrack = Convert(track.PersonTrack),
            DogTrack = Convert(track.DogTrack),
            Flags = Convert(track.FlagList()),

            Weather = Nullify(track.Weather?.ToString()) ?? "NONE",
            WindStrength = Nullify(track.Wind?.ToString()) ?? "NONE",
            WindDirection = Nullify(track.WindDirection?.ToString()) ?? "NONE",
            Visibility = Nullify(track.Visibility.ToString()),
            Comment = Nullify(track.Description),
        };

        return model;
    }

    public static TrackRequest Convert(TrackSet trackSet)
    {
        // TrackPointModelArray builds the points sent for this set; the single-location Convert
        // below is not used here.
        return new TrackRequest()
        {
            StartTime = DateHelper.FormatDateTime(trackSet.StartTimeUtc),
            EndTime = DateHelper.FormatDateTime(trackSet.EndTimeUtc),
            Length = (int)trackSet.Length,
            TrackPoints = (new TrackPointModelArray(trackSet.TrackLocations).TrackPoints())
        };
    }
    public static TrackPointRequest Convert(TrackLocation loc)
    {
        // Missing altitude, bearing, accuracy or speed is sent as the default of its nullable
        // type, so a missing altitude goes out as zero.
        return new TrackPointRequest()
        {
            AppId = loc.Id,
            TimeStamp = DateHelper.FormatDateTime(loc.TimeStampUtc),
            Sequence = loc.Sequence,
            Altitude = loc.Altitude.GetValueOrDefault(),
            Latitude = loc.Latitude,
            Longitude = loc.Longitude,
            Bearing = loc.Bearing.GetValueOrDefault(),
            GpsAccuracy = loc.GpsAccuracy.GetValueOrDefault(),
            Speed = loc.Speed.GetValueOrDefault()
        };
    }

    public static FlagPointRequest Convert(FlagLocation flag)
    {
        // Status is sent as the result of IsFound(), and Id and Sequence are narrowed to int by
        // casts.
        return new FlagPointRequest()
        {
            Status = flag.IsFound(),
            DistanceFromStart = flag.GetDistanceFromStart(),
            AppId = (int)flag.Id,
            TimeStamp = DateHelper.FormatDateTime(flag.TimeStampUtc),
            Sequence = (int)flag.Sequence,
            Altitude = flag.Altitude.GetValueOrDefault(),
            Latitude = flag.Latitude,
            Longitude = flag.Longitude,
            Bearing = flag.Bearing.GetValueOrDefault(),
            GpsAccuracy = flag.GpsAccuracy.GetValueOrDefault(),
            Speed = flag.Speed.GetValueOrDefault()
        };
    }

    private static string? Nullify(string? value)
    {
        // Both "" and "   " become null; any other value is returned untrimmed, so " a " stays " a
        // ".
        if (string.IsNullOrWhiteSpace(value)) 
            return (null);
        return value;
    }


}
