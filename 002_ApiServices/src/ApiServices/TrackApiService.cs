/*
 * Wraps the "Track2" endpoints that list, count, fetch and update tracking sessions. Time-filtered
 * queries format their DateTime through DateHelper.FormatDateTime and append it as fromTimeStamp.
 * Collection results arrive as CollectionResponse and are handed back as IEnumerable, paired with
 * the error response. Requests that carry an id list or a session object send it as the POST body.
 * The only shared state is the HTTP service given to the constructor.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.Helpers;

namespace BrilaTix.ApiServices
{
    public class TrackApiService
    {
        private readonly IHttpService _httpService;
        private const string Path = "Track2";

        public TrackApiService(IHttpService httpService)
        {
            _httpService = httpService;
        }

        /// <summary>
        /// The timestamp is added by string concatenation after the interpolated path.
        /// GetMyCompleteTracks, GetNewTracksCount and GetMySocialCounts build their URLs the same
        /// way.
        /// </summary>
        public async Task<(IEnumerable<TrackingSessionIdResponse>, GenericErrorResponse)> GetMyTracks(System.DateTime fromDateTime)
        {
            var response = await _httpService.Get<CollectionResponse<TrackingSessionIdResponse>, GenericErrorResponse>($"{Path}/GetMyTracks?fromTimeStamp=" + DateHelper.FormatDateTime(fromDateTime, true));
            
            return (response.Item1, response.Item2);
        }

        public async Task<(IEnumerable<TrackingSessionResponse>, GenericErrorResponse)> GetMyCompleteTracks(
            System.DateTime fromDateTime)
        {
            var response =
                await _httpService.Get<CollectionResponse<TrackingSessionResponse>, GenericErrorResponse>(
                    $"{Path}/GetMyCompleteTracks?fromTimeStamp=" + DateHelper.FormatDateTime(fromDateTime, true));
            return (response.Item1, response.Item2);
        }

        /// <summary>
        /// Paging is passed straight through: skip=20 and take=10 make the URL end in
        /// skip=20&amp;take=10.
        /// </summary>
        public async Task<(IEnumerable<TrackingSessionResponse>, GenericErrorResponse)> GetTracks(int skip, int take)
        {
            var response =
                await _httpService.Get<CollectionResponse<TrackingSessionResponse>, GenericErrorResponse>(
                    $"{Path}/GetTracks?skip={skip}&take={take}");
            return (response.Item1, response.Item2);
        }

        public async Task<(NewFeedTrackCountsResponse, GenericErrorResponse)> GetNewTracksCount(
            System.DateTime fromDateTime)
        {
            return await _httpService.Get<NewFeedTrackCountsResponse, GenericErrorResponse>(
                $"{Path}/GetNewTracksCount?fromTimeStamp=" + DateHelper.FormatDateTime(fromDateTime, true));
        }

        /// <summary>
        /// The session ids go in the POST body, so the URL stays the same however many ids are
        /// requested, and full session responses come back.
        /// </summary>
        public async Task<(IEnumerable<TrackingSessionResponse>, GenericErrorResponse)> GetCompleteTracks(
            List<int> trackSessionModelIds)
        {
            var response = await _httpService.Post<CollectionResponse<TrackingSessionResponse>, GenericErrorResponse>(
                $"{Path}/GetCompleteTracks", trackSessionModelIds);
            return (response.Item1, response.Item2);
        }

        /// <summary>
        /// The whole session request object is posted as the body, and the GenericIdResponse from
        /// the server is returned unchanged.
        /// </summary>
        public async Task<(GenericIdResponse, GenericErrorResponse)> Update(TrackingSessionRequest trackingSession)
        {
            return await _httpService.Post<GenericIdResponse, GenericErrorResponse>(
                $"{Path}/Update", trackingSession);
        }

        /// <summary>
        /// These are per-session social counts since the given time, returned in the same
        /// collection-to-IEnumerable pattern as the other list queries.
        /// </summary>
        public async Task<(IEnumerable<SocialCountResponse>, GenericErrorResponse)> GetMySocialCounts(
            System.DateTime fromDateTime)
        {
            var response = await _httpService.Get<CollectionResponse<SocialCountResponse>, GenericErrorResponse>(
                $"{Path}/GetMySocialCounts?fromTimeStamp=" + DateHelper.FormatDateTime(fromDateTime, true));
            return (response.Item1, response.Item2);
        }
    }
}
