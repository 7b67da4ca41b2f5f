/*
 * Sits between the app's screens, the local track database and the web API, and handles tracks
 * laid by a person and then followed by a dog. Local methods move a track through its states,
 * store GPS points and flags, and re-read the track after each change. Sync runs in two
 * directions. RefreshLocalTracks pulls server changes made since a stored sync time, and
 * RefreshWebTracks uploads tracks the database reports as new or modified. Two 0/1 flags stop a
 * second pull or push from starting while one is running. Two sync cursors are cached in fields
 * and persisted in Preferences, with the field names as keys.
 */
using BrilaTix.ApiServices;
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.DbServices;
using BrilaTix.DbServices.Models;
using BrilaTix.Enums;
using BrilaTix.Helpers;
using BrilaTix.Shared;
using BrilaTix.ShareServices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Storage;
using static BrilaTix.DbServices.Models.TrackLocation;
using static BrilaTix.DbServices.Models.FlagLocation;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace BrilaTix.Services;

public class TrackService
{
	private readonly TrackApiService _trackApiService;
	private readonly ITrackDbService _trackDbService;
	private readonly IUserViewModel _userViewModel;
	private readonly DogService _dogService;
	/// <summary>
	/// 0/1 flag set with Interlocked.Exchange, so only one pull from the server runs at a time.
	/// </summary>
	private int _isRefreshingLocal;
	/// <summary>
	/// 0/1 flag for uploads, separate from the pull flag, so a pull and a push can run at the same
	/// time.
	/// </summary>
	private int _isRefreshingWeb;
	/// <summary>
	/// DateTime.MinValue means the cursor has not been loaded from Preferences yet, or that every
	/// server track should be requested.
	/// </summary>
	private DateTime _latestSyncTime = DateTime.MinValue;
    /// <summary>
    /// Cursor for likes and comments, kept apart from the track cursor because the two are advanced
    /// under different rules.
    /// </summary>
    private DateTime _latestSocialSyncTime = DateTime.MinValue;

    public TrackService(TrackApiService trackApiService, ITrackDbService trackDbService, IUserViewModel userViewModel, DogService dogService)
	{
		_trackApiService = trackApiService;
		_trackDbService = trackDbService;
		_userViewModel = userViewModel;
		_dogService = dogService;
	}

	//Web data
	public async Task<(List<Track>? tracks, bool hasError)> GetTracks(int skip=0, int take = 10)
	{
		// An API error returns a null list with hasError true, so callers can tell a failure from
		// an empty page, which returns an empty list with false.
		List<Track> tracks = new List<Track>();
		var (apiTracks, error) = await _trackApiService.GetTracks(skip, take);
        if(error != null)
		{
			return (tracks: null, hasError: true);
		}
		foreach (var track in apiTracks)
		{
			var localTrack = TrackHelper.Convert(track);
			tracks.Add(localTrack);
		}

		return (tracks: tracks, hasError: false);
	}

	public async Task<NewFeedTrackCountsResponse?> GetNewTracksCount(DateTime lastTrack)
	{
		// Any error becomes null, so a null result does not say whether the request failed or the
		// server returned nothing.
		var (response, error) = await _trackApiService.GetNewTracksCount(lastTrack);
		if (error != null)
		{
            return null;
        }

		return response;
    }
    public async Task<(TrackingSessionResponse? onlineTrack, bool hasError)> GetOnlineTrack(int id)
    {
	    // Reuses the batch endpoint with a one-item list. If the server returns no entry for the
	    // id, the result is null with hasError false.
	    var (apiTracks, error) = await _trackApiService.GetCompleteTracks(new List<int> { id });
        if (error != null)
        {
            return (onlineTrack: null, hasError: true);
        }

        var onlineTrack = apiTracks.FirstOrDefault();

        return (onlineTrack: onlineTrack, hasError: false);
    }

    //Local data
    public async Task<List<Track>> GetMyLaidTracks(int skip = 0, int take = 10)
    {
        // The laid list also holds tracks still being laid (Laying) and tracks being followed
        // (Taking), not only finished Laid ones.
        var validStates = new List<eTrackState>()
        {
            eTrackState.Laying,
            eTrackState.Laid,
            eTrackState.Taking,
        };

        var tracks = await _trackDbService.GetTracksByState(validStates, skip, take, false);
        tracks = await MountDogs(tracks);
        return tracks;
    }

