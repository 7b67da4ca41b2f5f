// Stand-in for the DogTracks backend's social/v2/*, Friend/* and Search/* endpoints.
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.Models;

namespace DogTracksApi;

public static class SocialEndpoints
{
    private class CommentBody { public int TrackingSessionId, CommentId; public string Comment; }

    public static void Map(Api api)
    {
        api.Post("social/v2/AddLike", Access.Premium, c =>
        {
            var track = VisibleTrack(c, c.QueryInt("TrackingSessionId"));
            var like = c.S.Likes.FirstOrDefault(l => l.TrackId == track.Id && l.Author == c.Me);
            if (like == null)
            {
                like = new LikeRow { Id = c.S.NextId(), TrackId = track.Id, Author = c.Me, Created = DateTime.UtcNow };
                c.S.Likes.Add(like);
                Touched(c, track, EventType.NewLike);
            }

            return new GenericIdResponse { Id = like.Id };
        });

        api.Post("social/v2/DeleteLike", Access.Premium, c =>
        {
            var track = VisibleTrack(c, c.QueryInt("TrackingSessionId"));
            var like = c.S.Likes.FirstOrDefault(l => l.TrackId == track.Id && l.Author == c.Me) ?? throw new Fail(404);
            c.S.Likes.Remove(like);
            track.SocialUpdated = DateTime.UtcNow;
            return new GenericIdResponse { Id = like.Id };
        });

        api.Post("social/v2/AddComment", Access.Premium, c =>
        {
            var r = c.Body<CommentBody>() ?? throw new Fail(400);
            var track = VisibleTrack(c, r.TrackingSessionId);
            if (string.IsNullOrWhiteSpace(r.Comment))
            {
                throw new Fail(400);
            }

            var comment = new CommentRow { Id = c.S.NextId(), TrackId = track.Id, Author = c.Me, Text = r.Comment, Created = DateTime.UtcNow };
            c.S.Comments.Add(comment);
            Touched(c, track, EventType.NewComment);
            return new GenericIdResponse { Id = comment.Id };
        });

        api.Post("social/v2/EditComment", Access.Premium, c =>
        {
            var r = c.Body<CommentBody>() ?? throw new Fail(400);
            var comment = c.S.Comments.FirstOrDefault(x => x.Id == r.CommentId && x.Author == c.Me) ?? throw new Fail(404);
            if (string.IsNullOrWhiteSpace(r.Comment))
            {
                throw new Fail(400);
            }

            comment.Text = r.Comment;
            comment.Modified = DateTime.UtcNow;
            return new GenericIdResponse { Id = comment.Id };
        });

        api.Post("social/v2/DeleteComment", Access.Premium, c =>
        {
            var comment = c.S.Comments.FirstOrDefault(x => x.Id == c.QueryInt("CommentId")) ?? throw new Fail(404);
            var track = c.S.Tracks.First(t => t.Id == comment.TrackId);
            if (comment.Author != c.Me && track.Owner != c.Me)
            {
                throw new Fail(404);
            }

            c.S.Comments.Remove(comment);
            track.SocialUpdated = DateTime.UtcNow;
            return new GenericIdResponse { Id = comment.Id };
        });

        api.Get("social/v2/GetDetails", Access.Premium, c =>
        {
            var track = VisibleTrack(c, c.QueryInt("trackingSessionId"));
            return new SocialDetailsResponse
            {
                Comments = c.S.Comments.Where(x => x.TrackId == track.Id).OrderBy(x => x.Created).Select(x => new CommentResponse
                {
                    Id = x.Id, Author = Store.Owner(x.Author), Comment = x.Text, Created = x.Created, Modified = x.Modified
                }).ToList(),
                Likes = c.S.Likes.Where(x => x.TrackId == track.Id).OrderBy(x => x.Created).Select(x => new LikeResponse
                {
                    Id = x.Id, Author = Store.Owner(x.Author), Created = x.Created
                }).ToList()
            };
        });

        api.Get("social/v2/GetEvents", Access.Premium, c =>
        {
            var from = c.QueryDate("fromTimeStamp") ?? DateTime.MinValue;
            return c.S.Events.Where(e => e.To == c.Me && e.Created > from).OrderByDescending(e => e.Id)
                .Take(c.QueryInt("maxCount", 10)).Select(e => new EventResponse
                {
                    Id = e.Id, Created = e.Created, Type = e.Type, ApiVersion = "2", Source = Store.Owner(e.Source),
                    Payload = e.Payload is TrackEventPayloadModel p ? Payload(c, p) : e.Payload, Acknowledged = e.Acknowledged
                }).ToList();
        });

        api.Get("social/v2/GetUnacknowledgedEventCount", Access.Premium, c =>
            new GenericCountResponse { Count = c.S.Events.Count(e => e.To == c.Me && !e.Acknowledged) });

        api.Post("social/v2/AcknowledgeEvent", Access.Premium, c =>
        {
            var ids = c.Query("eventId") != null ? new List<int> { c.QueryInt("eventId") } : c.Body<List<int>>() ?? new List<int>();
            Acknowledge(c, e => ids.Contains(e.Id));
            return new GenericSuccessResponse { Success = true };
        });

        api.Post("social/v2/AcknowledgeAllEvents", Access.Premium, c =>
        {
            var to = c.QueryInt("toEventId");
            Acknowledge(c, e => e.Id <= to);
            return new GenericSuccessResponse { Success = true };
        });

        api.Get("Friend/List", Access.Premium, c =>
        {
            var from = c.QueryDate("fromTimeStamp") ?? DateTime.MinValue;
            return c.S.Friendships.Where(f => f.Accepted && (f.From == c.Me || f.To == c.Me) && f.Changed > from)
                .Select(f => c.S.Friend(c.Me, f.From == c.Me ? f.To : f.From)).ToList();
        });

        api.Post("Friend/FriendRequests", Access.Premium, c =>
            c.S.Friendships.Where(f => !f.Accepted && (f.From == c.Me || f.To == c.Me))
                .Select(f => c.S.Friend(c.Me, f.From == c.Me ? f.To : f.From)).ToList());

        api.Post("Friend/Add", Access.Premium, c =>
        {
            var other = Other(c);
            var relation = c.S.Relation(c.Me, other);
            if (relation == null)
            {
                c.S.Friendships.Add(new Friendship { From = c.Me, To = other, Changed = DateTime.UtcNow });
                c.S.AddEvent(other, c.Me, EventType.FriendRequest);
            }
            else if (!relation.Accepted && relation.To == c.Me)
            {
                Accept(c, relation);
            }

            return c.S.Friend(c.Me, other);
        });

        api.Post("Friend/Accept", Access.Premium, c =>
        {
            var other = Other(c);
            var relation = c.S.Relation(c.Me, other);
            if (relation is { Accepted: false } && relation.To == c.Me)
            {
                Accept(c, relation);
            }

            return c.S.Friend(c.Me, other);
        });

        api.Post("Friend/Reject", Access.Premium, c =>
        {
            var other = Other(c);
            c.S.Friendships.RemoveAll(f => !f.Accepted && f.From == other && f.To == c.Me);
            return c.S.Friend(c.Me, other);
        });

        api.Post("Friend/Remove", Access.Premium, c =>
        {
            var other = Other(c);
            c.S.Friendships.RemoveAll(f => (f.From == c.Me && f.To == other) || (f.Accepted && f.From == other && f.To == c.Me));
            return c.S.Friend(c.Me, other);
        });

        api.Post("Friend/IsFriends", Access.Premium, c => c.S.Friend(c.Me, Other(c)));

        api.Post("Search/Search", Access.Premium, c =>
        {
            var q = (c.Query("q") ?? "").Trim();
            return c.S.Users.Where(u => u != c.Me && u.Confirmed && q.Length > 0 &&
                                        ($"{u.FirstName} {u.LastName}".Contains(q, StringComparison.OrdinalIgnoreCase) ||
                                         string.Equals(u.Email, q, StringComparison.OrdinalIgnoreCase)))
                .OrderBy(u => u.FirstName).ThenBy(u => u.LastName)
                .Skip(c.QueryInt("skip")).Take(c.QueryInt("take", 10))
                .Select(u => (UserResponse)c.S.Friend(c.Me, u)).ToList();
        });
    }

