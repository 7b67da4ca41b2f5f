/*
 * Calls the friend endpoints through IHttpService. One listing call can be filtered by an optional
 * timestamp. Several action calls post the target user id in the query string with no body.
 * Results come back as a success model and an error model side by side.
 */
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.Helpers;

namespace BrilaTix.ApiServices;

public class FriendApiService
{
    private const string Path = "Friend";
    private readonly IHttpService _httpService;

    public FriendApiService(IHttpService httpService)
    {
        _httpService = httpService;
    }

    public async Task<(IEnumerable<FriendResponse>, GenericErrorResponse)> List(DateTime? fromTimeStamp = null)
    {
        // The timestamp, null by default, is formatted by DateHelper.FormatDateTime with its flag
        // set to true before it goes into the query. The collection is returned as an IEnumerable
        // in the tuple.
        var (items, error) =
            await _httpService.Get<CollectionResponse<FriendResponse>, GenericErrorResponse>(
                $"{Path}/List?fromTimeStamp={DateHelper.FormatDateTime(fromTimeStamp, true)}");
        return (items, error);
    }

    public async Task<(FriendResponse, GenericErrorResponse)> Add(string id)
    {
        return await _httpService.Post<FriendResponse, GenericErrorResponse>($"{Path}/Add?userId=" + id);
    }

    public async Task<(FriendResponse, GenericErrorResponse)> Accept(string id)
    {
        return await _httpService.Post<FriendResponse, GenericErrorResponse>($"{Path}/Accept?userId=" + id);
    }

    public async Task<(FriendResponse, GenericErrorResponse)> Reject(string id)
    {
        return await _httpService.Post<FriendResponse, GenericErrorResponse>($"{Path}/Reject?userId=" + id);
    }

    public async Task<(FriendResponse, GenericErrorResponse)> Remove(string id)
    {
        return await _httpService.Post<FriendResponse, GenericErrorResponse>($"{Path}/Remove?userId=" + id);
    }

    public async Task<(FriendResponse, GenericErrorResponse)> IsFriends(string id)
    {
        return await _httpService.Post<FriendResponse, GenericErrorResponse>($"{Path}/IsFriends?userId=" + id);
    }

    public async Task<(IEnumerable<FriendResponse>, GenericErrorResponse)> FriendRequests()
    {
        // Unlike List, this call fetches its collection with a POST and takes no filter.
        var (items, error) =
            await _httpService.Post<CollectionResponse<FriendResponse>, GenericErrorResponse>(
                $"{Path}/FriendRequests");
        return (items, error);
    }
}
