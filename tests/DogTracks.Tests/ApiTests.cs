/*
 * Builds the core library's services by hand around one CoreTestUser and a shared HttpService, and
 * calls them against the test server over HTTP. Results are checked in the returned tuples, on the
 * user object and in the server's Store, where mails, tokens and subscriptions are read or set
 * directly. The dog and track databases come from CoreSetup.Get, so they are shared by every
 * instance, while each instance has its own user; the friends test makes a second instance for a
 * second account. Most tests start from SignedInUser, which registers, confirms through the mailed
 * link and signs in.
 */
using System.Web;
using BrilaTix.ApiServices;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.DbServices;
using BrilaTix.DbServices.Models;
using BrilaTix.Enums;
using BrilaTix.Helpers;
using BrilaTix.Models;
using BrilaTix.Services;
using DogTracksApi;
using Microsoft.Extensions.DependencyInjection;
using Plugin.Firebase.CloudMessaging;

namespace DogTracks.Tests;

// The core library's account, dog, track, friend and social services against the backend stand-in, started in-process on a free loopback port
public class ApiTests
{
    /// <summary>
    /// The same lazy server as the other test classes, started on the first read of Value.
    /// </summary>
    private static readonly Lazy<(Store Store, string Url)> Server = CoreSetup.Backend;

    private readonly Store _store = Server.Value.Store;
    private readonly CoreTestUser _user = new();
    private readonly AccountService _account;
    private readonly DogApiService _dogApi;
    private readonly DogService _dogs;
    private readonly TrackService _tracks;
    private readonly FriendService _friends;
    private readonly SocialService _social;

    public ApiTests()
    {
        // Set before HttpService is built, so every service below sends its requests to the test
        // server.
        SettingsHelper.BaseUrl = Server.Value.Url; // the app's own setting (key_baseurl)
        Microsoft.Maui.Controls.Application.Current?.SendSleep(); // an app started by another test syncs no more beside these calls
        CoreSetup.AwaitEarlierApp();
        var http = new HttpService(_user, new SubscriptionService(null));
        _dogApi = new DogApiService(http);
        var trackDb = CoreSetup.Get<ITrackDbService>(); // first: a fresh DB's DogDbService waits on the container for itself
        _dogs = new DogService(_dogApi, CoreSetup.Get<IDogDbService>(), _user);
        _tracks = new TrackService(new TrackApiService(http), trackDb, _user, _dogs);
        _friends = new FriendService(new FriendApiService(http));
        _social = new SocialService(new SocialApiService(http), _user, null);
        var notifications = new NotificationService(new NotificationApiService(http), CrossFirebaseCloudMessaging.Current);
        _account = new AccountService(_tracks, _dogs, new AccountApiService(http, _user), _user, notifications);
    }

    // Registers, follows the link of the confirmation mail as the app's deep link does, and signs in
    private async Task<string> SignedInUser(string password = "Secret-1", bool subscribed = false)
    {
        var email = $"{Guid.NewGuid():N}@dogs.test";
        var (registered, _) = await _account.Register(new RegisterRequest
            { FirstName = "Ann", LastName = "Lee", Email = email, Password = password, CountryCode = "sv-SE" });
        Assert.True(registered);

        var link = new Uri(_store.LastMail(email).Link);
        Assert.Equal("/Account/ConfirmEmail", link.LocalPath);
        var query = HttpUtility.ParseQueryString(link.Query);
        Assert.Equal(email, query.Get("email"));
        Assert.True((await _account.ConfirmAccount(email, query.Get("token"), false)).Item1);

        Assert.True((await _account.SignIn(email, password)).Item1);
        if (subscribed)
        {
            _store.SetSubscription(email, DateTime.UtcNow.AddDays(30)); // the billing side, in-process
        }

        return email;
    }

