using BrilaTix.ApiServices;
using BrilaTix.DbServices;
using BrilaTix.Helpers;
using BrilaTix.Services;
using DogTracksApi;
using Microsoft.Extensions.DependencyInjection;

namespace DogTracks.Tests;

// DogService.RefreshDogs for a subscriber against the backend stand-in: the newer side wins a change, a delete reaches the other side
public class DogSyncTests
{
    /// <summary>
    /// This is the same lazily started backend as the other test classes use, so all of them share
    /// one store.
    /// </summary>
    internal static readonly Lazy<(Store Store, string Url)> Server = CoreSetup.Backend;

    // A confirmed user whom the test's own call gives a subscription; the device drops the dogs synced for someone else
    // (LoginPageViewModel does so at a new user's sign-in)
    internal static async Task<User> Subscriber(string password)
    {
        // Purged first, so dogs synced for an earlier user do not count here.
        await CoreSetup.Get<IDogDbService>().PurgeLocalSyncedDogs();
        var store = Server.Value.Store;
        var user = new User { Email = $"{Guid.NewGuid():N}@dogs.test", FirstName = "Ann", LastName = "Lee", Confirmed = true };
        lock (store) store.Users.Add(user);
        store.SetPassword(user, password);
        store.SetSubscription(user.Email, DateTime.UtcNow.AddDays(30));
        // Set on each call, because another test may have pointed it elsewhere.
        SettingsHelper.BaseUrl = Server.Value.Url; // the app's own setting (key_baseurl)
        return user;
    }

    [Fact]
    public async Task ChangesAndDeletesOnEitherSideReachTheOther()
    {
        var owner = await Subscriber("Secret-1");
        var store = Server.Value.Store;
        // Signed in by token rather than through the app. The token lasts an hour.
        var user = new CoreTestUser { Id = owner.Id, SignedIn = true, AccessToken = store.IssueAccessToken(owner.Email, TimeSpan.FromHours(1)) };
        var db = CoreSetup.Get<IDogDbService>();
        var dogs = new DogService(new DogApiService(new HttpService(user, new SubscriptionService(null))), db, user);

        // One hour back, so both copies made by the first refresh are older than any edit below.
        var before = DateTime.UtcNow.AddHours(-1);
        var local = new List<BrilaTix.DbServices.Models.Dog>();
        foreach (var name in new[] { "Renamed here", "Renamed there", "Deleted here", "Deleted there" })
            local.Add(await dogs.AddDog(null, name, null, before));
        await dogs.RefreshDogs();
        // Read back after the refresh, which gave each dog its WebDogId.
        local = (await Task.WhenAll(local.Select(d => dogs.GetDog((int)d.DogId!)))).ToList();
        DogRow Row(int i) => store.Dogs.Single(r => r.Id == local[i].WebDogId);

        // Stamped now, which is newer than the server row, so the local name must win.
        await db.UpdateDog((long)local[0].DogId!, local[0].WebDogId, "Renamed here 2", null, DateTime.UtcNow);
        Row(1).Name = "Renamed there 2";
        Row(1).Modified = DateTime.UtcNow;
        await db.SoftDeleteDog((long)local[2].DogId!);
        Row(3).Deleted = DateTime.UtcNow;

        await dogs.RefreshDogs();

        Assert.Equal("Renamed here 2", Row(0).Name);
        Assert.Equal("Renamed there 2", (await dogs.GetDog((int)local[1].DogId!)).Name);
        Assert.NotNull(Row(2).Deleted);
        Assert.NotNull((await dogs.GetDog((int)local[3].DogId!)).DeletedUtc);
        // A rename on the server must not be taken as a delete.
        Assert.Null(Row(1).Deleted);
        // Modified in the past but deleted now. Looking it up by web id must yield a dog that is
        // already marked deleted.
        var gone = new DogRow { Id = store.NextId(), Owner = owner, Name = "Gone", Modified = before, Deleted = DateTime.UtcNow };
        lock (store) store.Dogs.Add(gone); // a track's dog deleted on the server, not yet on this phone
        Assert.NotNull((await dogs.GetOrCreateDogForWebId(gone.Id, "Gone")).DeletedUtc);
        await db.PurgeLocalSyncedDogs();
    }
}
