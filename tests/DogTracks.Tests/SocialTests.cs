using System.Web;
using Android.Content;
using Android.Runtime;
using BrilaTix.ApiServices;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.Models;
using BrilaTix.Services;
using BrilaTix.Shared;
using CommunityToolkit.Maui.Views;
using DogTracks.Controls;
using DogTracks.Event;
using DogTracks.Friends;
using DogTracks.Track.CompletedTrack;
using DogTracks.Track.TrackListFeed;
using DogTracksApi;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using BrilaTix.Helpers;

namespace DogTracks.Tests;

// The feed, friend and event jobs on the app as Android starts it, through the pages' own view models and touches;
// the app's one user signs in as each of the subscribers in turn, the backend stand-in on loopback
public class SocialTests
{
    private static readonly Lazy<(Store Store, string Url)> Server = new(() =>
    {
        var app = Program.Start();
        return (app.Services.GetRequiredService<Store>(), app.Urls.First() + "/");
    });

    private readonly Store _store = Server.Value.Store;
    private IServiceProvider _services;
    private Shell _shell;
    private IUserViewModel User => _services.GetRequiredService<IUserViewModel>();
    private string Res(string key) => _services.GetRequiredService<ILocalizer>().GetString(key);

    private void Launch()
    {
        SettingsHelper.BaseUrl = Server.Value.Url;
        foreach (var popup in Popup.Open) popup.Close();
        var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        application.OnCreate();
        _services = application.Services;
        User.SignOut();
        new MainActivity { Intent = new Intent(Intent.ActionMain) }.Create();
        Application.Current.SendStart();
        _shell = Shell.Current;
    }

    // A confirmed account (a subscriber: the billing side, in-process); returns its e-mail and id
    private async Task<(string Email, string Id, string Name)> Account(bool subscribed = true)
    {
        var (email, name) = ($"{Guid.NewGuid():N}@dogs.test", "L" + Guid.NewGuid().ToString("N")[..8]);
        var account = _services.GetRequiredService<IAccountService>();
        await account.Register(new RegisterRequest { FirstName = "Ann", LastName = name, Email = email, Password = "Secret-12", CountryCode = "SE" });
        await account.ConfirmAccount(email, HttpUtility.ParseQueryString(new Uri(_store.LastMail(email).Link).Query)["token"], false);
        if (subscribed) _store.SetSubscription(email, DateTime.UtcNow.AddDays(30));
        return (email, _store.FindUser(email).Id, name);
    }

    private async Task SignIn((string Email, string, string) who)
    {
        User.SignOut();
        Assert.True((await _services.GetRequiredService<IAccountService>().SignIn(who.Email, "Secret-12")).Item1);
    }

    private async Task<int> Upload(string name) // the signed-in user's completed track, as the app syncs it
    {
        TrackRequest Path(int minutes) => new()
        {
            StartTime = DateTime.UtcNow.AddMinutes(minutes).ToString("o"), EndTime = DateTime.UtcNow.AddMinutes(minutes + 5).ToString("o"), Length = 40,
            TrackPoints = Enumerable.Range(0, 3).Select(i => new TrackPointRequest { Sequence = i, Latitude = 57.7 + i * 0.0002, Longitude = 11.97 }).ToArray()
        };
        var (id, _) = await _services.GetRequiredService<TrackApiService>().Update(new TrackingSessionRequest
            { Name = name, Created = DateTime.UtcNow.ToString("o"), PersonTrack = Path(-30), DogTrack = Path(-10) });
        return id.Id;
    }

    private static IEnumerable<Element> All(Element e) => e.LogicalChildren.SelectMany(All).Prepend(e);

    private static async Task<T> Until<T>(Func<T> probe)
    {
        for (var i = 0; i < 400; i++)
        {
            if (probe() is { } value && !Equals(value, false)) return value;
            await Task.Delay(25);
        }
        throw new TimeoutException("the app did not get there");
    }

    private async Task<T> Open<T>(Action touch) where T : Page
    {
        touch();
        var page = await Until(() => _shell.CurrentPage as T);
        await Until(() => ((Shared.BasePageViewModel)page.BindingContext).StartupCommand.ExecutionTask?.IsCompleted);
        return page;
    }

