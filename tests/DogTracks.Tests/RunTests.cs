/*
 * Runs a dog on a track that TrackService builds directly. OpenLaidTrack starts the app, sets 5 m
 * and 1 s proximity limits, ensures a dog named Rex, writes 11 person fixes going north with
 * articles at the chosen steps, completes the track and navigates to LaidTrackPage. The tests push
 * dog fixes with delays so articles get found, then stop the run, fill in the summary and check
 * the saved track, or export a GPX file through share as captured by PhoneOutbox. CurrentViewModel
 * waits for the page's view model and for its startup command to finish before a test uses it.
 */
using Android.Content;
using Android.Locations;
using Android.Runtime;
using BrilaTix.DbServices.Models;
using BrilaTix.Enums;
using BrilaTix.Helpers;
using BrilaTix.Services;
using DogTracks.Controls;
using DogTracks.Track.LaidTrack;
using DogTracks.Track.LaidTrackSummary;
using DogTracks.Track.TrackListMyTracks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Location = Microsoft.Maui.Devices.Sensors.Location;
using static DogTracks.Tests.CoreSetup;

namespace DogTracks.Tests;

// Issue 8: run the dog on a laid track (LaidTrackPage → LaidTrackSummaryPage → My tracks)
public class RunTests
{
    /// <summary>
    /// The laid track spans steps 0–10, about 111 m, and each fix's cumulative distance is i ×
    /// 11.1.
    /// </summary>
    private const double Lat = 59.3, Lon = 18.1, Step = 0.0001; // one step north ≈ 11 m

    [Fact]
    public async Task Dog_runs_a_laid_track_and_the_completed_track_is_saved_to_my_tracks()
    {
        // The articles lie 4 and 8 steps north, about 44 m and 89 m from the start.
        var (services, shell, trackId) = await OpenLaidTrack(articleSteps: new[] { 4, 8 });
        var run = await CurrentViewModel<LaidTrackViewModel>(shell);
        await run.RecordCommand.ExecuteAsync(null);

        // The dog retraces the laid fixes exactly, at accuracy 3, so each article point is hit at
        // 0 m.
        for (var i = 0; i <= 10; i++)
        {
            LocationManager.PushFix(Lat + i * Step, Lon, 3);
            await Task.Delay(i is 4 or 8 ? 1500 : 50); // the dog stays at each article longer than the time limit
        }
        await Eventually(() => run.LaidTrackModel.Articles.All(a => a.IsFound) ? run : null);
        // Ten steps of about 11 m give about 111 m, and the range allows for how the run measures
        // its distance.
        Assert.InRange(run.DistanceDog, 100, 125);

        // the second article is set as not found by hand: a tap on its pin opens the article options
        var map = Find<CustomMap>(shell.CurrentPage);
        // The pin is picked by the second article's id, so the found state changed below belongs
        // to that article.
        map.Pins.OfType<CustomArticlePin>().Single(p => p.ArticleId == run.LaidTrackModel.Articles[1].ArticleId).SendMarkerClick();
        Assert.True(run.ShowArticleBottomSheetBool);
        await run.SetArticleAsNotFoundCommand.ExecuteAsync(null);

        // As on the laid side, the first stop press only raises the confirmation, and
        // DoneRecordingCommand ends the run.
        await run.RecordCommand.ExecuteAsync(null);
        Assert.True(run.ShowConfirmStopRecording);
        await run.DoneRecordingCommand.ExecuteAsync(null);

        var summary = await CurrentViewModel<LaidTrackSummaryViewModel>(shell);
        // The hand-set not-found state survives into the summary model: the first article is
        // found, the second is not.
        Assert.Equal(new[] { true, false }, summary.LaidTrackSummaryModel.Articles.Select(a => a.IsFound));
        // Rex exists because OpenLaidTrack calls GetOrCreateDog.
        summary.SelectedDog = summary.DogSummaryListModel.First(d => d.Name == "Rex");
        summary.SelectedWeather = summary.LaidTrackSummaryModel.Weathers[1];
        summary.SelectedWeatherTappedCommand.Execute(null);
        Assert.True(summary.ShowWindBottomSheetBool);
        summary.SetWindCommand.Execute(eWind.Calm);
        summary.SetWeatherCommand.Execute(eWeather.Sun);
        summary.SetWindDirectionCommand.Execute(eWindDirection.NE);
        // Texts includes a null for every non-label, and that does not hurt a subset check.
        Assert.Subset(Texts(shell.CurrentPage).ToHashSet(), new HashSet<string> { "Sunny", "Calm", "North-east" }); // the weather rows as the screen shows them
        summary.LaidTrackSummaryModel.TrackNotes = "Good work";
        await summary.SaveCommand.ExecuteAsync(null);

        var track = await services.GetRequiredService<TrackService>().GetTrack(trackId);
        Assert.Equal(eTrackState.Completed, track.State);
        Assert.Equal("Rex", (await services.GetRequiredService<DogService>().GetDog((int)track.Dog.DogId)).Name);
        Assert.Equal((eWeather.Sun, eWind.Calm, eWindDirection.NE, "Good work"), (track.Weather, track.Wind, track.WindDirection, track.Description));
        Assert.Equal(new[] { true, false }, track.Flags.Select(f => f.IsFound()));
        Assert.True(track.DogTrack.Length > 100 && track.DogTrack.Duration > 0 && track.PersonTrack.Length > 100);
        // Once completed, the track drops out of the laid list, even with a page size of 100.
        Assert.DoesNotContain(await services.GetRequiredService<TrackService>().GetMyLaidTracks(0, 100), t => t.TrackId == trackId);

        var myTracks = services.GetRequiredService<TrackListMyTracksViewModel>();
        await Eventually(() => myTracks.Tracks?.FirstOrDefault(t => t.TrackId == trackId));
    }

