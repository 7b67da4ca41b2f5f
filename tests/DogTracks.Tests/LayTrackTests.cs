using Android.Content;
using Android.Locations;
using Android.Runtime;
using BrilaTix.Services;
using CommunityToolkit.Maui.Views;
using DogTracks.Controls;
using DogTracks.Locations;
using DogTracks.Track.NewTrack;
using DogTracks.Track.NewTrackSummary;
using DogTracks.Track.TrackListLaid;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using static DogTracks.Tests.CoreSetup;

namespace DogTracks.Tests;

public class LayTrackTests
{
    // Laid tab → new track → fixes walked with two articles → stop → summary: name, delete one, end article, save → listed
    [Fact]
    public async Task A_laid_track_is_recorded_named_and_listed_in_the_laid_tab()
    {
        var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        // AwaitEarlierApp sits between constructing the application and OnCreate, in the same
        // start-up order the other tests use.
        CoreSetup.AwaitEarlierApp();
        application.OnCreate();
        new MainActivity { Intent = new Intent(Intent.ActionMain) }.Create();
        Microsoft.Maui.Controls.Application.Current.SendStart();
        var shell = (AppShell)Microsoft.Maui.Controls.Application.Current.MainPage;
        var anyLaid = (await application.Services.GetRequiredService<TrackService>().GetMyLaidTracks(0, 1)).Any();
        // The probe compares two booleans: it yields the shell only once "the laid list is
        // showing" matches "the user has laid tracks". With no laid tracks, it waits until the
        // shell is on some other page.
        await Eventually(() => shell.CurrentPage is TrackListLaidPage == anyLaid ? shell : null); // AppShell.OnAppearing picked the tab
        shell.CurrentItem.CurrentItem = shell.CurrentItem.Items[0];
        var laidPage = await Eventually(() => shell.CurrentPage as TrackListLaidPage);

        double lat = 59.3, lon = 18.0;
        // Accuracy 20 comes before the popup opens. The close button is checked as visible only
        // after the second fix at default accuracy.
        LocationManager.PushFix(lat, lon, 20); // the phone's GPS is poor yet
        Find<Button>(Find<NewTrackButton>(laidPage)).SendClicked();
        if (Popup.Open.OfType<BackgroundPolicyPopup>().FirstOrDefault() is { } policy) // until accepted once
            Find<Button>(policy, "ConfirmButton").SendClicked();
        var page = await Eventually(() => shell.CurrentPage as NewTrackPage);
        var vm = (NewTrackViewModel)page.BindingContext;
        var gpsPopup = await Eventually(() => Popup.Open.OfType<DogTracks.Track.GpsAllocationPopup>().FirstOrDefault());
        LocationManager.PushFix(lat, lon);
        var close = Find<Button>(gpsPopup, "CloseButton");
        Assert.True(close.IsVisible); // once the accuracy is good
        close.SendClicked();
        Assert.False(gpsPopup.IsOpen);

        // The record button is found by the command it is bound to, not by name.
        Find<ImageButton>(page, b => b.Command == vm.RecordCommand).SendClicked();
        await Eventually(() => vm.NewTrackModel.Recording ? vm : null);
        for (var i = 1; i <= 12; i++)
        {
            lat += 0.000115; // ~13 m north
            LocationManager.PushFix(lat, lon, i == 6 ? 45 : 5); // the 6th fix is poor: dropped
            if (i is 4 or 9)
            {
                vm.DropArticleCommand.Execute(null);
                // Waits after the 4th fix for one article and after the 9th for two, so each drop
                // is counted before the next fix moves the walk on.
                await Eventually(() => vm.NewTrackModel.Articles.Count == (i == 4 ? 1 : 2) ? vm : null);
            }
        }
        Assert.Equal(12, vm.NewTrackModel.Locations.Count); // the first fix + 11 good ones
        // Every fix moves 0.000115° north, about 12.8 m. Over 12 steps that is 0.00138°, about 153
        // m. Dropping the 6th fix leaves the total unchanged because the walk is a straight line.
        Assert.InRange(vm.Distance, 150, 157); // 12 steps of ~12.8 m
        Assert.NotNull(Android.App.Service.Running[typeof(ForegroundService)].ForegroundId);
        var mapHandler = Assert.IsType<CustomMapHandler>(Find<CustomMap>(page).Handler);
        // Each article shows as a map marker, in the same order and at the same latitude.
        Assert.Equal(vm.NewTrackModel.Articles.Select(a => a.Location.Latitude), mapHandler.NativeMap.Markers.Select(m => m.Position.Latitude));

        // A second press while recording asks for confirmation instead of stopping.
        // DoneRecordingCommand then ends the recording.
        vm.RecordCommand.Execute(null);
        Assert.True(vm.ShowConfirmStopRecording);
        Find<Button>(page, b => b.Command == vm.DoneRecordingCommand).SendClicked();
        var summaryPage = await Eventually(() => shell.CurrentPage as NewTrackSummaryPage);
        var summary = (NewTrackSummaryViewModel)summaryPage.BindingContext;
        var trackId = vm.NewTrackModel.TrackId.Value;
        await Eventually(() => summary.NewTrackSummaryModel.TrackId == trackId ? summary : null);

        // no name: the app's own message
        Find<Entry>(summaryPage, "TrackNameEntry").Text = " ";
        // The name is a single space, so a blank name counts as no name. ToolbarItems[0] is the
        // save item used again below.
        summaryPage.ToolbarItems[0].SendClicked();
        var alert = await Eventually(() => Popup.Open.OfType<AlertPopup>().FirstOrDefault());
        Assert.Contains(Descendants(alert).OfType<Label>(), l => l.Text == "Please enter a name for the track.");
        alert.Close();

        Find<Entry>(summaryPage, "TrackNameEntry").Text = "Forest walk";
        var articles = Find<ListView>(summaryPage, "ArticleList");
        articles.SendItemTapped(summary.NewTrackSummaryModel.Articles[0]);
        // Tapping the first article opens its bottom sheet. Deleting it there is what lets the
        // end-article button appear.
        Assert.True(summary.ShowBottomSheetBool);
        Find<Button>(Find<BottomSheet>(summaryPage), b => b.Command == summary.DeleteSelectedArticleCommand).SendClicked();
        Assert.True(summary.ShowEndArticleButton);
        summary.AddEndArticleCommand.Execute(null);
        summaryPage.ToolbarItems[0].SendClicked();

        await Eventually(() => shell.CurrentPage as TrackListLaidPage);
        var listed = await Eventually(() => ((TrackListLaidViewModel)laidPage.BindingContext).Tracks.FirstOrDefault(t => t.TrackId == trackId));
        Assert.Equal("Forest walk", listed.TrackName);
        // Two articles were dropped, the first was deleted and an end article was added, which
        // leaves 2.
        Assert.Equal(2, listed.NofArticles);
        Assert.Equal(vm.Distance, listed.DistancePerson, 3);

        var saved = await application.Services.GetRequiredService<TrackService>().GetTrack(trackId);
        Assert.Equal("Forest walk", saved.Name);
        Assert.Equal(12, saved.PersonTrack.TrackLocations.Count);
        // The end article is the last flag, and its distance from the start equals the saved
        // person track length to 3 decimal places.
        Assert.Equal(saved.PersonTrack.Length, saved.Flags.Last().GetDistanceFromStart(), 3);
    }