    public async Task<List<Track>> GetMyCompletedTracks(int skip = 0, int take = 10)
    {
        var validStates = new List<eTrackState>()
        {
            eTrackState.Completed
        };

        var tracks = await _trackDbService.GetTracksByState(validStates, skip, take, false);
        tracks = await MountDogs(tracks);
        return tracks;
    }

    public async Task<Track> GetLastLayingTrack()
    {
        // Takes the last row in the order the database returns them, and null when no track is in
        // Laying.
        var tracks = await _trackDbService.GetTrackList(eTrackState.Laying);
        return tracks.LastOrDefault();
    }
    public async Task<Track> GetTrack(long trackId)
    {
        return await _trackDbService.GetTrack(trackId);
    }

    public async Task<Track?> GetTrackForWebId(long webTrackId)
    {
        // The database lookup takes an int, so the long web id is cast down before the call.
        return await _trackDbService.GetTrackForWebId((int)webTrackId);
    }

    public async Task<List<Track>> GetAllLocalTracks(bool includeDeleted = false)
    {
	    var tracks = await _trackDbService.GetAllTracks(includeDeleted);
        tracks = await MountDogs(tracks);
        return tracks;
    }

    public async Task MountDog(Track track)
    {
	    // A null track is ignored. Otherwise the track's Dog is replaced in place, as MountDogs
	    // does for lists.
	    if (track == null)
		    return;
        await MountDogs(new List<Track> { track });
    }
    private async Task<List<Track>> MountDogs(List<Track> tracks)
    {
	    // All dogs are loaded once and matched in memory rather than fetched per track. Only
	    // tracks that are not deleted and have a DogId above 0 are touched. A DogId with no
	    // matching dog sets Dog to null. The same list is returned after being changed in place.
	    var dogs = (await _dogService.GetDogs()).ToList();
        foreach (var track in tracks.Where(track => !track.DeletedUTC.HasValue && track.Dog is { DogId: > 0 }))
	    {
		    track.Dog = dogs.FirstOrDefault(d => d.DogId == track.Dog.DogId);
        }
        return tracks;
    }

    public async Task<Track> CreateNewTrack(string ownerId)
    {
	    // The database returns only the new id, so the track is read back to give the caller the
	    // full row.
	    var trackId = await _trackDbService.CreateNewTrack(ownerId);
	    return await _trackDbService.GetTrack(trackId);
    }
    public async Task<Track> RestartPersonTracking(long trackId)
    {
	    //Reset person tracking
	    await _trackDbService.SetPersonTrackEndTime(trackId, null);
        // The end time is cleared before the state goes back to Laying, so the track read back is
        // open again for person points.
        await _trackDbService.SetTrackState(trackId, eTrackState.Laying);

        //Return track
        return await _trackDbService.GetTrack(trackId);
    }

    public async Task<Track> RestartDogTracking(long trackId)
    {
	    //Reset dog tracking
	    await _trackDbService.SetDogTrackEndTime(trackId, null);
        // Mirrors the person restart, but returns the track to Taking, the state in which dog
        // points are recorded.
        await _trackDbService.SetTrackState(trackId, eTrackState.Taking);

        //Return track
        return await _trackDbService.GetTrack(trackId);
    }

    public async Task<Track> StopPersonTracking(long trackId)
    {
	    // No time argument is passed, so the stored end time comes from the database service's
	    // default. The read-back shows the value that was saved.
	    await _trackDbService.SetPersonTrackEndTime(trackId);
	    return await _trackDbService.GetTrack(trackId);
    }

    public async Task<Track> StopDogTracking(long trackId)
    {
	    await _trackDbService.SetDogTrackEndTime(trackId);
	    return await _trackDbService.GetTrack(trackId);
    }