    private async Task<TrackListFeedPage> Feed()
    {
        await _shell.Navigation.PopToRootAsync();
        _shell.CurrentItem.CurrentItem = _shell.CurrentItem.Items[1];
        return await Open<TrackListFeedPage>(() => { });
    }

    private static async Task Type(Entry entry, string text) // key by key, on the phone's UI thread (the search waits for a pause there)
    {
        for (var i = 1; i <= text.Length; i++)
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            entry.Text = text[..i];
            await Task.Delay(100);
        }
    }

    // A row's button of the friend list, by its text
    private static Button RowButton(FriendListPage page, FriendViewModel friend, string text) =>
        All(page).OfType<Button>().Single(b => b.BindingContext == friend && b.Text == text && b.IsVisible);

    [Fact]
    public async Task Friend_request_accepted_brings_the_track_to_the_feed_where_it_is_liked_and_the_owner_sees_the_events()
    {
        Launch();
        var (ann, bob) = (await Account(), await Account());
        await SignIn(bob);
        var webId = await Upload("Forest");

        // Ann finds Bob from the feed's friends button and sends a request
        await SignIn(ann);
        var feed = await Feed();
        Assert.False(All(feed).OfType<PremiumControl>().Single().IsVisible);
        var page = await Open<FriendListPage>(() => feed.ToolbarItems[0].SendClicked());
        var friends = (FriendListViewModel)page.BindingContext;
        await Type(All(page).OfType<Entry>().Single(), bob.Name);
        var found = await Until(() => friends.Friends.SingleOrDefault(f => f.FriendLastName == bob.Name));
        Assert.Equal(FriendStatus.None, found.FriendStatus);
        RowButton(page, found, Res("FriendsList_FollowButton")).SendClicked();
        await Until(() => found.FriendStatus == FriendStatus.RequestSent);

        // Bob sees the request in his friend list and accepts it
        await SignIn(bob);
        page = await Open<FriendListPage>(() => _shell.GoToAsync(nameof(FriendListPage)));
        var request = ((FriendListViewModel)page.BindingContext).Friends.Single(f => f.FriendId == ann.Id);
        Assert.Equal(FriendStatus.RequestReceived, request.FriendStatus);
        RowButton(page, request, Res("FriendsList_AcceptRequestButton")).SendClicked();
        await Until(() => request.FriendStatus == FriendStatus.Unfollow);

        // Bob's track is in Ann's feed; she likes it from there and comments on it
        await SignIn(ann);
        feed = await Feed();
        var vm = (TrackListFeedViewModel)feed.BindingContext;
        var track = await Until(() => vm.Tracks?.SingleOrDefault(t => t.WebTrackId == webId));
        Assert.Equal(("Forest", 0, false), (track.TrackName, track.LikesCount, track.ILike));
        All(All(feed).OfType<LikeButton>().Single(l => l.BindingContext == track)).OfType<ImageButton>().Single(b => b.StyleId == "likeButton").SendClicked();
        await Until(() => track.ILike && track.LikesCount == 1);
        await _services.GetRequiredService<SocialService>().AddComment(webId, "Good dog");

        // Bob's events: the comment, the like and Ann's request, acknowledged; tapping the like opens the track
        await SignIn(bob);
        var events = await Open<EventListPage>(() => _shell.GoToAsync(nameof(EventListPage)));
        var list = ((EventListViewModel)events.BindingContext).Events;
        Assert.Equal(new[] { EventType.NewComment, EventType.NewLike, EventType.FriendRequest }, list.Select(e => e.Type));
        Assert.All(list, e => Assert.Contains("Ann " + ann.Name, e.EventMessage));
        Assert.Contains("Forest", list[1].EventMessage);
        Assert.Equal(0, (await _services.GetRequiredService<SocialService>().GetUnacknowledgedCount()).Count);
        All(events).OfType<CollectionView>().Single().SelectedItem = list[1];
        await Until(() => _shell.CurrentPage as CompletedTrackPage);
    }
}
