/*
 * Wraps the "social/v2" endpoints for likes, comments, per-session details and events. Each method
 * builds a route under Path and delegates to IHttpService, returning that service's pair of
 * success and error responses. Simple identifiers travel in the query string. Comment text and id
 * lists travel as the request body. The class keeps no state beyond the shared HTTP service, so
 * its calls need no particular order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.Helpers;

namespace BrilaTix.ApiServices
{
    public class SocialApiService
    {
        private readonly IHttpService _httpService;
        private const string Path = "social/v2";

        public SocialApiService(IHttpService httpService)
        {
            _httpService = httpService;
        }

        /// <summary>
        /// This route has no body: the session id is appended as a query parameter, as it is in
        /// DeleteLike.
        /// </summary>
        public async Task<(GenericIdResponse, GenericErrorResponse)> AddLike(int trackingSessionId)
        {
            return await _httpService.Post<GenericIdResponse, GenericErrorResponse>(
                $"{Path}/AddLike?TrackingSessionId={trackingSessionId}");
        }

        public async Task<(GenericIdResponse, GenericErrorResponse)> DeleteLike(int trackingSessionId)
        {
            return await _httpService.Post<GenericIdResponse, GenericErrorResponse>(
                $"{Path}/DeleteLike?TrackingSessionId={trackingSessionId}");
        }

        /// <summary>
        /// The comment goes in an anonymous object body, not in the URL. That object's property
        /// names, TrackingSessionId and Comment, are the field names the request carries, so
        /// renaming them changes what is sent.
        /// </summary>
        public async Task<(GenericIdResponse, GenericErrorResponse)> AddComment(int trackingSessionId, string comment)
        {
            return await _httpService.Post<GenericIdResponse, GenericErrorResponse>(
                $"{Path}/AddComment", new
                {
                    TrackingSessionId = trackingSessionId,
                    Comment = comment
                });
        }

        public async Task<(GenericIdResponse, GenericErrorResponse)> EditComment(int commentId, string comment)
        {
            return await _httpService.Post<GenericIdResponse, GenericErrorResponse>(
                $"{Path}/EditComment", new
                {
                    CommentId = commentId,
                    Comment = comment
                });
        }

        public async Task<(GenericIdResponse, GenericErrorResponse)> DeleteComment(int commentId)
        {
            return await _httpService.Post<GenericIdResponse, GenericErrorResponse>(
                $"{Path}/DeleteComment?CommentId={commentId}");
        }

        public async Task<(SocialDetailsResponse, GenericErrorResponse)> GetDetails(int trackingSessionId)
        {
            return await _httpService.Get<SocialDetailsResponse, GenericErrorResponse>(
                $"{Path}/GetDetails?trackingSessionId={trackingSessionId}");
        }

        /// <summary>
        /// The from value may be null and is passed as is to DateHelper.FormatDateTime. Its output
        /// is placed in the URL without escaping. The events collection is returned as an
        /// IEnumerable.
        /// </summary>
        public async Task<(IEnumerable<EventResponse>, GenericErrorResponse)> GetEvents(DateTime? from = null,
            int maxCount = 10)
        {
            var response =
                await _httpService.Get<CollectionResponse<EventResponse>, GenericErrorResponse>(
                    $"{Path}/GetEvents?fromTimeStamp={DateHelper.FormatDateTime(from, true)}&maxCount={maxCount}");
            return (response.Item1, response.Item2);
        }

        /// <summary>
        /// A GET with no parameters, so the route alone selects the count.
        /// </summary>
        public async Task<(GenericCountResponse, GenericErrorResponse)> GetUnacknowledgedEventCount()
        {
            return await _httpService.Get<GenericCountResponse, GenericErrorResponse>(
                $"{Path}/GetUnacknowledgedEventCount");
        }

        public async Task<(GenericSuccessResponse, GenericErrorResponse)> AcknowledgeEvent(int eventId)
        {
            return await _httpService.Post<GenericSuccessResponse, GenericErrorResponse>(
                $"{Path}/AcknowledgeEvent?eventId={eventId}");
        }

        /// <summary>
        /// This posts to the same AcknowledgeEvent route as the single-id method, but sends the ids
        /// as the body instead of an eventId query parameter.
        /// </summary>
        public async Task<(GenericSuccessResponse, GenericErrorResponse)> AcknowledgeEvents(List<int> eventIds)
        {
            return await _httpService.Post<GenericSuccessResponse, GenericErrorResponse>(
                $"{Path}/AcknowledgeEvent", eventIds);
        }

        /// <summary>
        /// This uses the separate AcknowledgeAllEvents route and sends only the upper bound
        /// toEventId.
        /// </summary>
        public async Task<(GenericSuccessResponse, GenericErrorResponse)> AcknowledgeAllEvent(int toEventId)
        {
            return await _httpService.Post<GenericSuccessResponse, GenericErrorResponse>(
                $"{Path}/AcknowledgeAllEvents?toEventId={toEventId}");
        }
    }
}