    /// <summary>
    /// Flags are cleared and then re-added, so completing twice replaces the list rather than
    /// duplicating it. The state moves to Laid only after name and flags are stored.
    /// </summary>
    public async Task<Track> CompleteNewTrack(long trackId, string trackName, List<DbServices.Models.FlagLocation> flags)
    {
	    //Rename track
	    await _trackDbService.RenameTrack(trackId, trackName);

	    //Clear existing flags
	    await _trackDbService.ClearFlags(trackId);

        //Add new flag locations
        await _trackDbService.AddFlagLocations(trackId, flags);

        //Change state
        await _trackDbService.SetTrackState(trackId, eTrackState.Laid);

        //return track
        return await _trackDbService.GetTrack(trackId);
    }
    public async Task<Track> StartLaidTrack(long trackId)
    {
	    // The dog start time is stamped before the state changes to Taking, the same order
	    // RestartDogTracking uses.
	    await _trackDbService.SetDogTrackStartTime(trackId);
	    await _trackDbService.SetTrackState(trackId, eTrackState.Taking);
	    return await _trackDbService.GetTrack(trackId);
	}

    public async Task SetFlagStatus(long trackId, DbServices.Models.FlagLocation flag)
    {
        await _trackDbService.SetFlagStatus(trackId, flag);
    }

    /// <summary>
    /// Uses the same replace-then-set-state order as CompleteNewTrack, adds dog, comment and
    /// weather, and ends in Completed. Unlike CompleteNewTrack, it returns no track.
    /// </summary>
    public async Task CompleteLaidTrack(long trackId, string trackName, long dogId, List<DbServices.Models.FlagLocation> flags,
	    string description, eWeather? weather, eWind? wind, eWindDirection? windDir)
    {
	    await _trackDbService.RenameTrack(trackId, trackName);

	    //Set dog
	    await _trackDbService.SetDogId(trackId, dogId);

        //Clear existing flags
        await _trackDbService.ClearFlags(trackId);

        //Add new flag locations
        await _trackDbService.AddFlagLocations(trackId, flags);

	    //Save Comment and weather
	    await _trackDbService.UpdateTrack(trackId, description, weather, wind, windDir);

	    //Change state
	    await _trackDbService.SetTrackState(trackId, eTrackState.Completed);
    }

    /// <summary>
    /// Converts a MAUI fix into a stored point: Course becomes Bearing and Accuracy becomes
    /// GpsAccuracy. Timestamp.DateTime takes the clock value of the DateTimeOffset without
    /// converting its offset.
    /// </summary>
    public async Task<Track> AddLocationToTrack(long trackId, double trackLength, DbServices.Models.TrackLocation.eTrackType trackType, Location location)
    {
	    //Save location to DB
	    var trackLocation = new DbServices.Models.TrackLocation
	    {
		    TrackId = trackId,
		    TrackType = trackType,
		    Latitude = location.Latitude,
		    Longitude = location.Longitude,
		    Altitude = location.Altitude,
		    Speed = location.Speed,
		    Bearing = location.Course,
		    GpsAccuracy = location.Accuracy,
		    TimeStampUtc = location.Timestamp.DateTime
	    };

	    return await AddLocationsToTrack(trackId, trackLength, new List<DbServices.Models.TrackLocation> { trackLocation });
    }
    public async Task<Track> AddLocationsToTrack(long trackId, double trackLength, List<DbServices.Models.TrackLocation> locations)
    {
	    //Save tracklist
	    await _trackDbService.AddTrackLocations(trackId, locations);

	    //Update Track length
	    if (locations?.FirstOrDefault()?.TrackType == DbServices.Models.TrackLocation.eTrackType.Person)
		    await _trackDbService.UpdateTrackLengthPerson(trackId, trackLength);
	    else
		    await _trackDbService.UpdateTrackLengthDog(trackId, trackLength);

        return await _trackDbService.GetTrack(trackId);
    }

