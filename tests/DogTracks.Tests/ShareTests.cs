using Android.Content;
using Android.Runtime;
using BrilaTix.DbServices.Models;
using BrilaTix.Services;
using CommunityToolkit.Maui.Views;
using DogTracks.Controls;
using DogTracks.Track.ImportTrack;
using DogTracks.Track.TrackListLaid;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using App = Microsoft.Maui.Controls.Application;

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
        var services = Launch(new Intent(Intent.ActionMain));
        var trackService = services.GetRequiredService<TrackService>();
        var name = $"Shared {Guid.NewGuid():N}";
        var laid = await trackService.CreateNewTrack("owner-1");
        await trackService.AddLocationsToTrack(laid.TrackId, 45, Enumerable.Range(0, 3).Select(i => new TrackLocation
        {
            TrackType = TrackLocation.eTrackType.Person, Sequence = i, Latitude = 57.7 + i * 0.0002, Longitude = 11.97, Altitude = 12,
            TimeStampUtc = DateTime.UtcNow.AddSeconds(i * 10)
        }).ToList());
        await trackService.StopPersonTracking(laid.TrackId);
        await trackService.CompleteNewTrack(laid.TrackId, name, new List<FlagLocation>());

        // the Laid tab's share button opens the bottom sheet; its button shares the track
        var list = (TrackListLaidViewModel)services.GetRequiredService<TrackListLaidPage>().BindingContext;
        await list.RefreshCommand.ExecuteAsync(null);
        list.ShowBottomSheetCommand.Execute(list.Tracks.Single(t => t.TrackId == laid.TrackId));
        await (blind ? list.ShareBlindTrackCommand : list.ShareNormalTrackCommand).ExecuteAsync(null);
        Assert.False(list.ShowBottomSheetBool);
        var email = PhoneOutbox.Items.Last();
        Assert.Equal("email", email.Kind);
        Assert.StartsWith(blind ? "Blind track from DogTracks" : "Track from DogTracks", email.Text);

        // the receiver opens the attachment with the app
        var import = await ImportPage(email.Files.Single());
        Assert.Equal((name, blind), (import.Track.Name, import.Track.IsBlind));
        var imported = import.ImportCommand.ExecuteAsync(null);
        await Answer("Track imported");
        await imported;

        // back on the Laid tab, which reloads when it appears
        var shell = (AppShell)App.Current.MainPage;
        var laidTab = await Eventually(() => shell.CurrentPage as TrackListLaidPage);
        var laidList = (TrackListLaidViewModel)laidTab.BindingContext;
        var copy = await Eventually(() => laidList.Tracks?.FirstOrDefault(t => t.TrackName == name && t.TrackId != laid.TrackId));
        Assert.Equal(blind, copy.IsBlindTrack);
    }

    [Fact]
    public async Task Gpx_file_imports_with_its_times_shifted_to_local_time()
    {
        // a GPX from a device that wrote its local time (UTC+9) as UTC: the track seems to start in the future
        var local = DateTime.UtcNow.AddHours(9).AddMinutes(-10);
        var points = string.Concat(Enumerable.Range(0, 3).Select(i =>
            $"<trkpt lat=\"57.70{i}\" lon=\"11.97\"><ele>12</ele><time>{local.AddMinutes(i):yyyy-MM-ddTHH:mm:ss}Z</time></trkpt>"));
        var gpx = Path.Combine(FileSystem.AppDataDirectory, "walk.gpx");
        File.WriteAllText(gpx, $"<gpx version=\"1.1\"><metadata><name>Walk</name></metadata><trk><name>Person</name><trkseg>{points}</trkseg></trk>" +
                               "<wpt lat=\"57.701\" lon=\"11.97\"><ele>12</ele><name>Flag 1</name></wpt></gpx>");
        var tz = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        TimeZoneInfo.ClearCachedData();
        try
        {
            var import = await ImportPage(gpx);
            Assert.True(import.ShowAdvancedButton);
            Assert.True(import.AdjustToLocalTime);
            Assert.Equal(local.AddHours(-9), import.Track.PersonTrack.StartTimeUtc!.Value, TimeSpan.FromSeconds(1));
            Assert.Equal(local.AddHours(-9).AddMinutes(1), import.Track.PersonTrack.TrackLocations[1].TimeStampUtc, TimeSpan.FromSeconds(1));

            var imported = import.ImportCommand.ExecuteAsync(null);
            await Answer("Track imported");
            await imported;
            var laidList = (TrackListLaidViewModel)(await Eventually(() => Shell.Current.CurrentPage as TrackListLaidPage)).BindingContext;
            var track = await Eventually(() => laidList.Tracks?.FirstOrDefault(t => t.TrackName == "Walk"));
            Assert.Equal((1, false), (track.NofArticles, track.IsBlindTrack));
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public async Task Broken_file_gets_the_import_error()
    {
        var broken = Path.Combine(FileSystem.AppDataDirectory, "broken.trx");
        File.WriteAllText(broken, "{\"Version\": 1, \"Track\": ");

        var import = await ImportPage(broken, waitForTrack: false);

        await Answer("Import failed");
        Assert.Null(import.Track);
    }

    // Android starts the app (MainApplication, then MainActivity with the launch intent)
    private static IServiceProvider Launch(Intent intent)
    {
        var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        application.OnCreate();
        new MainActivity { Intent = intent }.Create();
        App.Current.SendStart();
        return application.Services;
    }

    // The user opens a file with the app from the phone's files: a document URI the provider serves
    private static async Task<ImportTrackViewModel> ImportPage(string file, bool waitForTrack = true)
    {
        var uri = $"content://com.android.externalstorage.documents/document/primary%3A{Guid.NewGuid():N}{Path.GetExtension(file)}";
        ContentResolver.Documents[uri] = file;
        Launch(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri)));
        var page = await Eventually(() => Shell.Current.CurrentPage as ImportTrackPage);
        var viewModel = (ImportTrackViewModel)page.BindingContext;
        if (waitForTrack)
            await Eventually(() => viewModel.Track);
        return viewModel;
    }

    // The user taps OK on the app's alert with this title
    private static async Task Answer(string title)
    {
        var alert = await Eventually(() => Popup.Open.LastOrDefault() as AlertPopup);
        Assert.Equal(title, ((Label)alert.FindByName("TitleLabel")).Text);
        ((Button)alert.FindByName("CloseButton")).SendClicked();
    }

    private static async Task<T> Eventually<T>(Func<T> probe) where T : class
    {
        for (var i = 0; i < 200; i++)
        {
            if (probe() is { } value)
                return value;
            await Task.Delay(50);
        }
        throw new TimeoutException("the app did not get there");
    }
}
