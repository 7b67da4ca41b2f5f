using System.Web;
using Android.Content;
using Android.Runtime;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.DbServices.Models;
using BrilaTix.Helpers;
using BrilaTix.Services;
using BrilaTix.Shared;
using CommunityToolkit.Maui.Views;
using DogTracks.Account;
using DogTracks.Controls;
using DogTracks.Track.ImportTrack;
using DogTracks.Track.TrackListLaid;
using DogTracksApi;
using Firebase.Analytics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using App = Microsoft.Maui.Controls.Application;
using static DogTracks.Tests.CoreSetup;

namespace DogTracks.Tests;

// Share a laid track by e-mail (.trx), then open the file with the app as Android does (a content:// document) and import it
public class ShareTests
{
    // Android gives the app one files folder: LocalApplicationData (where the app writes .trx files) is the data folder
    static ShareTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", FileSystem.AppDataDirectory);

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task Laid_track_shared_by_email_imports_as_a_laid_track(bool blind)
    {
        // The Guid makes the name unique in the shared database, so Single and the name filters
        // find only this test's tracks.
        var name = $"Shared {Guid.NewGuid():N}";
        var (_, list, laidId, _) = await BottomSheetOfNewLaidTrack(name);
        // The count is taken before the share, so only events logged by the share are checked.
        var events = FirebaseAnalytics.GetInstance(null).LoggedEvents.Count;
        await (blind ? list.ShareBlindTrackCommand : list.ShareNormalTrackCommand).ExecuteAsync(null);
        Assert.False(list.ShowBottomSheetBool);
        Assert.Contains("share", FirebaseAnalytics.GetInstance(null).LoggedEvents.Skip(events).Select(e => e.Name)); // logged as a share
        var email = PhoneOutbox.Items.Last();
        Assert.StartsWith(blind ? "Blind track from DogTracks" : "Track from DogTracks", email.Text);

        // the receiver opens the attachment with the app
        var import = await ImportPage(email.Files.Single());
        Assert.Equal((name, blind), (import.Track.Name, import.Track.IsBlind));
        // Opening with FileShare.None throws while any handle to the file is still open, so this
        // passes only once the app has closed the shared file.
        File.Open(email.Files.Single(), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose(); // the app closed the shared file
        // The copy keeps the shared track's name but gets a new id; the id check leaves out the
        // original.
        var copy = await Import(import, t => t.TrackName == name && t.TrackId != laidId);
        Assert.Equal(blind, copy.IsBlindTrack);
    }

    [Fact]
    public async Task Gpx_file_imports_with_its_times_shifted_to_local_time()
    {
        // a GPX from a device that wrote its local time (UTC+9) as UTC, just now: the track seems to start in the future
        var local = DateTime.UtcNow.AddHours(9);
        var points = string.Concat(Enumerable.Range(0, 3).Select(i =>
            $"<trkpt lat=\"57.70{i}\" lon=\"11.97\"><ele>12</ele><time>{local.AddMinutes(i):yyyy-MM-ddTHH:mm:ss}Z</time></trkpt>"))
            + "<trkpt lat=\"57.703\" lon=\"11.97\"><ele>12</ele></trkpt>"; // and a last point without a time
        var gpx = Path.Combine(FileSystem.AppDataDirectory, "walk.gpx");
        File.WriteAllText(gpx, $"<gpx version=\"1.1\"><metadata><name>Walk</name></metadata><trk><name>Person</name><trkseg>{points}</trkseg></trk>" +
                               "<wpt lat=\"57.701\" lon=\"11.97\"><ele>12</ele><name>Flag 1</name></wpt></gpx>");
        var tz = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        // TimeZoneInfo caches the local zone, so the cache is cleared for the new TZ to take
        // effect. The finally restores TZ and clears the cache again so later tests see the
        // earlier zone.
        TimeZoneInfo.ClearCachedData();
        try
        {
            var import = await ImportPage(gpx);
            Assert.True(import.ShowAdvancedButton);
            Assert.True(import.AdjustToLocalTime);
            Assert.Equal(local.AddHours(-9), import.Track.PersonTrack.StartTimeUtc!.Value, TimeSpan.FromSeconds(1));

            var track = await Import(import, t => t.TrackName == "Walk");
            Assert.Equal((1, false), (track.NofArticles, track.IsBlindTrack));
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Theory]
    [InlineData("{\"Version\": 1, \"Track\": ")]
    [InlineData("{\"name\": \"Rex\"}")] // a JSON file that holds no track
    public async Task Broken_file_gets_the_import_error(string content)
    {
        var broken = Path.Combine(FileSystem.AppDataDirectory, "broken.trx");
        File.WriteAllText(broken, content);

        // A broken file never sets Track, so waiting for it would never end.
        var import = await ImportPage(broken, waitForTrack: false);

        await Answer("Import failed");
        Assert.Null(import.Track);
        // Not awaited yet: the command only finishes after its alert is closed, which Answer does.
        var importing = import.ImportCommand.ExecuteAsync(null); // the user taps Import all the same: told again
        await Answer("Import failed");
        await importing;
    }

    // The Laid tab loads ten tracks at a time: those loaded on scrolling are the user's own too
    [Fact]
    public async Task Laid_tab_loads_more_tracks_shown_as_the_users_own()
    {
        var (services, name, laid) = (Launch(new Intent(Intent.ActionMain)), $"More {Guid.NewGuid():N}", new List<long>());
        var tracks = services.GetRequiredService<TrackService>();
        try
        {
            // Eleven tracks, one more than a page, so at least one arrives through
            // LoadMoreTracksCommand.
            for (var i = 0; i < 11; i++) laid.Add((await LayTrack(tracks, name)).TrackId); // more than a page
            var list = (TrackListLaidViewModel)services.GetRequiredService<TrackListLaidPage>().BindingContext;
            await list.RefreshCommand.ExecuteAsync(null);
            // The loop stops once a load adds nothing. With an empty list it never runs.
            for (var count = 0; count < list.Tracks.Count; ) // scrolled to the end
            {
                count = list.Tracks.Count;
                await list.LoadMoreTracksCommand.ExecuteAsync(null);
            }
            Assert.Equal(Enumerable.Repeat("You", 11), list.Tracks.Where(t => t.TrackName == name).Select(t => t.PersonName));
        }
        finally // the tests share the phone's database, where other lists read the first page
        {
            // Deleting the tracks keeps these eleven from pushing other tests' tracks off the
            // first page.
            foreach (var id in laid) await tracks.DeleteTrack(id);
        }
    }

    [Fact]
    public async Task Subscriber_clones_a_laid_track_with_the_premium_button()
    {
        var name = $"Clone {Guid.NewGuid():N}";
        var (page, list, laidId, services) = await BottomSheetOfNewLaidTrack(name);
        var clone = (Button)Descendants(page).OfType<PremiumButton>().Single().FindByName("button");

        // not signed in: the premium plan
        clone.SendClicked();
        await Eventually(() => Shell.Current.CurrentPage as PremiumPlanPage);
        Assert.False(list.ShowBottomSheetBool);

        // a subscriber (set in the backend stand-in by this test) signs in and clones
        SettingsHelper.BaseUrl = Backend.Value.Url;
        var (store, account, email) = (Backend.Value.Store, services.GetRequiredService<IAccountService>(), $"{Guid.NewGuid():N}@dogs.test");
        await account.Register(new RegisterRequest { FirstName = "Ann", LastName = "Lee", Email = email, Password = "Secret-1", CountryCode = "sv-SE" });
        store.SetSubscription(email, DateTime.UtcNow.AddDays(30));
        // The confirmation token comes from the query of the link in the last mail sent to this
        // address.
        var token = HttpUtility.ParseQueryString(new Uri(store.LastMail(email).Link).Query).Get("token");
        Assert.True((await account.ConfirmAccount(email, token, true)).Item1);
        try
        {
            // The first click closed the bottom sheet, so it is opened again for the same track.
            list.ShowBottomSheetCommand.Execute(list.Tracks.Single(t => t.TrackId == laidId));
            clone.SendClicked();
            await Eventually(() => list.Tracks.FirstOrDefault(t => t.TrackName == $"Copy of {name}"));
            Assert.False(list.ShowBottomSheetBool);
        }
        finally
        {
            // Signing out in the finally keeps the subscriber from staying signed in on the shared
            // app, even when the clone fails.
            services.GetRequiredService<IUserViewModel>().SignOut();
        }
    }

    // A track laid (through TrackService) on a started app; the Laid tab's share button opens the bottom sheet for it
    private static async Task<(TrackListLaidPage, TrackListLaidViewModel, long, IServiceProvider)> BottomSheetOfNewLaidTrack(string name)
    {
        var services = Launch(new Intent(Intent.ActionMain));
        var laid = await LayTrack(services.GetRequiredService<TrackService>(), name);
        var page = services.GetRequiredService<TrackListLaidPage>();
        var list = (TrackListLaidViewModel)page.BindingContext;
        await list.RefreshCommand.ExecuteAsync(null);
        list.ShowBottomSheetCommand.Execute(list.Tracks.Single(t => t.TrackId == laid.TrackId));
        return (page, list, laid.TrackId, services);
    }

    private static async Task<BrilaTix.DbServices.Models.Track> LayTrack(TrackService tracks, string name)
    {
        var laid = await tracks.CreateNewTrack("owner-1");
        await tracks.AddLocationsToTrack(laid.TrackId, 45, Enumerable.Range(0, 3).Select(i => new TrackLocation
        {
            TrackType = TrackLocation.eTrackType.Person, Sequence = i, Latitude = 57.7 + i * 0.0002, Longitude = 11.97, Altitude = 12,
            TimeStampUtc = DateTime.UtcNow.AddSeconds(i * 10)
        }).ToList());
        await tracks.StopPersonTracking(laid.TrackId);
        return await tracks.CompleteNewTrack(laid.TrackId, name, new List<FlagLocation>());
    }

    /// <summary>
    /// Unlike SocialTests.All, the result leaves out the root element itself.
    /// </summary>
    private static IEnumerable<Element> Descendants(Element e) => e.LogicalChildren.SelectMany(c => Descendants(c).Prepend(c));

    // Android starts the app (MainApplication, then MainActivity with the launch intent)
    private static IServiceProvider Launch(Intent intent)
    {
        var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        CoreSetup.AwaitEarlierApp();
        application.OnCreate();
        application.Services.GetRequiredService<IUserViewModel>().SignOut(); // before the start's background work looks at the user
        new MainActivity { Intent = intent }.Create();
        App.Current.SendStart();
        return application.Services;
    }

    // The user opens a file with the app from the phone's files: a document URI the provider serves
    private static async Task<ImportTrackViewModel> ImportPage(string file, bool waitForTrack = true)
    {
        // A new Guid each call gives a new document URI, mapped to this file in
        // ContentResolver.Documents.
        var uri = $"content://com.android.externalstorage.documents/document/primary%3A{Guid.NewGuid():N}";
        ContentResolver.Documents[uri] = file;
        Launch(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri)));
        var page = await Eventually(() => Shell.Current.CurrentPage as ImportTrackPage);
        var viewModel = (ImportTrackViewModel)page.BindingContext;
        if (waitForTrack)
            await Eventually(() => viewModel.Track);
        return viewModel;
    }

