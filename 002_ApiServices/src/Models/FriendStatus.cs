/*
 * Friendship state between users; None is 0 and the default.
 */
namespace BrilaTix.Models;

public enum FriendStatus
{
    None,
    Unfollow,
    RequestReceived,
    RequestSent
}
