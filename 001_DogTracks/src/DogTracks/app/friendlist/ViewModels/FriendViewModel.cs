using Microsoft.Toolkit.Mvvm.ComponentModel;
using BrilaTix.Models;
using BrilaTix.Services;

namespace DogTracks.Friends;

public partial class FriendViewModel : ObservableObject
{
    private readonly FriendService _friendService;

    [ObservableProperty]
    string friendId;

    [ObservableProperty]
    [AlsoNotifyChangeFor(nameof(FriendName))]
    string friendFirstName;

    [ObservableProperty]
    [AlsoNotifyChangeFor(nameof(FriendName))]
    string friendLastName;

    [ObservableProperty]
    string friendImageUrl;

    [ObservableProperty]
    public FriendStatus friendStatus;

    public string FriendName => $"{FriendFirstName} {FriendLastName}";
}
