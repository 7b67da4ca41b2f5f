/*
 * Converts between stored track records and the map and list view models. Flags become article
 * locations with running distances and back again, and stored track points become map locations
 * sorted by time. Weather, wind and wind direction values become themed icon entries and are
 * parsed back from their keys. The class also fills the track list view model from a stored track,
 * relabels the user's own tracks, and builds localized text for like and comment counts, liker
 * names and a default track name based on the hour.
 */
using CommunityToolkit.Maui.Core.Extensions;
using DogTracks.Resources.Localization;
using DogTracks.Track;
using BrilaTix.DbServices.Models;
using BrilaTix.Enums;
using BrilaTix.Helpers;
using BrilaTix.Shared;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace DogTracks.Helper;

public class TrackHelper
{
    /// <summary>
    /// Readings up to this accuracy, inclusive, count as acceptable in IsAcceptableGpsAccuracy.
    /// </summary>
    private const double AcceptableGpsAccuracy = 5;

    /// <summary>
    /// Copies each flag's position into a Location and pairs it with its distance from the start
    /// and its gap to the previous flag in list order. The first flag gets a gap of 0, so flags at
    /// 120 m and 300 m get gaps of 0 and 180.
    /// </summary>
    public static List<ArticleLocation> ConvertFlagsToArticleLocation(List<FlagLocation> flags)
    {
        var result = new List<ArticleLocation>();

        double? currentDistance = null;
        foreach (var item in flags)
        {
            var newLocation = new Location
            {
                Latitude = item.Latitude,
                Longitude = item.Longitude,
                Altitude = item.Altitude,
                Course = item.Bearing,
                Accuracy = item.GpsAccuracy,
                Speed = item.Speed,
                Timestamp = item.TimeStampUtc
            };

            double flagCurrentDistance = item.GetDistanceFromStart();
            double? flagPreviousDistance = currentDistance == null ? null : flagCurrentDistance - currentDistance.GetValueOrDefault();
            result.Add(new ArticleLocation(item.Id, newLocation, flagPreviousDistance.GetValueOrDefault(), flagCurrentDistance, item.IsFound()));

            currentDistance = flagCurrentDistance;
        }
        return result;
    }

    /// <summary>
    /// Recomputes the gaps in the given order after articles change. It uses the same rule: the
    /// first gap is 0, and each later gap is its DistanceFromStart minus the previous article's.
    /// </summary>
    public static void RecalculateDistances(IEnumerable<ArticleLocation> articles)
    {
        double? currentDistance = null;

        foreach (var item in articles)
        {
            item.DistanceFromPrevArticle = currentDistance == null ? 0 : item.DistanceFromStart - currentDistance.GetValueOrDefault();
            currentDistance = item.DistanceFromStart;
        }
    }

    /// <summary>
    /// Returns null for a null record instead of throwing.
    /// </summary>
    public static Location ConvertTrackLocationToLocation(BrilaTix.DbServices.Models.TrackLocation trackLocation)
    {
        if (trackLocation == null)
            return null;

        var result = new Location
        {
            Latitude = trackLocation.Latitude,
            Longitude = trackLocation.Longitude,
            Altitude = trackLocation.Altitude,
            Course = trackLocation.Bearing,
            Accuracy = trackLocation.GpsAccuracy,
            Speed = trackLocation.Speed,
            Timestamp = trackLocation.TimeStampUtc
        };
        return result;
    }

    public static List<Location> ConvertTrackLocationToLocation(List<BrilaTix.DbServices.Models.TrackLocation> trackLocations)
    {
        // Sorts after converting, so the points come out in timestamp order whatever order they
        // were stored in.
        return trackLocations.Select(ConvertTrackLocationToLocation).OrderBy(t => t.Timestamp).ToList();
    }

    /// <summary>
    /// Both a null location and a null Accuracy give false, because a lifted comparison with null
    /// is false.
    /// </summary>
    public static bool IsAcceptableGpsAccuracy(Location location)
    {
        if (location == null)
            return false;
        
        return location.Accuracy <= AcceptableGpsAccuracy;
    }

