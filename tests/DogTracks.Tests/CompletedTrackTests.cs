/*
 * Drives finished tracks through the app as Android starts it: each test launches a fresh app
 * against the shared in-process backend, builds real tracks through TrackService, then works the
 * pages by setting controls and sending clicks. Nothing waits on a fixed time; each step polls
 * with Eventually until the app's own threads have made the expected state visible. Controls are
 * found by walking the logical tree and matching type, StyleId or a predicate. The backend's Store
 * is shared by both tests, so accounts use a fresh email and the track list counts from what is
 * already there.
 */
using System.Web;
using Android.Content;
using Android.Runtime;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.DbServices.Models;
using BrilaTix.Enums;
using BrilaTix.Helpers;
using BrilaTix.Services;
using BrilaTix.Shared;
using CommunityToolkit.Maui.Views;
using DogTracks.Controls;
using DogTracks.Track.CompletedTrack;
using DogTracks.Track.TrackListMyTracks;
using DogTracksApi;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using static DogTracks.Tests.CoreSetup;

namespace DogTracks.Tests;

// Completed tracks on the app as Android starts it (My tracks → CompletedTrackPage → TrimTrackPage), social on the backend stand-in
public class CompletedTrackTests : IDisposable
{
    /// <summary>
    /// One backend for the whole class, started on first use, so accounts and tracks from the other
    /// test stay in its Store.
    /// </summary>
    private static readonly Lazy<(Store Store, string Url)> Server = CoreSetup.Backend;

    private IServiceProvider _services;
    private Shell _shell;
    /// <summary>
    /// Resolved from the current app's container on each use, so after a new Launch it is the new
    /// app's instance.
    /// </summary>
    private IUserViewModel User => _services.GetRequiredService<IUserViewModel>();
    private TrackService Tracks => _services.GetRequiredService<TrackService>();

    /// <summary>
    /// Order matters: the backend URL is set before the app is built, and leftover popups and
    /// messenger subscribers are cleared so the earlier app cannot react to this one.
    /// </summary>
    private void Launch()
    {
        SettingsHelper.BaseUrl = Server.Value.Url;
        foreach (var popup in Popup.Open) popup.Close();
        CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Reset(); // the earlier tests' apps hear no more messages
        var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        CoreSetup.AwaitEarlierApp();
        application.OnCreate();
        _services = application.Services;
        // With the user signed out before the activity starts, the start never syncs a user left
        // over from an earlier test.
        User.SignOut(); // before the start's background work looks at the user
        new MainActivity { Intent = new Intent(Intent.ActionMain) }.Create();
        Application.Current.SendStart();
        _shell = Shell.Current;
    }

    /// <summary>
    /// Runs after each test, so the next test's launch finds no signed-in user and no popup left
    /// open.
    /// </summary>
    public void Dispose()
    {
        User.SignOut();
        foreach (var popup in Popup.Open) popup.Close(); // e.g. the review prompt on a start with 5 tracks
    }

    // Laid and run: 6 person and 6 dog fixes, ~22 m and 10 s apart
    private async Task<long> CompletedTrack(string name)
    {
        // Latitude grows 0.0002° per fix, about 22.2 m, so five steps make the 111 m passed as
        // both the person and the dog length.
        List<TrackLocation> Path(TrackLocation.eTrackType type) => Enumerable.Range(0, 6).Select(i => new TrackLocation
        {
            TrackType = type, Sequence = i, Latitude = 57.7 + i * 0.0002, Longitude = 11.97, Altitude = 10, Speed = 1, Bearing = 0, GpsAccuracy = 4, TimeStampUtc = DateTime.UtcNow.AddSeconds(i * 10)
        }).ToList();
        // Runs the full lay-then-run lifecycle: create, person path, stop, complete as laid with
        // no flags, add a dog, start the run, dog path, complete with notes and weather.
        var track = await Tracks.CreateNewTrack(User.Id);
        await Tracks.AddLocationsToTrack(track.TrackId, 111, Path(TrackLocation.eTrackType.Person));
        await Tracks.StopPersonTracking(track.TrackId);
        var laid = await Tracks.CompleteNewTrack(track.TrackId, name, new List<FlagLocation>());
        var dog = await _services.GetRequiredService<DogService>().AddDog(null, "Rex", null, DateTime.UtcNow);
        await Tracks.StartLaidTrack(track.TrackId);
        await Tracks.AddLocationsToTrack(track.TrackId, 111, Path(TrackLocation.eTrackType.Dog));
        await Tracks.CompleteLaidTrack(track.TrackId, name, dog.DogId!.Value, laid.FlagList(), "Wet grass", eWeather.Rain, eWind.Calm, eWindDirection.SW);
        return track.TrackId;
    }

