/*
 * Kinds of events, numbered from 0 in the order declared.
 */
namespace BrilaTix.Models;

public enum EventType
{
    NewComment,
    NewLike,
    FriendRequest,
    FriendAccept,
    NewTrack,
    NewWebTrack,
    FriendAdded
}