    public async Task<DbServices.Models.FlagLocation> AddArticleToTrack(long trackId, Location newLocation, DbServices.Models.FlagLocation.eFlagStatus articleStatus)
    {
	    //Track exists so add point
	    var track = await GetTrack(trackId);
	    // A flag's distance from the start is the stored person length plus the straight-line
	    // distance from the last recorded point. For example, 350 m plus 0.012 km × 1000 = 362 m.
	    // With no last point, the flag sits at the stored length.
	    var lastPointLength = track.PersonTrack.Length;
	    var lastTrackLocation = track.PersonTrack.LastTrackLocation;

	    var partialLength = lastTrackLocation != null ? Location.CalculateDistance(lastTrackLocation.Latitude, lastTrackLocation.Longitude, newLocation, DistanceUnits.Kilometers) * 1000 : 0;

	    var flag = new DbServices.Models.FlagLocation(lastPointLength + partialLength)
	    {
		    TrackId = trackId,
		    Status = articleStatus,
		    Latitude = newLocation.Latitude,
		    Longitude = newLocation.Longitude,
		    Altitude = newLocation.Altitude,
		    Speed = newLocation.Speed,
		    Bearing = newLocation.Course,
		    GpsAccuracy = newLocation.Accuracy,
		    TimeStampUtc = newLocation.Timestamp.DateTime
	    };

	    // Returns the flag as the database gives it back, not the object built above.
	    return await _trackDbService.AddFlagLocation(trackId, flag);
    }

    public async Task<List<DbServices.Models.FlagLocation>> RemoveArticleFromTrack(long trackId, long articleId)
    {
	    //Remove from DB
	    await _trackDbService.DeleteFlag(trackId, articleId);

        //Get N Articles
        return await _trackDbService.GetAllFlagLocations(trackId);
    }

    public async Task<List<DbServices.Models.FlagLocation>> SetArticleStatus(long trackId, long articleId, bool isFound)
    {
	    //Update status in DB
	    await _trackDbService.SetFlagStatus(trackId, articleId, isFound);

        //Get N Articles
        return await _trackDbService.GetAllFlagLocations(trackId);
    }

    /// <summary>
    /// A soft delete: the track is only marked deleted, with a null time. UpdateLocalTrack passes
    /// the server's delete time instead.
    /// </summary>
    public async Task DeleteTrack(long trackId)
    {
	    await _trackDbService.SetTrackAsDeleted(trackId, null);
    }

    public async Task<bool> RefreshTracks()
    {
		// Pulls first, then pushes. Only the pull's change flag is returned, and each half checks
		// its own guard and sign-in.
		var localChanges = await RefreshLocalTracks();
		await RefreshWebTracks();
		
		return localChanges;
    }
    public async Task<bool> RefreshLocalTracks()
    {
	    // Signed-out users never sync, and false tells the caller there are no local changes.
	    if (!_userViewModel.SignedIn)
		    return false;

	    //refresh can only run one at a time
	    if (Interlocked.Exchange(ref _isRefreshingLocal, 1) == 1)
		    return false;

	    // The try starts only after the flag is taken. A call that found the flag already set
	    // returns before it, so it never resets a flag owned by the running refresh.
	    try
	    {
		    _userViewModel.SyncingTracks = true;

		    //Get latest sync time from preferences
		    if (_latestSyncTime == DateTime.MinValue)
			    _latestSyncTime = Preferences.Default.Get(nameof(_latestSyncTime), DateTime.MinValue);

		    //Keep new sync time
		    var newSyncTime = DateTime.UtcNow;

		    //Read track changes since
		    var (apiTracks, error) = await _trackApiService.GetMyTracks(_latestSyncTime);
		    // On error the cursor is not moved, so the same window is requested next time. The
		    // finally block also clears the flag and SyncingTracks.
		    if (error != null)
		    {
			    Interlocked.Exchange(ref _isRefreshingLocal, 0);
			    return false;
		    }

		    // Materialised once because the list is used for the id lookup, the new/updated split
		    // and the cursor's maximum.
		    var tracks = apiTracks.ToList();

		    //Get track ids from response
		    var trackIds = tracks.Select(a => a.Id).ToArray();

		    //check whether all tracks already exist local
		    var localTracks = await _trackDbService.GetTracksForWebId(trackIds, false);
		    // complete is false when fetching full tracks failed. Social counts are still
		    // refreshed in that case.
		    var (localChanges, complete) = await RefreshLocalTracks(tracks, localTracks);

		    //Refresh social counts (likes & comments)
            await RefreshSocialCounts();

		    //keep the sync time while tracks are missing, so they are read again
		    if (!complete)
			    return localChanges;

            //update preferences last sync
		    _latestSyncTime = tracks.Max(t => t.Modified) ?? newSyncTime;
		    // The cursor becomes the newest server Modified among the returned tracks, so the next
		    // request uses server times. If the list is empty or every Modified is null, Max
		    // yields null and the UtcNow taken before the request is used.
		    Preferences.Default.Set(nameof(_latestSyncTime), _latestSyncTime);

		    return localChanges;
	    }
	    finally
	    {
            _userViewModel.SyncingTracks = false;
            Interlocked.Exchange(ref _isRefreshingLocal, 0);
        }
    }


