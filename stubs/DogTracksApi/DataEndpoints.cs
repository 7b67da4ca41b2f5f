// Stand-in for the DogTracks backend's Dog2/* and Track2/* endpoints (online sync and the feed).
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.Models;

namespace DogTracksApi;

public static class DataEndpoints
{
    public static void Map(Api api)
    {
        api.Get("Dog2/Get", Access.Premium, c =>
        {
            var dog = c.S.Dogs.FirstOrDefault(d => d.Id == c.QueryInt("id"));
            if (dog == null || (dog.Owner != c.Me && !c.S.AreFriends(c.Me, dog.Owner)))
            {
                throw new Fail(404);
            }

            return Store.Dog(dog);
        });

        api.Get("Dog2/List", Access.Premium, c =>
        {
            var owner = c.S.FindUserById(c.Query("id")) ?? c.Me;
            if (owner != c.Me && !c.S.AreFriends(c.Me, owner))
            {
                throw new Fail(404);
            }

            return c.S.Dogs.Where(d => d.Owner == owner && d.Deleted == null).Select(Store.Dog).ToList();
        });

        api.Post("Dog2/AddOrUpdate", Access.Premium, c =>
        {
            var r = c.Body<DogRequest>() ?? throw new Fail(400);
            var dog = r.Id == null ? null : c.S.Dogs.FirstOrDefault(d => d.Id == r.Id && d.Owner == c.Me);
            if (dog == null)
            {
                if (r.Id != null || string.IsNullOrWhiteSpace(r.Name))
                {
                    throw new Fail(404);
                }

                dog = new DogRow { Id = c.S.NextId(), Owner = c.Me };
                c.S.Dogs.Add(dog);
            }

            dog.Name = string.IsNullOrWhiteSpace(r.Name) ? dog.Name : r.Name.Trim();
            dog.Modified = r.Modified ?? DateTime.UtcNow;
            dog.Deleted = r.Deleted;
            return Store.Dog(dog);
        });

        api.Post("Dog2/UpdateImage", Access.Premium, c =>
        {
            var dog = c.S.Dogs.FirstOrDefault(d => d.Id.ToString() == c.Form?["DogId"].ToString() && d.Owner == c.Me)
                      ?? throw new Fail(404);
            if (!c.Files.TryGetValue("ImageData", out var file) || file.Data.Length == 0)
            {
                throw new Fail(400);
            }

            dog.ImageUrl = AccountEndpoints.SaveImage(c.S, "dog", file.Data);
            return Store.Dog(dog);
        });

        api.Post("Track2/Update", Access.Premium, c =>
        {
            var r = c.Body<TrackingSessionRequest>() ?? throw new Fail(400);
            var row = r.Id == null ? null : c.S.Tracks.FirstOrDefault(t => t.Id == r.Id);
            if (row != null && row.Owner != c.Me)
            {
                throw new Fail(404);
            }

            var isNew = row == null;
            if (isNew)
            {
                row = new TrackRow { Id = c.S.NextId(), Owner = c.Me };
                c.S.Tracks.Add(row);
            }

            var dog = c.S.Dogs.FirstOrDefault(d => d.Id == r.Dog && d.Owner == c.Me);
            row.Updated = DateTime.UtcNow;
            row.Data = new TrackingSessionResponse
            {
                Id = row.Id,
                Name = r.Name,
                Dog = dog == null ? null : new TrackingDogResponse { Id = dog.Id },
                Created = Call.ParseDate(r.Created) ?? row.Data?.Created ?? row.Updated,
                Modified = row.Updated,
                Deleted = Call.ParseDate(r.Deleted),
                Visibility = r.Visibility,
                PersonTrack = Track(r.PersonTrack),
                DogTrack = Track(r.DogTrack),
                Flags = (r.Flags ?? Array.Empty<FlagPointRequest>()).Select(f => new FlagPointResponse
                {
                    Status = f.Status, DistanceFromStart = f.DistanceFromStart, AppId = f.AppId, TimeStamp = f.TimeStamp,
                    Sequence = f.Sequence, Altitude = f.Altitude, Latitude = f.Latitude, Longitude = f.Longitude,
                    Bearing = f.Bearing, GpsAccuracy = f.GpsAccuracy, Speed = f.Speed
                }).ToArray(),
                Weather = r.Weather,
                WindStrength = r.WindStrength,
                WindDirection = r.WindDirection,
                Comment = r.Comment
            };

            if (isNew && row.Data.Deleted == null)
            {
                var payload = new TrackEventPayloadModel
                {
                    TrackId = row.Id, TrackName = row.Data.Name, OwnerId = c.Me.Id,
                    OwnerFirstName = c.Me.FirstName, OwnerLastName = c.Me.LastName
                };
                foreach (var friend in c.S.Users.Where(u => c.S.AreFriends(c.Me, u)))
                {
                    c.S.AddEvent(friend, c.Me, EventType.NewTrack, payload);
                }
            }

            return new GenericIdResponse { Id = row.Id };
        });

        api.Get("Track2/GetMyTracks", Access.Premium, c =>
            MyTracks(c).Select(t => new TrackingSessionIdResponse { Id = t.Id, Modified = t.Updated }).ToList());

        api.Get("Track2/GetMyCompleteTracks", Access.Premium, c =>
            MyTracks(c).Select(t => c.S.Track(c.Me, t)).ToList());

        api.Post("Track2/GetCompleteTracks", Access.Premium, c =>
        {
            var ids = c.Body<List<int>>() ?? new List<int>();
            return c.S.Tracks.Where(t => ids.Contains(t.Id) && c.S.CanSee(c.Me, t)).Select(t => c.S.Track(c.Me, t)).ToList();
        });

        // the feed: the user's and the friends' tracks, newest first
        api.Get("Track2/GetTracks", Access.Premium, c =>
            Feed(c).OrderByDescending(t => t.Data.Created).Skip(c.QueryInt("skip")).Take(c.QueryInt("take", 10))
                .Select(t => c.S.Track(c.Me, t)).ToList());

        api.Get("Track2/GetNewTracksCount", Access.Premium, c =>
        {
            var from = c.QueryDate("fromTimeStamp") ?? DateTime.MinValue;
            return new NewFeedTrackCountsResponse { NewTracks = Feed(c).Count(t => t.Data.Created > from) };
        });

        api.Get("Track2/GetMySocialCounts", Access.Premium, c =>
        {
            var from = c.QueryDate("fromTimeStamp") ?? DateTime.MinValue;
            return c.S.Tracks.Where(t => t.Owner == c.Me && t.SocialUpdated > from).Select(t => c.S.Counts(c.Me, t.Id)).ToList();
        });
    }

    private static IEnumerable<TrackRow> MyTracks(Call c)
    {
        var from = c.QueryDate("fromTimeStamp") ?? DateTime.MinValue;
        return c.S.Tracks.Where(t => t.Owner == c.Me && t.Updated > from);
    }

    private static IEnumerable<TrackRow> Feed(Call c) =>
        c.S.Tracks.Where(t => t.Data.Deleted == null && c.S.CanSee(c.Me, t));

    private static TrackResponse Track(TrackRequest r) => new()
    {
        StartTime = Call.ParseDate(r?.StartTime),
        EndTime = Call.ParseDate(r?.EndTime),
        Length = r?.Length ?? 0,
        trackPoints = (r?.TrackPoints ?? Array.Empty<TrackPointRequest>()).Select(p => new TrackPointResponse
        {
            AppId = p.AppId, TimeStamp = Call.ParseDate(p.TimeStamp), Sequence = p.Sequence, Altitude = p.Altitude,
            Latitude = p.Latitude, Longitude = p.Longitude, Bearing = p.Bearing, GpsAccuracy = p.GpsAccuracy, Speed = p.Speed
        }).ToArray()
    };
}
