/*
 * Holds one person's display data and friendship status for binding; FriendName joins the first
 * and last names and is re-notified when either changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using BrilaTix.Models;
using BrilaTix.Services;

namespace DogTracks.Friends;

public partial class FriendViewModel : ObservableObject
{
    private readonly FriendService _friendService;

    [ObservableProperty]
    string friendId;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FriendName))]
    string friendFirstName;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FriendName))]
    string friendLastName;

    [ObservableProperty]
    string friendImageUrl;

    [ObservableProperty]
    public FriendStatus friendStatus;

    /// <summary>
    /// A null part becomes empty, so a missing last name yields "Ann ".
    /// </summary>
    public string FriendName => $"{FriendFirstName} {FriendLastName}";
}