    /// <summary>
    /// Keeps its own cursor. Unlike the track cursor, it always moves to the client time taken
    /// before the request, once every count has been written.
    /// </summary>
    private async Task RefreshSocialCounts()
    {
        //Get latest sync time from preferences
        if (_latestSocialSyncTime == DateTime.MinValue)
            _latestSocialSyncTime = Preferences.Default.Get(nameof(_latestSocialSyncTime), DateTime.MinValue);

        //Keep new sync time
        var newSyncTime = DateTime.UtcNow;

        //Read track changes since
        var (apiSocialCounts, error) = await _trackApiService.GetMySocialCounts(_latestSocialSyncTime);
		// An error leaves the cursor unchanged, so the same window is requested on the next
		// refresh.
		if (error != null)
			return;

		// ILikeIt is stored as 1 or 0, with like and comment counts written by web id.
		foreach (var apiSocial in apiSocialCounts)
	        await _trackDbService.UpdateSocialCountForWebId(apiSocial.TrackingSessionId, apiSocial.LikeCount, apiSocial.ILikeIt ? 1 : 0, apiSocial.CommentCount);

        //update preferences last sync
		_latestSocialSyncTime = newSyncTime;
		Preferences.Default.Set(nameof(_latestSocialSyncTime), _latestSocialSyncTime);
    }
    public async Task RefreshWebTracks()
    {
	    // Uses the same sign-in check and Interlocked guard as the pull, but with its own flag.
	    if (!_userViewModel.SignedIn)
		    return;

	    //refresh can only run one at a time
	    if (Interlocked.Exchange(ref _isRefreshingWeb, 1) == 1)
		    return;

	    try
	    {
		    _userViewModel.SyncingTracks = true;

		    // The database decides which tracks count as new or modified. Each one is uploaded by
		    // the private overload.
		    var localTracks = await _trackDbService.GetNewOrModifiedTracks();
		    await RefreshWebTracks(localTracks);
	    }
	    finally
	    {
		    //Decrement listener so that call can be made again.
		    Interlocked.Exchange(ref _isRefreshingWeb, 0);
            _userViewModel.SyncingTracks = false;
        }

    }
    public void PurgeOnlineData()
    {
	    _trackDbService.PurgeOnlineData();
    }

    public async Task PurgeOthersOnlineTracks(string ownerId)
    {
        // After other owners' online tracks are purged, both the stored preference and the field
        // are reset. default(DateTime) equals DateTime.MinValue, so the next pull requests every
        // track again.
        await _trackDbService.PurgeOthersOnlineTracks(ownerId);

        //Reset sync-time so all online data is read from API back into DB
        Preferences.Default.Set(nameof(_latestSyncTime), default(DateTime));
        _latestSyncTime = DateTime.MinValue;
    }

    public async Task SetTrackOwner(string ownerId)
    {
	    await _trackDbService.SetTrackOwner(ownerId);
    }

