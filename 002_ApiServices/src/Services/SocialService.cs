/*
 * Wraps the social API client for likes, comments, event details and the event feed, and returns
 * results in the shapes the app uses. Most calls just return the API response. GetDetails and
 * GetEvents turn an API error into a failed flag instead. GetEvents also turns each raw event into
 * an EventModel with a localized message. AcknowledgeAllEvent updates the shared user view model,
 * so a successful acknowledgement clears the unread event count that other code reads.
 */
using BrilaTix.ApiServices;
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.Models;
using BrilaTix.Shared;
using Microsoft.Extensions.Localization;

namespace BrilaTix.Services;

public class SocialService
{
    private readonly SocialApiService _socialApiService;
    /// <summary>
    /// Shared user state; only AcknowledgeAllEvent writes to it, resetting EventCount.
    /// </summary>
    private readonly IUserViewModel _user;
    private readonly ILocalizer _localizer;

    public SocialService(SocialApiService socialApiService, IUserViewModel userViewModel, ILocalizer localizer)
    {
        _socialApiService = socialApiService;
        _user = userViewModel;
        _localizer = localizer;
    }

    public async Task<GenericIdResponse> AddLike(int trackingSessionId)
    {
        // The error half of the API tuple is dropped here and in the other write calls, so the
        // caller gets only the response value and no separate error signal.
        var (response, _) = await _socialApiService.AddLike(trackingSessionId);
        return response;
    }

    public async Task<GenericIdResponse> DeleteLike(int trackingSessionId)
    {
        var (response, _) = await _socialApiService.DeleteLike(trackingSessionId);
        return response;
    }

    public async Task<GenericIdResponse> AddComment(int trackingSessionId, string comment)
    {
        var (response, _) = await _socialApiService.AddComment(trackingSessionId, comment);
        return response;
    }

    public async Task<GenericIdResponse> EditComment(int commentId, string comment)
    {
        var (response, _) = await _socialApiService.EditComment(commentId, comment);
        return response;
    }

    public async Task<GenericIdResponse> DeleteComment(int commentId)
    {
        var (response, _) = await _socialApiService.DeleteComment(commentId);
        return response;
    }

    public async Task<(SocialDetailsResponse? response, bool failed)> GetDetails(int trackingSessionId)
    {
        var (response, errorResponse) = await _socialApiService.GetDetails(trackingSessionId);

        // A non-null error wins over any response, so callers get either (response, false) or
        // (null, true).
        return errorResponse is not null ? (null, true) : (response, false);
    }

    public async Task<(List<EventModel> eventList, bool failed)> GetEvents()
    {
        var (response, errorResponse) = await _socialApiService.GetEvents();

        if (errorResponse is not null)
        {
            // Returning an empty list together with true lets callers tell a failed request apart
            // from a feed that simply has no events.
            return (new List<EventModel>(), true);
        }

        var events = new List<EventModel>();

        foreach (var eventResponse in response)
        {
            // Each event is copied field by field; Message is derived by PayloadToMessage and is
            // null for unknown types or missing track payloads.
            var eventModel = new EventModel
            {
                Id = eventResponse.Id,
                Acknowledged = eventResponse.Acknowledged,
                Created = eventResponse.Created,
                Type = eventResponse.Type,
                Source = eventResponse.Source,
                Message = PayloadToMessage(eventResponse),
                Payload = eventResponse.Payload
            };
            events.Add(eventModel);
        }

        return (events, false);
    }

    public async Task<GenericCountResponse?> GetUnacknowledgedCount()
    {
        var (response, _) = await _socialApiService.GetUnacknowledgedEventCount();

        return response;
    }

    public async Task<GenericSuccessResponse?> AcknowledgeAllEvent(int toEventId)
    {
        var (response, _) = await _socialApiService.AcknowledgeAllEvent(toEventId);

        if (response is not null && response.Success)
        {
            // Only a response that reports Success clears the count; a null or unsuccessful
            // response leaves EventCount unchanged.
            _user.EventCount = 0;
        }

        return response;
    }

    private string? PayloadToMessage(EventResponse eventResponse)
    {
        try
        {
            // The cast gives null when the payload is not a track payload, and the comment and
            // like cases then produce no message.
            var payload = eventResponse.Payload as TrackEventPayloadModel;
            LocalizedString? message;
            switch (eventResponse.Type)
            {
                case EventType.NewComment:
                    message = payload is not null ? _localizer.GetString("EventList_CommentOnTrack", eventResponse.Source.FullName, payload.TrackName) : null;
                    break;
                case EventType.NewLike:
                    message = payload is not null ? _localizer.GetString("EventList_FriendTrackLike", eventResponse.Source.FullName, payload.TrackName) : null;
                    break;
                // Friend events need only the sender's name, so they work even without a payload.
                case EventType.FriendRequest:
                    message = _localizer.GetString("EventList_NewFriendRequest", eventResponse.Source.FullName);
                    break;
                case EventType.FriendAccept:
                    message = _localizer.GetString("EventList_FriendRequestAccept", eventResponse.Source.FullName);
                    break;
                default:
                    message = null;
                    break;
            }

            return message;
        }
        catch (Exception ex)
        {
            var message = ex.Message;
        }

        // Reached only after an exception, such as a null Source while formatting, so one bad
        // event yields a null message rather than failing the whole GetEvents call.
        return null;
    }
}