    /// <summary>
    /// Uses the parsed enum name, or "none" when there is none. A name N in dark theme gives the
    /// key WEATHER_N in upper case and the image ic_weather_n_dark.png. Any theme other than Dark,
    /// including unspecified, uses the light icons.
    /// </summary>
    public static DogTracks.Track.Weather ConvertToWeather(eWeather? weather)
    {
        string weatherName = EnumHelper.ParseWeather(weather);
        string theme = Application.Current.RequestedTheme != AppTheme.Dark ? "light" : "dark";
        var result = new DogTracks.Track.Weather
        {
            Key = $"WEATHER_{(weatherName ?? "none").ToUpper()}",
            Type = "WEATHER",
            ImageSource = ImageSource.FromFile($"ic_weather_{(weatherName ?? "none").ToLower()}_{theme}.png"),
        };

        return result;
    }

    /// <summary>
    /// Strips the WEATHER_ prefix from a key built above and parses the remainder.
    /// </summary>
    public static eWeather? ConvertToWeather(string key)
    {
        return EnumHelper.ParseWeather(key.Replace("WEATHER_", string.Empty));
    }

    /// <summary>
    /// Follows the same scheme as the weather version, with the WIND_ prefix and ic_wind_ images.
    /// </summary>
    public static DogTracks.Track.Weather ConvertToWind(eWind? wind)
    {
        string windName = EnumHelper.ParseWind(wind);
        string theme = Application.Current.RequestedTheme != AppTheme.Dark ? "light" : "dark";
        var result = new DogTracks.Track.Weather
        {
            Key = $"WIND_{(windName ?? "none").ToUpper()}",
            Type = "WIND",
            ImageSource = ImageSource.FromFile($"ic_wind_{(windName ?? "none").ToLower()}_{theme}.png"),
        };

        return result;
    }

    /// <summary>
    /// Replace removes every WIND_, so a WIND_DIRECTION_ key would be reduced to DIRECTION_...;
    /// such keys belong in ConvertToWindDirection.
    /// </summary>
    public static eWind? ConvertToWind(string key)
    {
        return EnumHelper.ParseWind(key.Replace("WIND_", string.Empty));
    }

    /// <summary>
    /// The key keeps WIND_DIRECTION_, while the image name uses winddirection without an
    /// underscore.
    /// </summary>
    public static DogTracks.Track.Weather ConvertToWindDirection(eWindDirection? windDirection)
    {
        string windDirectionName = EnumHelper.ParseWindDirection(windDirection);
        string theme = Application.Current.RequestedTheme != AppTheme.Dark ? "light" : "dark";
        var result = new DogTracks.Track.Weather
        {
            Key = $"WIND_DIRECTION_{(windDirectionName ?? "none").ToUpper()}",
            Type = "WIND_DIRECTION",
            ImageSource = ImageSource.FromFile($"ic_winddirection_{(windDirectionName ?? "none").ToLower()}_{theme}.png"),
        };

        return result;
    }

    public static eWindDirection? ConvertToWindDirection(string key)
    {
        return EnumHelper.ParseWindDirection(key.Replace("WIND_DIRECTION_", string.Empty));
    }

    public static List<T> ConvertToTrackFeedViewModels<T>(List<BrilaTix.DbServices.Models.Track> tracks) where T : TrackListViewModel, new()
    {
        return tracks.Select(ConvertToTrackFeedViewModel<T>).ToList();
    }