    //hint at UI refresh of the tracks collection
    private async Task<(bool localChange, bool complete)> RefreshLocalTracks(List<TrackingSessionIdResponse> apiTracks,List<Track> localTracks)
    {
	    //Filter already new(missing) tracks
	    var newTracks = apiTracks
		    .Where(x=>localTracks.Any(y=>y.WebTrackId == x.Id) == false)
		    .ToList();

	    //Filter updated tracks	    
	    var updatedTracks = apiTracks
		    .Where(x=> localTracks.Any(y => y.WebTrackId == x.Id))
            .Where(x => DateHelper.CompareDates(x.Modified, localTracks.First(y => y.WebTrackId == x.Id).WebModifiedUTC ?? DateTime.MinValue))
            .ToList();

	    // Tracks with no local WebTrackId match are new. Matched tracks are updated only when
	    // DateHelper.CompareDates accepts the server Modified against the local WebModifiedUTC,
	    // with a missing local date treated as DateTime.MinValue.
	    var localChange = false;
	    var complete = true;
	    //Create new tracks in local DB
	    if (newTracks.Any())
		{
			// localChange is set even if the fetch failed, so the caller may refresh the view
			// without any new rows.
			complete = await CreateLocalTracks(newTracks);
			localChange = true;
		}

	    //Update tracks in local DB
	    if (updatedTracks.Any())
	    {
		    // &= keeps complete false if either fetch failed, which makes the caller keep its old
		    // cursor.
		    complete &= await UpdateLocalTracks(updatedTracks, localTracks);
			localChange = true;
	    }

		return (localChange, complete);
	}
    private async Task<bool> CreateLocalTracks(List<TrackingSessionIdResponse> apiTracks)
    {
		// Fetches all new tracks in one request. Tracks the server marks deleted are never created
		// locally.
		var (apiCompleteTracks, error) = await _trackApiService.GetCompleteTracks(apiTracks.Select(t=>t.Id).ToList());
        if (error != null)
        {
            return false;
        }

		var tracksNotDeleted = apiCompleteTracks.Where(t => !t.Deleted.HasValue);
        foreach (var track in tracksNotDeleted)
        {
             var newLocalTrack = TrackHelper.Convert(track);
             // false keeps these rows from getting a local modified date, the marker that
             // UpdateWebIdAndClearLocalModifyDate clears after upload. The person part is saved
             // first, so TrackId is set before the dog part is stored.
             await AddTrack(newLocalTrack, false);
             await AddTrackDog(newLocalTrack.DogTrack, false);
        }
        return true;
    }

    private async Task<bool> UpdateLocalTracks(List<TrackingSessionIdResponse> apiTracks, List<DbServices.Models.Track> localTracks)
    {
	    var (apiCompleteTracks, error) = await _trackApiService.GetCompleteTracks(apiTracks.Select(t => t.Id).ToList());
        if (error != null)
        {
            return false;
        }

        foreach (var track in apiCompleteTracks)
        {
	        // Only ids with a local match were requested, so First expects one. An id the server
	        // returned without being asked for would throw InvalidOperationException.
	        var localTrack = localTracks.First(t => t.WebTrackId == track.Id);
	        await UpdateLocalTrack(track, localTrack);
        }
        return true;
    }

    private async Task RefreshWebTracks(List<Track> localTracks)
    {
	    foreach (var track in localTracks)
	    {
		    //Refresh dog details
		    if (track.Dog?.DogId != null)
		    {
			    // The dog is reloaded from local storage. A named dog without a WebDogId goes
			    // through AddOrUpdate, and its result is used before the track is converted.
			    track.Dog = await _dogService.GetDog((int)track.Dog.DogId.Value);
			    if (!string.IsNullOrEmpty(track.Dog?.Name) && !track.Dog.WebDogId.HasValue)
				    track.Dog = await _dogService.AddOrUpdate(track.Dog);
		    }

		    //Upload track
		    var request = TrackHelper.Convert(track);
		    var (response, error) = await _trackApiService.Update(request);
		    // A failed upload skips only this track. Its web id and local modified date stay as
		    // they were.
		    if (error != null)
			    continue;

		    await _trackDbService.UpdateWebIdAndClearLocalModifyDate(track.TrackId, response.Id);
	    }
    }

