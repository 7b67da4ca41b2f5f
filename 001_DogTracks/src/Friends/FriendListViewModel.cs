/*
 * Drives a friend list page. With an empty search phrase it shows incoming friend requests
 * followed by existing friends; otherwise it runs a debounced, paged user search. Every load path
 * goes through PerformSearch, which sets the caption, toggles the busy and refreshing flags, and
 * turns any exception into an alert. _nofLoadedFriends is the shared paging offset: Refresh and
 * TextChanged reset it to zero so results replace the list, while LoadMoreFriends keeps it so the
 * next page is appended. The friend action commands update a row's status from the service reply.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DogTracks.Shared;
using BrilaTix.Services;
using DogTracks.Services;
using BrilaTix.Shared;
using BrilaTix.ApiServices.Models.Response;

namespace DogTracks.Friends;

public partial class FriendListViewModel(IUserViewModel userViewModel, IMessageService messageService,
    ILocalizer localizer, FriendService friendService, SearchService searchService, IFirebaseAnalyticsService firebaseAnalyticsService)
    : BasePageViewModel(firebaseAnalyticsService)
{
    private readonly IMessageService _messageService = messageService;
    private readonly ILocalizer _localizer = localizer;
    private readonly FriendService _friendService = friendService;
    private readonly SearchService _searchService = searchService;


    /// <summary>
    /// Checked by Refresh and LoadMoreFriends so they return early while a load is running;
    /// PerformSearch clears it when it finishes.
    /// </summary>
    private bool _isLoadingFriends;

    /// <summary>
    /// Paging offset: the number of search results already in Friends, passed as the start index
    /// for the next page.
    /// </summary>
    int _nofLoadedFriends;



    [ObservableProperty]
    public string searchPhrase;

    [ObservableProperty]
    public string searchCaption;

    [ObservableProperty]
    public bool isRefreshing;

    [ObservableProperty]
    public ObservableCollection<FriendViewModel> friends = [];

    public IUserViewModel User { get; } = userViewModel;

    /// <summary>
    /// Replaced with a new source on each debounced search, so only the delay started by the latest
    /// call can complete.
    /// </summary>
    CancellationTokenSource _throttleCts = new();

    protected override async Task Init()
    {
        // Users who are not signed in or lack a valid subscription get no initial load.
        if (!User.SignedIn || !User.ValidSubscription)
        {
            return;
        }

        await PerformSearch();
    }


    [RelayCommand]
    async Task OnFriendActionFollow(FriendViewModel friend)
    {
        var result = await _friendService.SendFriendRequest(friend.FriendId);
        // The status returned by the service is copied onto the row so its bound actions reflect
        // the new friendship state.
        friend.FriendStatus = result.FriendStatus;
    }


    [RelayCommand]
    async Task OnFriendActionUnFollow(FriendViewModel friend)
    {
        var result = await _friendService.RemoveRequest(friend.FriendId);
        friend.FriendStatus = result.FriendStatus;
    }


    [RelayCommand]
    async Task OnFriendActionAccept(FriendViewModel friend)
    {
        var result = await _friendService.AcceptRequest(friend.FriendId);
        friend.FriendStatus = result.FriendStatus;
    }


    [RelayCommand]
    async Task OnFriendActionReject(FriendViewModel friend)
    {
        var result = await _friendService.RejectRequest(friend.FriendId);
        friend.FriendStatus = result.FriendStatus;
    }


    [RelayCommand]
    async Task OnFriendActionCancel(FriendViewModel friend)
    {
        // Cancelling an outgoing request uses the same removal call as unfollowing.
        var result = await _friendService.RemoveRequest(friend.FriendId);
        friend.FriendStatus = result.FriendStatus;
    }


    [RelayCommand]
    public async Task Refresh()
    {
        if (_isLoadingFriends)
        {
            return;
        }

        // Resetting the offset makes the next search replace the list instead of appending to it.
        _nofLoadedFriends = 0;

        await PerformSearch();

        IsRefreshing = false;
    }


    [RelayCommand]
    public async Task TextChanged()
    {
        _nofLoadedFriends = 0;

        await PerformSearch();
    }


    [RelayCommand]
    public async Task PerformSearch()
    {
        try
        {
            _isLoadingFriends = true;
            IsRefreshing = true;

            if(string.IsNullOrEmpty(SearchPhrase))
            {
                SearchCaption = _localizer.GetString("FriendList_YourFriendsTitleLabel");
                var result = await LoadFriends();
                // Error is set when either the friends call or the requests call failed, and the
                // previous list stays shown.
                Error = !result;
            }
            else{
                SearchCaption = _localizer.GetString("FriendList_YourFriendsSearchTitleLabel");
                await DebouncedSearch();
            }
        }
        catch (Exception)
        {
            await _messageService.AlertAsync(_localizer.GetString("Core_ErrorTitleLabel"), _localizer.GetString("Core_ErrorMessageLabel"));
        }
        finally
        {
            IsRefreshing = false;
            _isLoadingFriends = false;
        }
       
    }


    [RelayCommand]
    public async Task LoadMoreFriends()
    {
        if (_isLoadingFriends)
        {
            return;
        }

        _isLoadingFriends = true;

        await PerformSearch();

        _isLoadingFriends = false;
    }

    async Task DebouncedSearch()
    {
        try
        {
            // Cancelling the previous source aborts its pending delay; the field read on the next
            // line then yields the new source's token.
            Interlocked.Exchange(ref _throttleCts, new()).Cancel();

            // After 500 ms without a newer call, the search runs on the caller's synchronization
            // context. A cancelled delay skips the continuation and surfaces as an
            // OperationCanceledException, which the catch below swallows.
            await Task.Delay(TimeSpan.FromMilliseconds(500), _throttleCts.Token)
                .ContinueWith(async (_) =>
                {
                    await SearchFriends();
                }, CancellationToken.None,
                        TaskContinuationOptions.OnlyOnRanToCompletion,
                        TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
        }
        catch (OperationCanceledException)
        {

        }
    }

    async Task<bool> LoadFriends()
    {
        // Stops any pending debounced search so it cannot overwrite the friend list after the
        // phrase was cleared.
        _throttleCts?.Cancel();

        var (existingFriends, hasError) = await _friendService.GetFriends();
        if (hasError)
        {
            return false;
        }

        var (friendRequests, hasRequestError) = await _friendService.GetFriendRequests();
        if (hasRequestError)
        {
            return false;
        }
       
        // Pending requests come first, then existing friends.
        Friends = friendRequests
            .Concat(existingFriends)
            .Select(ToFriendViewModel)
            .ToObservableCollection();

        return true;
    }

    async Task SearchFriends()
    {
        var (friends, hasError) = await _searchService.Search(SearchPhrase, _nofLoadedFriends, 10);

        if (hasError)
        {
            Error = true;
            return;
        }

        // Keeps the first _nofLoadedFriends rows and appends this page. For example, with 10
        // loaded, offset 10 fetches up to 10 more, giving 20 rows and a new offset of 20.
        Friends = Friends.Take(_nofLoadedFriends)
            .Concat(friends.Select(ToFriendViewModel))
            .ToObservableCollection();

        _nofLoadedFriends = Friends.Count;
    }

    private static FriendViewModel ToFriendViewModel(UserResponse friend)
    {
        return new FriendViewModel
        {
            FriendFirstName = friend.FirstName,
            FriendLastName = friend.LastName,
            FriendId = friend.Id,
            FriendImageUrl = friend.ImageUrl,
            FriendStatus = friend.FriendStatus
        };
    }
}
