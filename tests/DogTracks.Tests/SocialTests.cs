using System.Web;
using Android.Content;
using Android.Runtime;
using BrilaTix.ApiServices;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.Helpers;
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
using static DogTracks.Tests.CoreSetup;

namespace DogTracks.Tests;

// Feed, friends and events on the app as Android starts it, through its pages' view models and touches; the app's one
// user signs in as each subscriber in turn (backend stand-in on loopback, subscriptions set in-process)
public class SocialTests
{
    /// <summary>
    /// All test classes share CoreSetup.Backend's one lazy server and store.
    /// </summary>
    private static readonly Lazy<(Store Store, string Url)> Server = CoreSetup.Backend;

    private readonly Store _store = Server.Value.Store;
    private IServiceProvider _services;
    private Shell _shell;
    private string Res(string key) => Get<ILocalizer>().GetString(key);
    private T Get<T>() => _services.GetRequiredService<T>();

    private void Launch()
    {
        SettingsHelper.BaseUrl = Server.Value.Url;
        // Popups left open by an earlier test are closed, so Popup.Open and its
        // BackgroundPolicyPopup checks see only this app's.
        foreach (var popup in Popup.Open) popup.Close();
        var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        CoreSetup.AwaitEarlierApp();
        application.OnCreate();
        _services = application.Services;
        Get<IUserViewModel>().SignOut();
        new MainActivity { Intent = new Intent(Intent.ActionMain) }.Create();
        Application.Current.SendStart();
        _shell = Shell.Current;
    }

    private async Task<(string Email, string Id, string Name)> Account(bool subscribed = true, string family = "L")
    {
        var name = family + Guid.NewGuid().ToString("N")[..8];
        var email = name + "@dogs.test";
        await Get<IAccountService>().Register(new RegisterRequest { FirstName = "Ann", LastName = name, Email = email, Password = "Secret-12", CountryCode = "SE" });
        await Get<IAccountService>().ConfirmAccount(email, HttpUtility.ParseQueryString(new Uri(_store.LastMail(email).Link).Query)["token"], false);
        if (subscribed) _store.SetSubscription(email, DateTime.UtcNow.AddDays(30));
        // The store's user id is what FriendViewModel.FriendId holds in the friend rows.
        return (email, _store.FindUser(email).Id, name);
    }

    private async Task SignIn((string Email, string, string) who)
    {
        var user = Get<IUserViewModel>();
        await Eventually(() => !user.SyncingTracks && !user.SyncingDogs); // as a user would, until the sync's spinner stops
        user.SignOut();
        await Task.Delay(700); // typing in the next account: the calls still out for the last one come back first (and sign out)
        Assert.True((await Get<IAccountService>().SignIn(who.Email, "Secret-12")).Item1);
    }

    private async Task<int> Upload(string name) // a completed track of the signed-in user, as the app syncs it
    {
        // The person path starts 30 minutes ago and the dog path 10 minutes ago, each with one
        // point.
        TrackRequest Path(int min) => new()
            { StartTime = DateTime.UtcNow.AddMinutes(min).ToString("o"), Length = 40, TrackPoints = new[] { new TrackPointRequest { Latitude = 57.7, Longitude = 12, TimeStamp = DateTime.UtcNow.AddMinutes(min).ToString("o") } } };
        var (id, _) = await Get<TrackApiService>().Update(new TrackingSessionRequest
            { Name = name, Created = DateTime.UtcNow.ToString("o"), PersonTrack = Path(-30), DogTrack = Path(-10) });
        // The web id is what the feed's WebTrackId is matched against.
        return id.Id;
    }

    private static IEnumerable<Element> All(Element e) => e.LogicalChildren.SelectMany(All).Prepend(e);

    private async Task<T> Open<T>(Action touch) where T : Page
    {
        touch();
        var page = await Eventually(() => _shell.CurrentPage as T);
        // ExecutionTask is null until the startup command has started, so the wait also covers
        // pages whose startup has not begun.
        await Eventually(() => ((Shared.BasePageViewModel)page.BindingContext).StartupCommand.ExecutionTask?.IsCompleted);
        return page;
    }

    private async Task<TrackListFeedPage> Feed() // from another tab (Appearing)
    {
        await _shell.Navigation.PopToRootAsync();
        _shell.CurrentItem.CurrentItem = _shell.CurrentItem.Items[2];
        // Switching away to the third tab and back to the second makes the feed page appear again,
        // so it reloads for the user now signed in.
        return await Open<TrackListFeedPage>(() => _shell.CurrentItem.CurrentItem = _shell.CurrentItem.Items[1]);
    }