    // SettingsHelper's proximity limits: within the distance for the whole time limit, else not found
    [Fact]
    public async Task An_article_is_found_only_after_the_dog_stays_within_the_distance_for_the_time_limit()
    {
        var (_, shell, _) = await OpenLaidTrack(articleSteps: new[] { 2 });
        var run = await CurrentViewModel<LaidTrackViewModel>(shell);
        await run.RecordCommand.ExecuteAsync(null);
        var article = run.LaidTrackModel.Articles.Single();

        // 0.00007° is about 7.8 m, beyond the 5 m limit, so 1.5 s there counts for nothing.
        LocationManager.PushFix(Lat + 2 * Step - 0.00007, Lon, 3); // ≈ 8 m away: too far
        await Task.Delay(1500);
        LocationManager.PushFix(Lat + 2 * Step - 0.00003, Lon, 3); // ≈ 3 m away, but not for long enough
        await Task.Delay(500);
        // About 22 m past the article. After this move, the 500 ms spent at about 3.3 m is all the
        // dog stayed within the limit.
        LocationManager.PushFix(Lat + 4 * Step, Lon, 3);
        await Task.Delay(800);
        Assert.False(run.LaidTrackModel.Articles.Single().IsFound);

        LocationManager.PushFix(Lat + 2 * Step + 0.00003, Lon, 3);
        // Again about 3.3 m away, on the far side. No further fix comes, and the poll waits out
        // the 1 s limit.
        await Eventually(() => run.LaidTrackModel.Articles.Single().IsFound ? run : null);
        Assert.Equal(article.ArticleId, run.LaidTrackModel.Articles.Single().ArticleId);
    }

    [Fact]
    public async Task The_laid_track_is_exported_as_gpx_through_share()
    {
        var (_, shell, _) = await OpenLaidTrack(articleSteps: new[] { 5 });
        var run = await CurrentViewModel<LaidTrackViewModel>(shell);
        run.ShowBottomSheetCommand.Execute(null);
        // The export command is run after the bottom sheet that offers it has been opened.
        await run.ExportAsGpxCommand.ExecuteAsync(null);

        var shared = PhoneOutbox.Items.Last();
        Assert.Equal("share", shared.Kind);
        Assert.EndsWith("Track.gpx", shared.Files.Single());
        var gpx = File.ReadAllText(shared.Files.Single());
        Assert.Contains("<gpx", gpx);
        // "Forest" is the track name CompleteNewTrack gave in OpenLaidTrack.
        Assert.Contains("Forest", gpx);
    }

    private static async Task<(IServiceProvider, Shell, long)> OpenLaidTrack(int[] articleSteps)
    {
        var services = StartApp();
        // These limits feed the found checks. The second test's distances are picked around 5 m
        // and its delays around 1 s.
        SettingsHelper.ProximityDistanceLimit = 5;
        SettingsHelper.ProximityTimeLimit = 1;
        await services.GetRequiredService<DogService>().GetOrCreateDog("Rex");

        // a track laid north from (Lat, Lon), the articles dropped on the way
        var trackService = services.GetRequiredService<TrackService>();
        var trackId = (await trackService.CreateNewTrack(null)).TrackId;
        for (var i = 0; i <= 10; i++)
        {
            var location = new Location(Lat + i * Step, Lon) { Accuracy = 3, Altitude = 0, Course = 0, Speed = 0, Timestamp = DateTimeOffset.UtcNow };
            // The second argument is the cumulative distance: step i sits i × 11.1 m from the
            // start.
            await trackService.AddLocationToTrack(trackId, i * 11.1, TrackLocation.eTrackType.Person, location);
            if (articleSteps.Contains(i))
                await trackService.AddArticleToTrack(trackId, location, FlagLocation.eFlagStatus.NotFound);
        }
        await trackService.StopPersonTracking(trackId);
        // The track is completed with the flags it already holds, so the articles added above are
        // kept.
        await trackService.CompleteNewTrack(trackId, "Forest", (await trackService.GetTrack(trackId)).Flags);

        // A fix at the start point is pushed before navigation, so the page opens with a position
        // already there.
        LocationManager.PushFix(Lat, Lon, 3);
        var shell = Shell.Current;
        await shell.GoToAsync($"{nameof(LaidTrackPage)}?trackId={trackId}");
        return (services, shell, trackId);
    }

    private static IServiceProvider StartApp()
    {
        CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Reset(); // the earlier tests' apps (pages left recording) hear no more messages
        var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        CoreSetup.AwaitEarlierApp();
        application.OnCreate();
        new MainActivity { Intent = new Intent(Intent.ActionMain) }.Create();
        Application.Current.SendStart();
        return application.Services;
    }

    private static async Task<T> CurrentViewModel<T>(Shell shell) where T : Shared.BasePageViewModel
    {
        var viewModel = await Eventually(() => shell.CurrentPage?.BindingContext as T);
        // ExecutionTask is null until the startup command first runs, so the pattern waits for it
        // to start and then to complete.
        return await Eventually(() => viewModel.StartupCommand.ExecutionTask is { IsCompleted: true } ? viewModel : null);
    }

    /// <summary>
    /// Pre-order: the element's own label text comes first (null for non-labels), then that of its
    /// descendants.
    /// </summary>
    private static IEnumerable<string> Texts(Element element) => element.LogicalChildren.SelectMany(Texts).Prepend((element as Label)?.Text);

    /// <summary>
    /// Depth-first, root included: returns the first element that is a T, or null when there is
    /// none.
    /// </summary>
    private static T Find<T>(Element element) where T : Element =>
        element as T ?? element.LogicalChildren.Select(Find<T>).FirstOrDefault(e => e != null);
}