    /// <summary>
    /// The person part is saved first to get the TrackId that all point and flag rows use. Points
    /// are written in pages of 100: 250 points give ceil(2.5) = 3 pages of 100, 100 and Min(100,
    /// 250 − 200) = 50. Flags get Sequence 0, 1, … in FlagList order. Points and flags are skipped
    /// when PersonTrack or its locations are null. The passed track is changed in place and
    /// returned.
    /// </summary>
    public async Task<DbServices.Models.Track> AddTrack(DbServices.Models.Track track, bool setLocalModifiedDate = true)
    {
	    //Basic info saved first
	    track.TrackId = await _trackDbService.AddTrackPerson(track.PersonTrack, setLocalModifiedDate);

        //Save point collections in clusters of 100 points
        if (track.PersonTrack != null && track.PersonTrack.TrackLocations != null)
        {
            var numPages = (int)Math.Ceiling((double)track.PersonTrack.TrackLocations.Count / 100);
            for (int page = 0; page < numPages; page++)
            {
                var nPoints = Math.Min(100, track.PersonTrack.TrackLocations.Count - (page*100));
                var pagedPoints = track.PersonTrack.TrackLocations.GetRange(page * 100, nPoints);
                await _trackDbService.AddTrackLocations(track.TrackId, pagedPoints);
            }

            var flagSeq = 0;
            foreach (var flag in track.FlagList())
            {
	            flag.Sequence = flagSeq++;
	            await _trackDbService.AddFlagLocation(track.TrackId, flag);
            }
        }

		return track;
    }

    public async Task AddTrackDog(DbServices.Models.TrackSet dogTrack, bool setLocalModifiedDate = true)
    {
	    // If the dog part has no dog with a DogId, a dog is found or created by name and set on
	    // the owning Track, not on dogTrack.Dog.
	    if (dogTrack.Dog is not { DogId: not null })
	    {
		    var track = dogTrack.Track;
		    track.Dog = await _dogService.GetOrCreateDog(dogTrack.Dog.Name);
        }

        await _trackDbService.AddTrackDog(dogTrack, setLocalModifiedDate);
        // The Completed state is set only on the object in memory, after the dog row is saved.
        dogTrack.Track.State = eTrackState.Completed;
        // Existing dog points are deleted before the insert, so saving the same dog part again
        // replaces its points instead of duplicating them.
        await _trackDbService.DeleteDogTrackLocations(dogTrack.TrackId);
        await _trackDbService.AddTrackLocations(dogTrack.TrackId, dogTrack.TrackLocations);

        // Flags are replaced from the owning track's list, so found/not-found results from the dog
        // run are stored.
        await _trackDbService.ClearFlags(dogTrack.TrackId);
        await _trackDbService.AddFlagLocations(dogTrack.TrackId, dogTrack.Track.FlagList());
    }

    public async Task<string> GetTrackAsTrx(long trackId, bool shareAsBlindTrack)
    {
	    var track = await _trackDbService.GetTrack(trackId);
	    // The blind-track option is passed through unchanged to the serializer.
	    return ShareTrackManager.Serialize(track, shareAsBlindTrack);
	}

    public Track GetTrackFromTrx(string trxData)
    {
        return ShareTrackManager.Deserialize(trxData);
    }

    public Track GetTrackFromGpx(string gpxData)
    {
        return GpxTrackManager.Deserialize(gpxData);
    }

    public async Task<int> GetTracksCount()
    {
        return await _trackDbService.GetTracksCount();
    }

    public async Task<long> CloneTrack(long trackId, string trackName)
    {
        // Clearing WebTrackId makes AddTrack store a new local track that has no server copy.
        var track = await _trackDbService.GetTrack(trackId);
        track.WebTrackId = null;
        // trackName is a format string that receives the old name as {0}: "Copy of {0}" with
        // "Field A" gives "Copy of Field A".
        track.Name = string.Format(trackName, track.Name);
        track.Flags.ForEach(f => f.Status = eFlagStatus.NotFound);
        // All flags are reset to NotFound so the copy can be run again. AddTrack's default true
        // marks the copy as locally modified, and the new TrackId is returned.
        return (await AddTrack(track)).TrackId;
    }