    // The user imports and taps OK; back on the Laid tab, which reloads when it appears
    private static async Task<Track.TrackListViewModel> Import(ImportTrackViewModel import, Func<Track.TrackListViewModel, bool> which)
    {
        var imported = import.ImportCommand.ExecuteAsync(null);
        await Answer("Track imported");
        await imported;
        var list = (TrackListLaidViewModel)(await Eventually(() => Shell.Current.CurrentPage as TrackListLaidPage)).BindingContext;
        // the user scrolls down the list until the track shows (the list loads 10 at a time)
        return await Eventually(() => list.Tracks?.FirstOrDefault(which) ?? ScrollDown(list));
    }

    private static Track.TrackListViewModel ScrollDown(TrackListLaidViewModel list)
    {
        // Runs only when CanExecute allows. Returning null makes the caller's Eventually try
        // again.
        if (list.LoadMoreTracksCommand.CanExecute(null)) list.LoadMoreTracksCommand.Execute(null);
        return null;
    }

    // The user taps OK on the app's alert with this title
    private static async Task Answer(string title)
    {
        // The last open popup is the most recently shown alert.
        var alert = await Eventually(() => Popup.Open.LastOrDefault() as AlertPopup);
        Assert.Equal(title, ((Label)alert.FindByName("TitleLabel")).Text);
        ((Button)alert.FindByName("CloseButton")).SendClicked();
    }
}