    private async Task<CompletedTrackViewModel> Shown(long trackId)
    {
        // Takes the view model from whichever CompletedTrackPage is showing, then waits until it
        // has loaded this trackId and stopped loading.
        var vm = (CompletedTrackViewModel)(await Eventually(() => _shell.CurrentPage as CompletedTrackPage)).BindingContext;
        return await Eventually(() => vm.CompletedTrackModel?.TrackId == trackId && !vm.Loading ? vm : null);
    }

    /// <summary>
    /// Waits for the first open popup of that type and clicks its ConfirmButton.
    /// </summary>
    private async Task Confirm<TPopup>() where TPopup : Popup =>
        Find<Button>(await Eventually(() => Popup.Open.OfType<TPopup>().FirstOrDefault()), "ConfirmButton").SendClicked();

    // My tracks: refresh shows the newest 10, load more the rest; a tap opens a track with its stats and weather;
    // trimming the dog's path changes the stored locations and length
    [Fact]
    public async Task A_completed_track_opens_from_my_tracks_and_its_dog_path_is_trimmed()
    {
        Launch();
        // Tops up to at least 11 older completed tracks, so with Forest there are 12 or more and
        // the list needs a second load after the first 10.
        for (var i = (await Tracks.GetMyCompletedTracks(0, 100)).Count; i < 11; i++) await CompletedTrack("Older");
        var trackId = await CompletedTrack("Forest");
        // The third tab, My tracks.
        _shell.CurrentItem.CurrentItem = _shell.CurrentItem.Items[2];
        var list = await Eventually(() => _shell.CurrentPage as TrackListMyTracksPage);
        var myTracks = (TrackListMyTracksViewModel)list.BindingContext;
        await Eventually(() => myTracks.StartupCommand.ExecutionTask is { IsCompleted: true } ? myTracks : null);
        // Setting IsRefreshing starts the refresh as a pull-down would.
        Find<RefreshView>(list).IsRefreshing = true;
        await Eventually(() => myTracks.Tracks?.Count == 10 ? myTracks : null);
        // Fires the load-more event, so Forest is reached even if it is not among the first 10.
        Find<CollectionView>(list).SendRemainingItemsThresholdReached();
        Find<CollectionView>(list).SelectedItem = await Eventually(() => myTracks.Tracks.SingleOrDefault(t => t.TrackId == trackId));
        // The tap may first raise the background policy popup; the cast to object lets the probe
        // return whichever appears first, and the popup is confirmed only if it did.
        if (await Eventually(() => Popup.Open.OfType<BackgroundPolicyPopup>().FirstOrDefault() ?? (object)(_shell.CurrentPage as CompletedTrackPage)) is BackgroundPolicyPopup)
            await Confirm<BackgroundPolicyPopup>();
        var vm = await Shown(trackId);
        var (page, shown) = (_shell.CurrentPage, vm.CompletedTrackModel);
        Assert.Equal(("Forest", "Rex", "Wet grass", 6), (shown.TrackName, shown.DogName, shown.TrackNotes, shown.DogTrack.Count));
        Assert.Equal(new[] { "WEATHER_RAIN", "WIND_CALM", "WIND_DIRECTION_SW" }, shown.Weathers.Select(w => w.Key));
        // Both the person and the dog path were stored as 111 m, so the formatted length shows
        // twice.
        Assert.Equal(2, Descendants(page).OfType<Label>().Count(l => l.Text == DogTracks.Helper.DistanceFormatHelper.FormatLength(111)));

        page.ToolbarItems[0].SendClicked();
        var trimPage = await Eventually(() => _shell.CurrentPage as TrimTrackPage);
        var trim = (TrimTrackViewModel)trimPage.BindingContext;
        await Eventually(() => trim.TrimTrackModel?.DogTrack.Count == 6 ? trim : null);
        Find<Slider>(trimPage, "DogTrackSlider").Value = 3;
        // Slider value 3 keeps fixes 0–2, two steps of about 22.2 m, about 44.5 m.
        Assert.InRange(trim.TrimTrackModel.DistanceDog, 44, 45); // 2 steps
        trimPage.ToolbarItems[0].SendClicked();
        await Confirm<ConfirmPopup>();

        // The same page instance comes back with its model reloaded to the 3 kept fixes.
        await Eventually(() => _shell.CurrentPage == page && vm.CompletedTrackModel.DogTrack.Count == 3 ? vm : null);
        var stored = await Tracks.GetTrack(trackId);
        // Only the dog path is trimmed; the person path keeps all 6.
        Assert.Equal((6, 3), (stored.PersonTrack.TrackLocations.Count, stored.DogTrack.TrackLocations.Count));
        Assert.Equal(44, stored.DogTrack.Length); // read back as whole metres
        // The dog path's end time moves to the last kept fix, within a second.
        Assert.Equal(stored.DogTrack.TrackLocations[2].TimeStampUtc, stored.DogTrack.EndTimeUtc.Value, TimeSpan.FromSeconds(1));
    }