    public DbServices.Models.FlagLocation CreateNewFlagLocation(DbServices.Models.TrackLocation location, double distanceFromStart)
    {
        // Builds a flag with Undefined status from a stored point without saving it. Time and
        // distance go to the constructor, and the rest is copied.
        return new DbServices.Models.FlagLocation(location.TimeStampUtc, distanceFromStart)
        {
            TrackId = location.TrackId,
            Status = eFlagStatus.Undefined,
            Latitude = location.Latitude,
            Longitude = location.Longitude,
            Altitude = location.Altitude,
            Speed = location.Speed,
            Bearing = location.Bearing,
            GpsAccuracy = location.GpsAccuracy
        };
    }

    public async Task SetTrackLocations(long trackId, double distancePerson, List<DbServices.Models.TrackLocation> personTrack,
        double distanceDog, List<DbServices.Models.TrackLocation> dogTrack)
    {
        // Deletes the stored locations before inserting both lists, then writes both lengths, so
        // calling this again replaces data instead of adding to it.
        await _trackDbService.DeleteTrackLocations(trackId);
        await _trackDbService.AddTrackLocations(trackId, personTrack);
        await _trackDbService.AddTrackLocations(trackId, dogTrack);
        await _trackDbService.UpdateTrackLengthPerson(trackId, distancePerson);
        await _trackDbService.UpdateTrackLengthDog(trackId, distanceDog);
    }

    public async Task SetPersonTrackEndTime(long trackId, DateTime endTimeUtc)
    {
        await _trackDbService.SetPersonTrackEndTime(trackId, endTimeUtc);
    }

    public async Task SetDogTrackEndTime(long trackId, DateTime endTimeUtc)
    {
        await _trackDbService.SetDogTrackEndTime(trackId, endTimeUtc);
    }

    private async Task UpdateLocalTrack(TrackingSessionResponse newTrack, DbServices.Models.Track localTrack)
    {
        //If found track needs removal
        if (newTrack.Deleted.HasValue)
        {
            // A server delete soft-deletes the local track with the server's time and stops. A
            // track already deleted locally falls through and is updated like any other.
            if (!localTrack.DeletedUTC.HasValue)
            {
					await _trackDbService.SetTrackAsDeleted(localTrack.TrackId, newTrack.Deleted);
					return;
            }
        }

        //Read dog details
        long? dogId = 0;
		if (newTrack.Dog != null)
        {
            var dog = await _dogService.GetOrCreateDogForWebId(newTrack.Dog.Id, newTrack.Dog.Name);
            // The default 0 stands for "no dog". MountDogs only matches DogId values above 0, so
            // such tracks keep their Dog as is.
            dogId = dog.DogId;
        }

        // Id!.Value expects the server to send an id. A missing Modified becomes
        // default(DateTime).
        await _trackDbService.UpdateTrackForWebId(newTrack.Id!.Value, newTrack.Name, newTrack.Owner.Id, dogId, newTrack.Modified.GetValueOrDefault(), newTrack.Comment, newTrack.Weather, newTrack.WindStrength, newTrack.WindDirection);

        // Flags are replaced and renumbered from 0 in server order, matching the numbering
        // AddTrack uses.
        await _trackDbService.ClearFlags(localTrack.TrackId);
        var flagSeq = 0;
        foreach (var flag in TrackHelper.Convert(newTrack.Flags))
        {
	        flag.Sequence = flagSeq++;
	        await _trackDbService.AddFlagLocation(localTrack.TrackId, flag);
        }
    }

    public async Task AbortPersonTrack(long trackId)
    {
		//Remove artilces
		await _trackDbService.DeleteFlags(trackId);

        //Remove person track locations
        await _trackDbService.DeleteTrackLocations(trackId);

        //Remove track
        await _trackDbService.DeleteTrack(trackId);
    }

    /// <summary>
    /// Keeps the person track and its flags. Flags are reset to NotFound, and only the dog points
    /// and dog state are removed.
    /// </summary>
    public async Task AbortDogTrack(long trackId)
    {
	    //Mark all articles as not found
	    await _trackDbService.SetFlagStatus(trackId, eFlagStatus.NotFound);

        //Remove dog track locations
        await _trackDbService.DeleteDogTrackLocations(trackId);

        //Abort dog track
        await _trackDbService.AbortDogTrack(trackId);
    }
}