    [Fact]
    public async Task AccountIsRegisteredConfirmedSignedInUpdatedAndPasswordChanged()
    {
        var email = await SignedInUser();
        Assert.True(_user.SignedIn);
        Assert.Equal(("Ann", "Lee"), (_user.FirstName, _user.LastName));

        var (details, _) = await _account.Details();
        Assert.Equal(_user.Id, details.Id);

        Assert.True((await _account.Update("Anna", "Berg")).Item1);
        Assert.Equal(("Anna", "Berg"), (_user.FirstName, _user.LastName));

        // A wrong current password fails with exactly one error, coded PasswordMismatch; the right
        // one succeeds.
        var (wrong, error) = await _account.ChangePassword("not-it", "Secret-2");
        Assert.False(wrong);
        Assert.Equal("PasswordMismatch", error.Errors.Single().Code);
        Assert.True((await _account.ChangePassword("Secret-1", "Secret-2")).Item1);

        // Signing out and in again with the new password loads the updated first name, so the
        // update was kept on the server.
        _user.SignOut();
        Assert.True((await _account.SignIn(email, "Secret-2")).Item1);
        Assert.Equal("Anna", _user.FirstName);
    }

    [Fact]
    public async Task SignInErrorsCarryTheirFlags()
    {
        // The account is registered but never confirmed: signing in flags EmailNotConfirmed, a
        // wrong password flags WrongCredentials, and neither attempt signs the user in.
        var email = $"{Guid.NewGuid():N}@dogs.test";
        await _account.Register(new RegisterRequest
            { FirstName = "Bo", LastName = "Ek", Email = email, Password = "Secret-1", CountryCode = "sv-SE" });

        var (_, unconfirmed) = await _account.SignIn(email, "Secret-1");
        Assert.True(unconfirmed.EmailNotConfirmed);

        var (_, wrong) = await _account.SignIn(email, "Secret-9");
        Assert.True(wrong.WrongCredentials);
        Assert.False(_user.SignedIn);
    }

    [Fact]
    public async Task ForgottenPasswordIsResetThroughTheMailedLink()
    {
        var email = await SignedInUser();
        Assert.True((await _account.ForgotPassword(email)).Item1);

        var link = new Uri(_store.LastMail(email).Link);
        // The reset mail links to the reset path, and its token is used for one reset request.
        Assert.Equal("/ResetPasswordLink", link.LocalPath);
        var token = HttpUtility.ParseQueryString(link.Query).Get("token");
        var reset = new ResetPasswordRequest { Email = email, Token = token, NewPassword = "Secret-3", NewPassword2 = "Secret-3" };
        Assert.True((await _account.ResetPassword(reset)).Item1);

        var (again, error) = await _account.ResetPassword(reset); // a token works once
        Assert.False(again);
        Assert.Contains(error.Errors, e => e.Code == "InvalidToken");
        Assert.True((await _account.SignIn(email, "Secret-3")).Item1);
    }

    [Fact]
    public async Task ExpiredAccessTokenIsRefreshedAndTheCallRetried()
    {
        var email = await SignedInUser();
        // A lifetime of minus one minute gives a token that has already expired. Details must
        // succeed anyway, which requires a refresh and a retry: the error is null and both the
        // access and the refresh token have been replaced.
        var expired = _store.IssueAccessToken(email, TimeSpan.FromMinutes(-1));
        var refreshToken = _user.RefreshToken;
        _user.AccessToken = expired;

        var (details, error) = await _account.Details();

        Assert.Null(error);
        Assert.Equal(_user.Id, details.Id);
        Assert.NotEqual(expired, _user.AccessToken);
        Assert.NotEqual(refreshToken, _user.RefreshToken);
    }

    [Fact]
    public async Task PremiumCallOfANonSubscriberEndsInRedirectToPurchase()
    {
        await SignedInUser();

        // No subscription was set, so the premium call returns no dogs and a redirect-to-purchase
        // error, and the user stays signed in.
        var (dogs, error) = await _dogApi.List(_user.Id);

        Assert.Null(dogs);
        Assert.True(error.RedirectToPurchase);
        Assert.True(_user.SignedIn);
    }

    [Fact]
    public async Task SubscribersDogsSyncBothWays()
    {
        var email = await SignedInUser(subscribed: true);
        // One dog exists only in the phone database and one only on the server; RefreshDogs must
        // upload the first, giving it a WebDogId, and download the second.
        var local = await _dogs.AddDog(null, "Local " + email, null, DateTime.UtcNow);
        var (remote, _) = await _dogApi.AddOrUpdate(new DogRequest { Name = "Remote " + email, Modified = DateTime.UtcNow });

        await _dogs.RefreshDogs();

        var uploaded = (await _dogs.GetDog((int)local.DogId!)).WebDogId;
        Assert.NotNull(uploaded);
        Assert.Equal("Local " + email, (await _dogApi.GetDog((int)uploaded)).Item1.Name);
        Assert.Contains(await _dogs.GetAllDogs(), d => d.WebDogId == remote.Id && d.Name == "Remote " + email);
    }