    private static TrackRow VisibleTrack(Call c, int id) =>
        c.S.Tracks.FirstOrDefault(t => t.Id == id && t.Data.Deleted == null && c.S.CanSee(c.Me, t)) ?? throw new Fail(404);

    private static void Touched(Call c, TrackRow track, EventType type)
    {
        track.SocialUpdated = DateTime.UtcNow;
        c.S.AddEvent(track.Owner, c.Me, type, new TrackEventPayloadModel { TrackId = track.Id });
    }

    /// <summary>The track payload as the receiving user sees it now.</summary>
    private static TrackEventPayloadModel Payload(Call c, TrackEventPayloadModel p)
    {
        var track = c.S.Tracks.FirstOrDefault(t => t.Id == p.TrackId);
        var owner = track?.Owner;
        return new TrackEventPayloadModel
        {
            TrackId = p.TrackId, TrackName = track?.Data.Name ?? p.TrackName, IsMine = owner == c.Me,
            OwnerId = owner?.Id ?? p.OwnerId, OwnerFirstName = owner?.FirstName ?? p.OwnerFirstName,
            OwnerLastName = owner?.LastName ?? p.OwnerLastName
        };
    }

    private static void Acknowledge(Call c, Func<EventRow, bool> which)
    {
        foreach (var e in c.S.Events.Where(e => e.To == c.Me && which(e)))
        {
            e.Acknowledged = true;
        }
    }

    private static User Other(Call c)
    {
        var other = c.S.FindUserById(c.Query("userId"));
        return other == null || other == c.Me ? throw new Fail(404) : other;
    }

    private static void Accept(Call c, Friendship relation)
    {
        relation.Accepted = true;
        relation.Changed = DateTime.UtcNow;
        c.S.AddEvent(relation.From, c.Me, EventType.FriendAccept);
    }
}