    // A subscriber likes the uploaded track, comments, edits and deletes the comment, sees who liked it; a non-subscriber gets the premium prompt
    [Fact]
    public async Task A_subscriber_likes_and_comments_a_completed_track_a_non_subscriber_gets_the_premium_prompt()
    {
        Launch();
        // A new address each run, since the Store outlives a single test.
        var email = $"{Guid.NewGuid():N}@dogs.test";
        var account = _services.GetRequiredService<IAccountService>();
        await account.Register(new RegisterRequest { FirstName = "Ann", LastName = "Lee", Email = email, Password = "Secret-12", CountryCode = "SE" });
        // The confirmation token is read from the query string of the link in the last mail sent
        // to that address.
        await account.ConfirmAccount(email, HttpUtility.ParseQueryString(new Uri(Server.Value.Store.LastMail(email).Link).Query)["token"], false);
        Server.Value.Store.SetSubscription(email, DateTime.UtcNow.AddDays(30)); // the billing side, in-process
        await account.SignIn(email, "Secret-12");
        var trackId = await CompletedTrack("Meadow");
        // Gives the track the WebTrackId that Open puts in the route.
        await Tracks.RefreshWebTracks();

        var vm = await Open(trackId);
        var social = Find<SocialControl>(_shell.CurrentPage);
        Assert.False(Find<PremiumControl>(_shell.CurrentPage).IsVisible);
        Find<ImageButton>(social, "likeButton").SendClicked();
        await Eventually(() => social.ILike ? social : null);
        Find<Editor>(social, e => e.Placeholder == "Add a comment...").Text = "Good dog";
        Find<Button>(social, "SubmitCommentBtn").SendClicked();
        // Finds the comment row by its bound text; if the list is not built yet, First throws
        // InvalidOperationException, which Eventually swallows and retries.
        View Row(string text) => Find<CollectionView>(social, "CommentList").ItemViews.FirstOrDefault(r => ((CommentModel)r.BindingContext).Comment == text);
        // Edits the comment once, then empties it; an emptied comment is only deleted after the
        // ConfirmPopup below.
        foreach (var (text, edited) in new[] { ("Good dog", "Very good dog"), ("Very good dog", "") })
        {
            var row = await Eventually(() => Row(text));
            Assert.True(((CommentModel)row.BindingContext).Me);
            Find<ImageButton>(row).SendClicked(); // "more": the comment's editor
            Find<Editor>(row).Text = edited;
            Find<Button>(row, "EditCommentBtn").SendClicked(); // emptied: deleted once confirmed
        }
        await Confirm<ConfirmPopup>();
        await Eventually(() => social.Comments.OfType<CommentModel>().Any() ? null : social);

        var likeNames = Find<Label>(social, "nofLikes");
        Assert.Equal("You", likeNames.Text);
        likeNames.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(likeNames); // who liked it
        await Eventually(() => vm.ShowLikeNamesBool ? vm : null);
        Assert.Equal("You", Assert.Single(vm.LikeNames).Name);

        // Moves the subscription end to yesterday; signing in again makes the app read the new
        // date before the track is opened again.
        Server.Value.Store.SetSubscription(email, DateTime.UtcNow.AddDays(-1));
        await account.SignIn(email, "Secret-12");
        await _shell.GoToAsync("..");
        await Open(trackId);
        Assert.False(Find<SocialControl>(_shell.CurrentPage).IsVisible);
        Assert.True(Find<PremiumControl>(_shell.CurrentPage).IsVisible);
    }

    private async Task<CompletedTrackViewModel> Open(long trackId)
    {
        // Opens the page by route with both the local and the web id as query parameters.
        await _shell.GoToAsync($"{nameof(CompletedTrackPage)}?trackId={trackId}&webTrackId={(await Tracks.GetTrack(trackId)).WebTrackId}");
        return await Shown(trackId);
    }

    /// <summary>
    /// Depth-first over the logical tree, each child listed before its own descendants; the root
    /// itself is left out.
    /// </summary>
    private static IEnumerable<Element> Descendants(Element root) => root.LogicalChildren.SelectMany(c => Descendants(c).Prepend(c));

    /// <summary>
    /// With no name, the first element of type T matches.
    /// </summary>
    private static T Find<T>(Element root, string name = null) where T : Element => Find<T>(root, e => name == null || e.StyleId == name);

    private static T Find<T>(Element root, Func<T, bool> match) where T : Element => Descendants(root).OfType<T>().First(match);
}