    [Fact]
    public async Task FriendsCompletedTrackReachesTheFeedAndLikesAndCommentsComeBackAsEvents()
    {
        await SignedInUser(subscribed: true);
        // A second instance with its own user and services acts as the friend; both accounts are
        // subscribed, so premium calls go through.
        var bob = new ApiTests();
        await bob.SignedInUser(subscribed: true);

        // lay a track, run the dog on it, and sync it up
        TrackLocation Point(int i, TrackLocation.eTrackType type) => new()
        {
            TrackType = type, Sequence = i, Latitude = 57.7 + i * 0.0002, Longitude = 11.97, Altitude = 10, Speed = 1,
            Bearing = 0, GpsAccuracy = 4, TimeStampUtc = DateTime.UtcNow.AddSeconds(i)
        };
        // The order matters: create the track, add four person points and stop, complete it as
        // Forest, add the dog, start the laid track, add three dog points and an end time,
        // complete it, then RefreshWebTracks uploads it and sets WebTrackId. Each point is 0.0002
        // degrees of latitude north of the one before, about 22 m.
        var track = await _tracks.CreateNewTrack(_user.Id);
        await _tracks.AddLocationsToTrack(track.TrackId, 60, Enumerable.Range(0, 4).Select(i => Point(i, TrackLocation.eTrackType.Person)).ToList());
        await _tracks.StopPersonTracking(track.TrackId);
        var laid = await _tracks.CompleteNewTrack(track.TrackId, "Forest", new List<FlagLocation>());
        var dog = await _dogs.AddDog(null, "Rex", null, DateTime.UtcNow);
        await _tracks.StartLaidTrack(track.TrackId);
        await _tracks.AddLocationsToTrack(track.TrackId, 50, Enumerable.Range(0, 3).Select(i => Point(i, TrackLocation.eTrackType.Dog)).ToList());
        await _tracks.SetDogTrackEndTime(track.TrackId, DateTime.UtcNow.AddSeconds(90));
        await _tracks.CompleteLaidTrack(track.TrackId, "Forest", dog.DogId!.Value, laid.FlagList(), "wet", eWeather.Rain, eWind.Calm, eWindDirection.SW);
        await _tracks.RefreshWebTracks();
        var webId = (int)(await _tracks.GetTrack(track.TrackId)).WebTrackId!;

        // The friend sends a request, and accepting it returns the Unfollow status.
        Assert.Equal(FriendStatus.RequestSent, (await bob._friends.SendFriendRequest(_user.Id)).FriendStatus);
        Assert.Equal(FriendStatus.Unfollow, (await _friends.AcceptRequest(bob._user.Id)).FriendStatus);

        var (feed, _) = await bob._tracks.GetTracks(take: 1000); // the shared phone DB syncs up other tests' tracks too
        var seen = feed.Single(t => t.WebTrackId == webId);
        // The feed's copy must keep the track's name, owner, all four person points and the dog's
        // name.
        Assert.Equal(("Forest", _user.Id, 4, "Rex"), (seen.Name, seen.Owner.Id, seen.PersonTrack.TrackLocations.Count, seen.Dog.Name));
        Assert.NotNull(await bob._social.AddLike(webId));
        Assert.NotNull(await bob._social.AddComment(webId, "Good dog"));

        var (events, _) = await _social.GetEvents();
        // The assertion expects the events in reverse order of occurrence: the comment, then the
        // like, then the friend request. The first two carry the track's name.
        Assert.Equal(new[] { EventType.NewComment, EventType.NewLike, EventType.FriendRequest }, events.Select(e => e.Type));
        Assert.All(events.Take(2), e => Assert.Equal("Forest", ((TrackEventPayloadModel)e.Payload).TrackName));
        // Refreshing from the server brings the like and the comment counts into the phone's copy
        // of the track.
        Assert.True(await _tracks.RefreshTracks());
        var mine = await _tracks.GetTrack(track.TrackId);
        Assert.Equal((1, 1), (mine.LikesCount, mine.CommentsCount));
    }
}
