/*
 * Contract for local track storage. Tracks are created for an owner and get person and dog track
 * sets, locations and flag locations. They move through eTrackState values and are tied to their
 * server copy by a web track id. Queries with includeDeletedTracks leave deleted tracks out unless
 * it is true.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrilaTix.DbServices.Models;
using BrilaTix.Enums;

namespace BrilaTix.DbServices
{
    public interface ITrackDbService
    {
        Task<Track> GetTrack(long trackId);
        Task<List<Track>> GetTrackList(eTrackState state);
        Task<List<Track>> GetAllTracks(bool includeDeletedTracks = false);
        /// <summary>
        /// Skip and take page through the tracks in the given states. For example, skip 20 and take
        /// 10 return the third page of ten.
        /// </summary>
        Task<List<Track>> GetTracksByState(List<eTrackState> states, int skip, int take, bool includeDeletedTracks = false);
        Task<int> GetTracksCount();
        Task<List<Track>> GetNewOrModifiedTracks();
        Task<Track> GetTrackForWebId(int webTrackId);
        /// <summary>
        /// mountLinkedEntities defaults to false, and all web ids are passed as one array.
        /// </summary>
        Task<List<Track>> GetTracksForWebId(int[] webTrackIds, bool mountLinkedEntities = false);
        Task<long> CreateNewTrack(string ownerId);
        Task UpdateTrackLengthPerson(long trackId, double length);
        Task UpdateTrackLengthDog(long trackId, double length);
        Task<long> AddTrackPerson(TrackSet personTrack, bool overrideModifyDateWithLocalTime);
        Task SetTrackOwner(string ownerId);
        Task<int> UpdateTrackForWebId(int webId, string name, string ownerId, long? dogId, DateTime modifiedUtc, string description, string weather, string windStrength, string windDirection);
        Task AddTrackDog(TrackSet dogTrack, bool setLocalModifiedDate);
        Task<bool> RenameTrack(long trackId, string name);
        Task<bool> SetTrackState(long trackId, eTrackState state);
        Task<bool> SetDogTrackStartTime(long trackId);
        /// <summary>
        /// Each end-time setter has one form without a time and one taking recordingStopped, which
        /// may be null.
        /// </summary>
        Task<bool> SetPersonTrackEndTime(long trackId);
        Task<bool> SetPersonTrackEndTime(long trackId, DateTime? recordingStopped);
        Task<bool> SetDogTrackEndTime(long trackId);
        Task<bool> SetDogTrackEndTime(long trackId, DateTime? recordingStopped);
        Task<bool> SetDogId(long trackId, long dogId);
        Task<bool> UpdateTrack(long trackId, string description, eWeather? weather, eWind? windStrength, eWindDirection? windDirection);
        Task<bool> UpdateWebIdAndClearLocalModifyDate(long trackId, long webTrackId);
        Task SetTrackAsDeleted(long trackId, DateTime? deletedUtc = null);
        Task DeleteTrack(long trackId);
        Task AbortDogTrack(long trackId);
        Task DeleteFlags(long trackId);
        Task DeleteFlag(long trackId, long flagId);
        /// <summary>
        /// A flag status is set for one flag by id, for a track's flags by status, or from a given
        /// FlagLocation.
        /// </summary>
        Task SetFlagStatus(long trackId, long flagId, bool isFound);
        Task SetFlagStatus(long trackId, FlagLocation.eFlagStatus status);
        Task SetFlagStatus(long trackId, FlagLocation flagLocation);
        Task DeleteTrackLocations(long trackId);
        Task DeleteDogTrackLocations(long trackId);
        Task<int> PurgeOnlineData();
        Task<int> PurgeOthersOnlineTracks(string ownerId);
        Task UpdateSocialCountForWebId(int trackingSessionId, int likesCount, int iLikeIt, int commentsCount);
        Task AddTrackLocations(long trackId, List<TrackLocation> trackLocations);
        Task<List<FlagLocation>> GetAllFlagLocations(long trackId);
        Task AddFlagLocations(long trackId, List<FlagLocation> flagLocations);
        Task<FlagLocation> AddFlagLocation(long trackId, FlagLocation flagLocation);
        Task ClearFlags(long trackId);
    }
}