    // GetNewLocationToUse: the first fix always counts; then poor accuracy, worse accuracy (within 5 s, or held for 1 s after) and movement decide
    [Fact]
    public void LocationService_filters_fixes_by_accuracy_time_and_movement()
    {
        // Built with null dependencies. InitLocations registers the service as a location
        // listener, and the test then drives it only through pushed fixes.
        var service = new LocationService(null, null);
        var seen = new List<LocationChangedEventArgs>();
        service.OnLocationChangedEvent += (_, e) => seen.Add(e);
        service.InitLocations();
        // Every fix carries an explicit timestamp from t, so the 5 s and 1 s windows depend on
        // these times and not on the wall clock.
        var t = DateTimeOffset.UtcNow;
        try
        {
            LocationManager.PushFix(59.3, 18.0, 40, time: t);                      // first fix: taken though poor
            LocationManager.PushFix(59.3001, 18.0, 35, time: t.AddSeconds(1));     // poor accuracy (> 30 m): dropped
            LocationManager.PushFix(59.3002, 18.0, 20, time: t.AddSeconds(2));     // better: taken, moved
            LocationManager.PushFix(59.30021, 18.0, 19, time: t.AddSeconds(3));    // alike, 1 m off: taken, not moved
            LocationManager.PushFix(59.3003, 18.0, 25, time: t.AddSeconds(4));     // worse within 5 s: dropped
            LocationManager.PushFix(59.3004, 18.0, 28, time: t.AddSeconds(9));     // worse after 5 s: held
            LocationManager.PushFix(59.3005, 18.0, 24, time: t.AddSeconds(9.5));   // still held, the best so far
            // The hold began with the 28 m fix at 9 s and the 24 m fix at 9.5 s replaced it as
            // best. At 10.5 s, more than a second later, the 24 m fix is emitted and not the 27 m
            // one.
            LocationManager.PushFix(59.3006, 18.0, 27, time: t.AddSeconds(10.5));  // a second on: the best held one is used
            Assert.Equal(new[] { 40.0, 20, 19, 24 }, seen.Select(e => e.Location.Accuracy.Value));
            Assert.Equal(new[] { true, true, false, true }, seen.Select(e => e.HasMoved));
        }
        finally
        {
            service.Dispose();
        }
        // Dispose must take the service off the listeners that InitLocations registered.
        Assert.DoesNotContain(service, LocationManager.RegisteredListeners);
    }

    /// <summary>
    /// Depth-first: each child comes before its own descendants, and the root itself is excluded.
    /// </summary>
    private static IEnumerable<Element> Descendants(Element root) =>
        root.LogicalChildren.SelectMany(c => Descendants(c).Prepend(c));

    /// <summary>
    /// Single: throws when no element or more than one element of that type has the StyleId.
    /// </summary>
    private static T Find<T>(Element root, string name) where T : Element =>
        Descendants(root).OfType<T>().Single(e => e.StyleId == name);

    /// <summary>
    /// With no predicate, returns the first element of the type. Throws when nothing matches.
    /// </summary>
    private static T Find<T>(Element root, Func<T, bool> match = null) where T : Element =>
        Descendants(root).OfType<T>().First(e => match == null || match(e));
}