    private Task<FriendListPage> Friends() => Open<FriendListPage>(() => _shell.GoToAsync(nameof(FriendListPage)));

    private static async Task Type(Entry entry, string text) // key by key on the phone's UI thread (the search waits for a pause)
    {
        // One character at a time, with 100 ms between keys.
        for (var i = 1; i <= text.Length; i++, await Task.Delay(100))
        {
            // The base SynchronizationContext posts continuations to the thread pool, where no
            // context is set. It is therefore set again after every delay, before the Text change.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            entry.Text = text[..i];
        }
    }

    // Taps the button (text key) in a friend's row; returns the friend's new status
    private async Task<FriendStatus> Tap(FriendListPage page, string id, string key)
    {
        // A row shows several buttons, so the match takes the friend's id, visibility and the
        // localized text of the key.
        var button = await Eventually(() => All(page).OfType<Button>() // (the rows are made anew while the search's answer comes)
            .SingleOrDefault(b => b.BindingContext is FriendViewModel f && f.FriendId == id && b.IsVisible && b.Text == Res(key)));
        var friend = (FriendViewModel)button.BindingContext;
        var before = friend.FriendStatus;
        button.SendClicked();
        // This waits for any change from the status before the tap. A tap that leaves the status
        // unchanged keeps Eventually waiting.
        await Eventually(() => friend.FriendStatus != before);
        return friend.FriendStatus;
    }

    [Fact]
    public async Task Accepted_request_brings_the_track_to_the_feed_where_it_is_liked_and_the_owner_sees_the_events()
    {
        Launch();
        var (ann, bob, dan) = (await Account(), await Account(), await Account(subscribed: false));
        await SignIn(dan); // no subscription: the feed's premium notice
        var feed = await Feed();
        Assert.True(All(feed).OfType<PremiumControl>().Single().IsVisible);
        Assert.Null(((TrackListFeedViewModel)feed.BindingContext).Tracks);
        await SignIn(bob);
        var webId = await Upload("Forest");

        await SignIn(ann); // finds Bob from the feed's friends button and sends a request
        feed = await Feed();
        Assert.False(All(feed).OfType<PremiumControl>().Single().IsVisible);
        var page = await Open<FriendListPage>(feed.ToolbarItems[0].SendClicked);
        await Type(All(page).OfType<Entry>().Single(), bob.Name);
        Assert.Equal(FriendStatus.RequestSent, await Tap(page, bob.Id, "FriendsList_FollowButton"));

        await SignIn(bob);
        Assert.Equal(FriendStatus.Unfollow, await Tap(await Friends(), ann.Id, "FriendsList_AcceptRequestButton"));

        await SignIn(ann); // Bob's track is in the feed: liked there, and commented on
        var vm = (TrackListFeedViewModel)(feed = await Feed()).BindingContext;
        var track = await Eventually(() => vm.Tracks?.SingleOrDefault(t => t.WebTrackId == webId));
        Assert.Equal(("Forest", 0, false), (track.TrackName, track.LikesCount, track.ILike));
        // The ImageButton inside the LikeButton bound to Bob's track is the one tapped.
        All(All(feed).OfType<LikeButton>().Single(l => l.BindingContext == track)).OfType<ImageButton>().Single().SendClicked();
        await Eventually(() => track.ILike && track.LikesCount == 1);
        // The comment goes through the service, not a page.
        await Get<SocialService>().AddComment(webId, "Good dog");

        await SignIn(bob); // his events, acknowledged; the like opens the track
        var events = await Open<EventListPage>(() => _shell.GoToAsync(nameof(EventListPage)));
        var list = ((EventListViewModel)events.BindingContext).Events.Where(e => e.Type != EventType.NewTrack).ToList(); // (the phone's
        // local tracks, synced up in the background while Ann is signed in, would come as her new tracks)
        Assert.Equal(new[] { EventType.NewComment, EventType.NewLike, EventType.FriendRequest }, list.Select(e => e.Type));
        Assert.All(list, e => Assert.Contains("Ann " + ann.Name, e.EventMessage));
        // Index 1 is the like, which names the liked track.
        Assert.Contains("Forest", list[1].EventMessage);
        // Opening the events page acknowledged them all.
        Assert.Equal(0, (await Get<SocialService>().GetUnacknowledgedCount()).Count);
        All(events).OfType<CollectionView>().Single().SelectedItem = list[1];
        await Eventually(() => _shell.CurrentPage as CompletedTrackPage);
    }