    /// <summary>
    /// Dereferences PersonTrack, DogTrack, their TrackLocations and Flags directly, while Owner and
    /// Dog are read null-conditionally. ShowAsBlindTrack is true only for a blind track that isn't
    /// completed. MapType follows settings, with hybrid taking priority over satellite and street
    /// as the fallback. FirstLocation is the first stored person point, while PersonTrack is sorted
    /// by time.
    /// </summary>
    public static T ConvertToTrackFeedViewModel<T>(BrilaTix.DbServices.Models.Track track)  where T : TrackListViewModel, new()
    {
        T result = new T
        {
            TrackId = track.TrackId,
            WebTrackId = track.WebTrackId,
            IsBlindTrack = track.IsBlind,
            WebCreatedUtc = track.WebCreatedUTC,
            CreatedUtc = track.CreatedUTC,
            ShowAsBlindTrack = track.IsBlind && track.State != eTrackState.Completed,
            State = track.State,
            TrackName = track.Name,
            ImageUrl = track.Owner?.ImageUrl,
            OwnerId = track.Owner?.Id,
            PersonName = track.PersonName,
            DogName = track.Dog?.Name,
            PersonStartDateTime = track.PersonTrack.StartTimeUtc,
            DogStartDateTime = track.DogTrack.StartTimeUtc,
            DistancePerson = track.PersonTrack.Length,
            DistanceDog = track.DogTrack.Length,
            PersonDuration = track.PersonTrack.Duration,
            DogDuration = track.DogTrack.Duration,
            PersonTrack = ConvertTrackLocationToLocation(track.PersonTrack.TrackLocations).ToObservableCollection(),
            DogTrack = ConvertTrackLocationToLocation(track.DogTrack.TrackLocations).ToObservableCollection(),
            FirstLocation = ConvertTrackLocationToLocation(track.PersonTrack.TrackLocations.FirstOrDefault()),
            NofArticles = track.GetFlagCount(),
            NofArticlesFound = track.Flags.Count(t => t.IsFound()),
            Articles = ConvertFlagsToArticleLocation(track.FlagList()).ToObservableCollection(),
            LayTime = TimeSpan.FromSeconds(track.LayTime),
            ILike = track.ILike,
            CommentsCount = track.CommentsCount,
            LikesCount = track.LikesCount,
            MapType = SettingsHelper.UseMapHybrid ? MapType.Hybrid :
                        SettingsHelper.UseMapSatellite ? MapType.Satellite :
                        MapType.Street,
        };

        return result;
    }

    /// <summary>
    /// Gives an entry the localized "you" name and the user's image when its person name is empty
    /// or its owner id equals the user's id. With a null User, entries with an empty name or a null
    /// owner id are relabeled and get a null image.
    /// </summary>
    public static void SetMyTrackFeedViewModelDetails(IUserViewModel User, List<TrackListViewModel> trackFeedViewModels)
    {
        foreach (var item in trackFeedViewModels)
        {
            if(!string.IsNullOrEmpty(item.PersonName) && User?.Id != item.OwnerId)
                continue;
            
            item.PersonName = AppRes.Track_CompletedTrack_You;
            item.ImageUrl = User?.ImageUrl;
        }
    }

    /// <summary>
    /// Wraps the single article in an array so it can reuse the list conversion.
    /// </summary>
    public static FlagLocation ConvertToFlagLocation(ArticleLocation articleLocation)
    {
        return ConvertToFlagLocation(new[] { articleLocation }).First();
    }

    public static List<FlagLocation> ConvertToFlagLocation(IEnumerable<ArticleLocation> articleLocations)
    {
        // A missing ArticleId becomes 0. Timestamp.DateTime keeps the clock time of the offset
        // value with unspecified kind, and Status is set only to Found or NotFound.
        return articleLocations.Select(article => new FlagLocation(article.DistanceFromStart)
        {
            Id = article.ArticleId.GetValueOrDefault(),
            Latitude = article.Location.Latitude,
            Longitude = article.Location.Longitude,
            Altitude = article.Location.Altitude,
            Bearing = article.Location.Course,
            GpsAccuracy = article.Location.Accuracy,
            Speed = article.Location.Speed,
            TimeStampUtc = article.Location.Timestamp.DateTime,
            Status = article.IsFound ? FlagLocation.eFlagStatus.Found : FlagLocation.eFlagStatus.NotFound,
        }).ToList();
    }


    /// <summary>
    /// The singular label is used only for exactly 1; 0 and all other counts use the plural.
    /// </summary>
    public static string FormatSocialLikesCount(int likesCount)
    {
        if (likesCount == 1)
            return $"{likesCount} {AppRes.Converter_LikeLabel}";

        return $"{likesCount} {AppRes.Converter_LikesLabel}";
    }

