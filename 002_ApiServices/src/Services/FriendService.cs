/*
 * Thin layer over FriendApiService for the friends list and friend requests. The two list methods
 * turn an API error into an empty sequence with the flag set to true, so callers can tell a failed
 * load from an empty one only through that flag. The four request actions pass the friend id
 * through unchanged and return the API's FriendResponse. They discard the error value, so callers
 * get only whatever response came back, possibly null.
 */
using BrilaTix.ApiServices;
using BrilaTix.ApiServices.Models.Response;

namespace BrilaTix.Services;

public class FriendService
{
    private readonly FriendApiService _friendApiService;

    public FriendService(FriendApiService friendApiService)
    {
        _friendApiService = friendApiService;
    }

    public async Task<(IEnumerable<FriendResponse> friends, bool error)> GetFriends()
    {
        var (friends, error) = await _friendApiService.List();
        if (error == null)
        {
            return (friends, false);
        }
        
        return (Enumerable.Empty<FriendResponse>(), true);
    }
    
    public async Task<(IEnumerable<FriendResponse> friendrequests, bool error)> GetFriendRequests()
    {
        var (friendrequests, error) = await _friendApiService.FriendRequests();
        if (error == null)
        {
            return (friendrequests, false);
        }
        
        return (Enumerable.Empty<FriendResponse>(), true);
    }

    public async Task<FriendResponse?> SendFriendRequest(string friendId)
    {
        var (friendResponse, error) = await _friendApiService.Add(friendId);
        return friendResponse;
    }
    
    public async Task<FriendResponse?> RemoveRequest(string friendId)
    {
        var (friendResponse, error) = await _friendApiService.Remove(friendId);
        return friendResponse;
    }
    
    public async Task<FriendResponse?> AcceptRequest(string friendId)
    {
        var (friendResponse, error) = await _friendApiService.Accept(friendId);
        return friendResponse;
    }
    
    public async Task<FriendResponse?> RejectRequest(string friendId)
    {
        var (friendResponse, error) = await _friendApiService.Reject(friendId);
        return friendResponse;
    }
}