    [Fact]
    public async Task Feed_loads_more_notices_new_tracks_opens_one_and_the_friend_list_rejects_cancels_removes()
    {
        Launch();
        var (ann, bob, cid) = (await Account(), await Account(), await Account(family: "L+")); // Cid's address has a plus
        // Eleven unsubscribed users whose last names start with the pack, one more than a search
        // page.
        var pack = "P" + Guid.NewGuid().ToString("N")[..6]; // eleven users the search finds, ten a page
        for (var i = 0; i < 11; i++) await Account(false, pack);
        foreach (var who in new[] { cid, ann })
        {
            await SignIn(who);
            await Get<FriendService>().SendFriendRequest(bob.Id);
        }
        await SignIn(bob);
        // Eleven tracks, one more than the feed's first page of ten.
        for (var i = 0; i < 11; i++) await Upload("Track " + i);
        var page = await Friends();
        Assert.Equal(FriendStatus.None, await Tap(page, cid.Id, "FriendsList_RejectRequestButton"));
        Assert.Equal(FriendStatus.Unfollow, await Tap(page, ann.Id, "FriendsList_AcceptRequestButton"));

        await SignIn(ann);
        var feed = await Feed();
        var (vm, list) = ((TrackListFeedViewModel)feed.BindingContext, All(feed).OfType<CollectionView>().Single());
        Assert.Equal(10, vm.Tracks.Count);
        // Reporting index 8 of the ten loaded tracks (0 to 9) as visible triggers loading the next
        // page.
        list.SendScrolled(new ItemsViewScrolledEventArgs { LastVisibleItemIndex = 8 });
        await Eventually(() => vm.Tracks.Count > 10);

        await SignIn(bob);
        var newest = await Upload("Newest");
        await SignIn(ann);
        feed = await Feed();
        // The feed only reports Bob's newest track after returning to it.
        await Eventually(() => vm.NewTracksExists);
        All(feed).OfType<Button>().Single(b => b.Text == Res("Track_TrackListFeed_LoadTrackUpdateButton")).SendClicked();
        await Eventually(() => vm.Tracks[0].WebTrackId == newest && !vm.NewTracksExists);

        list.SelectedItem = vm.Tracks[0];
        await Eventually(() => _shell.CurrentPage is CompletedTrackPage || Popup.Open.Any(p => p is BackgroundPolicyPopup));
        // ToList is needed because confirming closes the popup, which changes Popup.Open during
        // the loop.
        foreach (var policy in Popup.Open.OfType<BackgroundPolicyPopup>().ToList()) // until accepted once
            All(policy).OfType<Button>().Single(b => b.StyleId == "ConfirmButton").SendClicked();
        await Eventually(() => _shell.CurrentPage as CompletedTrackPage);

        page = await Friends();
        Assert.Equal(FriendStatus.None, await Tap(page, bob.Id, "FriendsList_UnFollowButton"));
        await Type(All(page).OfType<Entry>().Single(), cid.Email);
        Assert.Equal(FriendStatus.RequestSent, await Tap(page, cid.Id, "FriendsList_FollowButton"));
        Assert.Equal(FriendStatus.None, await Tap(page, cid.Id, "FriendsList_SentRequestButton"));
        // Cid's first request was rejected, Bob was unfollowed and the new request to Cid was
        // cancelled, so no friendship with Ann is left.
        Assert.DoesNotContain(_store.Friendships, f => f.From.Id == ann.Id || f.To.Id == ann.Id);

        var friends = (FriendListViewModel)page.BindingContext; // the user scrolls the search's results: the next page comes below
        await Type(All(page).OfType<Entry>().Single(), pack);
        await Eventually(() => friends.Friends.Count == 10 && friends.Friends.All(f => f.FriendLastName.StartsWith(pack)));
        var results = All(page).OfType<CollectionView>().Single();
        // Up to ten tries a second apart. The scroll is sent only while no search is refreshing,
        // so it is not lost.
        for (var i = 0; i < 10 && friends.Friends.Count < 11; i++, await Task.Delay(1000)) // scrolled again if the search was still busy
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext()); // (the phone's UI thread, as in Type)
            if (!friends.IsRefreshing) results.SendScrolled(new ItemsViewScrolledEventArgs { LastVisibleItemIndex = 9 });
        }
        Assert.Equal(11, friends.Friends.Count);
        await Eventually(() => !friends.IsRefreshing);
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext()); // (the phone's UI thread, as in Type)
        await friends.RefreshCommand.ExecuteAsync(null); // pulled down: done once the first page is back
        // The refresh starts the search over, so only its first page of ten remains.
        Assert.Equal(10, friends.Friends.Count);
    }
}