    /// <summary>
    /// Collects the full names of likers other than the current user. The localized "you" goes
    /// first only when iLiked is set, whatever the list holds. The names are then joined as one
    /// name, as "A and B", or as "A, B and C" before going into the liked-by format string.
    /// </summary>
    public static string FormatLikesToNames(List<BrilaTix.ApiServices.Models.Response.LikeResponse> likes, bool iLiked, string userId)
    {
        if (likes.Count < 1)
            return AppRes.SocialControl_BeFirstToLikeLabel;

        var names = likes.Where(o => o.Author.Id != userId).Select(l => $"{l.Author.FirstName} {l.Author.LastName}").ToArray();
        if (iLiked)
        {
            names = new[] { AppRes.SocialControl_You }.Concat(names).ToArray();
        }

        var lastNames = names.Length < 2 ? names[0] :
                        names.Length < 3 ? $"{names[0]} {AppRes.SocialControl_And} {names[1]}" :
                        $"{string.Join(", ", names.Take(names.Length - 1))} {AppRes.SocialControl_And} {names[^1]}";

        return string.Format(AppRes.SocialControl_NofLikedLabel, lastNames);
    }

    /// <summary>
    /// Assumes the user appears at most once among the likes. With 3 likes including the user,
    /// others is 2 and the you-and-others text gets 2. When the user hasn't liked, a count of 1
    /// gives the one-other text and any other count uses the others format.
    /// </summary>
    public static string FormatLikesAndOthers(List<BrilaTix.ApiServices.Models.Response.LikeResponse> likes, string userId)
    {
        if (likes == null || likes.Count < 1)
            return AppRes.SocialControl_BeFirstToLikeLabel;

        var ILiked = likes.Any(l => l.Author.Id == userId);
        var others = likes.Count - (ILiked ? 1 : 0);

        if (ILiked)
        {
            if(others == 0)
                return AppRes.SocialControl_You;
            if(others == 1)
                return AppRes.SocialControl_YouAndOneOther;
            if (others > 0)
                return string.Format(AppRes.SocialControl_YouAndNofOthers, others);
        }

        if(others == 1)
            return AppRes.SocialControl_OneOther;
        return string.Format(AppRes.SocialControl_NofOthers, others);
    }

    /// <summary>
    /// Uses the same singular and plural rule as FormatSocialLikesCount.
    /// </summary>
    public static string FormatSocialCommentsCount(int commentsCount)
    {
        if (commentsCount == 1)
            return $"{commentsCount} {AppRes.Converter_CommentLabel}";

        return $"{commentsCount} {AppRes.Converter_CommentsLabel}";
    }

    /// <summary>
    /// Picks the first slot whose upper hour is at or above the current local hour. Hours 0 to 4
    /// and 21 to 23 give night, 5 to 10 morning, 11 to 13 lunch, 14 to 16 afternoon and 17 to 20
    /// evening. The final 24 matches every hour, so the lookup always finds a slot.
    /// </summary>
    public static string GetDefaultTrackName()
    {
        var hour = DateTime.Now.Hour;

        var defaultTrackNames = new[]
        {
            (Hour : 4, Text : AppRes.Track_NewTrackSummary_DefaultTrackNameNight),
            (Hour : 10, Text : AppRes.Track_NewTrackSummary_DefaultTrackNameMorning),
            (Hour : 13, Text : AppRes.Track_NewTrackSummary_DefaultTrackNameLunch),
            (Hour : 16, Text : AppRes.Track_NewTrackSummary_DefaultTrackNameAfternoon),
            (Hour : 20, Text : AppRes.Track_NewTrackSummary_DefaultTrackNameEvening),
            (Hour : 24, Text : AppRes.Track_NewTrackSummary_DefaultTrackNameNight),
        };

        return defaultTrackNames.FirstOrDefault(n => hour <= n.Hour).Text;
    }
}
