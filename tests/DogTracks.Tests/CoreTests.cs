/*
 * Checks the core services without any UI, on the shared container from CoreSetup and its phone
 * database. A helper lays a four-fix person path with one article and saves it as laid; the tests
 * then read it back, run it with a dog, export and import it as TRX and GPX, and check dog edits,
 * statistics and deletion. Fixes are spaced 0.0002° of latitude (about 22.2 m) and 10 s from a
 * fixed UTC start, so lengths and times can be worked out by hand. Since every test writes to the
 * same database, dogs and statistics are compared from their own starting values.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using BrilaTix.DbServices;
using BrilaTix.DbServices.Models;
using BrilaTix.Enums;
using BrilaTix.Services;
using BrilaTix.ShareServices;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using MauiLocation = Microsoft.Maui.Devices.Sensors.Location;

namespace DogTracks.Tests;

using Track = BrilaTix.DbServices.Models.Track; // the app (referenced for its own tests) has a DogTracks.Track namespace

public class CoreTests
{
    /// <summary>
    /// Fixed UTC start for every fix, so times can be asserted exactly.
    /// </summary>
    private static readonly DateTime Start = new(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc);
    private readonly TrackService _tracks = CoreSetup.Get<TrackService>();

    /// <summary>
    /// Fix i lies about 22.2 m × i north of the first one, at time Start + 10·i s, with altitude 10
    /// + i.
    /// </summary>
    private static TrackLocation Point(int i, TrackLocation.eTrackType type = TrackLocation.eTrackType.Person) => new()
    {
        TrackType = type, Sequence = i, Latitude = 57.70 + i * 0.0002, Longitude = 11.97, Altitude = 10 + i,
        Speed = 1.2, Bearing = 0, GpsAccuracy = 4, TimeStampUtc = Start.AddSeconds(i * 10)
    };

    // The lay job: new track, person path, an article on it, saved as laid
    private async Task<Track> LayTrack(string name)
    {
        // Four fixes span three steps, about 66.7 m, and 66 is the length stored with them. The
        // article sits one step past the last fix (57.7006 → 57.7008) at 40 s with altitude 14.
        var track = await _tracks.CreateNewTrack("owner-1");
        var points = Enumerable.Range(0, 4).Select(i => Point(i)).ToList();
        await _tracks.AddLocationsToTrack(track.TrackId, 66, points);
        var article = await _tracks.AddArticleToTrack(track.TrackId,
            new MauiLocation(57.7008, 11.97) { Altitude = 14, Timestamp = Start.AddSeconds(40) },
            FlagLocation.eFlagStatus.Undefined);
        await _tracks.StopPersonTracking(track.TrackId);
        return await _tracks.CompleteNewTrack(track.TrackId, name, new List<FlagLocation> { article });
    }

    [Fact]
    public void FreshDatabaseIsCreatedAtVersion15()
    {
        // Resolving the track DB service is what creates or opens the database file.
        CoreSetup.Get<ITrackDbService>();
        var path = Android.App.Application.Context.GetDatabasePath("se.milalix.tracker.db").AbsolutePath;
        using var cnn = new SqliteConnection($"Data Source={path}");
        cnn.Open();
        using var cmd = cnn.CreateCommand();
        cmd.CommandText = "PRAGMA user_version";
        // SQLite returns integers as long, hence 15L.
        Assert.Equal(15L, cmd.ExecuteScalar());
        cmd.CommandText = "SELECT group_concat(name) FROM (SELECT name FROM sqlite_master WHERE type='table' ORDER BY name)";
        // Table names sorted and comma-joined; another table or a missing one fails this.
        Assert.Equal("DOG,TRACK,TRACKFLAG,TRACKLOCATION", cmd.ExecuteScalar());
    }

    [Fact]
    public async Task LaidTrackReadsBackWithLocationsAndFlags()
    {
        var laid = await LayTrack("Forest");
        var track = await _tracks.GetTrack(laid.TrackId);

        Assert.Equal(eTrackState.Laid, track.State);
        Assert.Equal("Forest", track.Name);
        Assert.Equal(66, track.PersonTrack.Length);
        Assert.NotNull(track.PersonTrack.EndTimeUtc);
        Assert.Equal(Enumerable.Range(0, 4).Select(i => Point(i).Latitude), track.PersonTrack.TrackLocations.Select(l => l.Latitude));
        // The last of four fixes is at 30 s.
        Assert.Equal(Start.AddSeconds(30), track.PersonTrack.LastTrackLocation.TimeStampUtc);
        var flag = Assert.Single(track.Flags);
        Assert.Equal(Start.AddSeconds(40), flag.TimeStampUtc);
        Assert.Equal(57.7008, flag.Latitude);
        // 66 + 22.2 = 88.2, compared at zero decimals, so the stored value must round to 88.
        Assert.Equal(66 + 22.2, flag.GetDistanceFromStart(), 0); // last point's length + the step to the article
        Assert.Contains(await _tracks.GetMyLaidTracks(0, 100), t => t.TrackId == laid.TrackId);

        // a fix and an article without altitude (the GPS gave none) read back too
        var noAltitude = Point(4);
        noAltitude.Altitude = null;
        // A fifth fix with no altitude, stored with a length of 75.
        await _tracks.AddLocationsToTrack(laid.TrackId, 75, new List<TrackLocation> { noAltitude });
        await _tracks.AddArticleToTrack(laid.TrackId, new MauiLocation(57.701, 11.97) { Timestamp = Start.AddSeconds(50) }, FlagLocation.eFlagStatus.Undefined);
        track = await _tracks.GetTrack(laid.TrackId);
        Assert.Equal((5, (double?)null), (track.PersonTrack.TrackLocations.Count, track.PersonTrack.LastTrackLocation.Altitude));
        Assert.Null(track.Flags.Last().Altitude);
    }

    [Fact]
    public async Task DogIsAddedUpdatedSoftDeletedAndHasStatistics()
    {
        var dogs = CoreSetup.Get<DogService>();
        var dog = await dogs.AddDog(null, "Rex", null, null);
        // The rename goes through the DB service directly; the read-back goes through DogService.
        dog = await CoreSetup.Get<IDogDbService>().UpdateDog(dog.DogId!.Value, null, "Rexy", null, null);
        Assert.Equal("Rexy", (await dogs.GetDog((int)dog.DogId)).Name);
        // the tests share one phone DB, where a hard-deleted dog's id may be given again: count from here
        var before = await dogs.GetDogStatistics((int)dog.DogId);

        // the dog runs a laid track and finds its article
        var track = await LayTrack("Field");
        await _tracks.StartLaidTrack(track.TrackId);
        await _tracks.AddLocationsToTrack(track.TrackId, 58, Enumerable.Range(0, 3).Select(i => Point(i, TrackLocation.eTrackType.Dog)).ToList());
        // The end is 90 s after now and the run started just before, so the added time is expected
        // to be about 90 s with one second of slack either way.
        await _tracks.SetDogTrackEndTime(track.TrackId, DateTime.UtcNow.AddSeconds(90));
        var flags = track.FlagList();
        // The one flag is marked found, so TotalFlags and FoundFlags each rise by one.
        flags[0].Status = FlagLocation.eFlagStatus.Found;
        await _tracks.CompleteLaidTrack(track.TrackId, "Field", dog.DogId.Value, flags, "wet", eWeather.Rain, eWind.Calm, eWindDirection.SW);

        var stats = await dogs.GetDogStatistics((int)dog.DogId);
        // Deltas: one more track, 58 m from the dog path's stored length, one flag, one found.
        Assert.Equal((1, 58, 1, 1), (stats.NofTracks - before.NofTracks, stats.TotalLength - before.TotalLength,
            stats.TotalFlags - before.TotalFlags, stats.FoundFlags - before.FoundFlags));
        Assert.InRange(stats.TotalTime - before.TotalTime, 89, 91);
        var completed = await _tracks.GetTrack(track.TrackId);
        Assert.Equal((eTrackState.Completed, eWeather.Rain, eWindDirection.SW), (completed.State, completed.Weather, completed.WindDirection));

        // Soft delete: the dog leaves the default list but still comes back, with DeletedUtc set,
        // when deleted dogs are included.
        Assert.True(await dogs.DeleteDog(dog));
        Assert.DoesNotContain(await dogs.GetAllDogs(), d => d.DogId == dog.DogId);
        Assert.NotNull((await dogs.GetAllDogs(true)).Single(d => d.DogId == dog.DogId).DeletedUtc);
    }

    [Fact]
    public async Task TrxFileIsWrittenAndImported()
    {
        var laid = await LayTrack("Shared");
        // With the second argument true, the import below comes back blind.
        var trx = await _tracks.GetTrackAsTrx(laid.TrackId, true);

        var imported = _tracks.GetTrackFromTrx(trx);
        Assert.True(imported.IsBlind);
        var saved = await _tracks.AddTrack(imported);
        var track = await _tracks.GetTrack(saved.TrackId);

        // Saving the import makes a new track, not an overwrite of the laid one.
        Assert.NotEqual(laid.TrackId, track.TrackId);
        Assert.Equal(("Shared", eTrackVisibility.Blind, 66d), (track.Name, track.Visibility, track.PersonTrack.Length));
        Assert.Equal(laid.PersonTrack.TrackLocations.Select(l => (l.Latitude, l.Altitude, l.TimeStampUtc)),
            track.PersonTrack.TrackLocations.Select(l => (l.Latitude, l.Altitude, l.TimeStampUtc)));
        Assert.Equal(laid.PersonTrack.StartTimeUtc, track.PersonTrack.StartTimeUtc);
        var flag = Assert.Single(track.Flags);
        Assert.Equal((laid.Flags[0].Latitude, laid.Flags[0].GetDistanceFromStart()), (flag.Latitude, flag.GetDistanceFromStart()));

        // times written with dots (an older app's) read as the same UTC-marked time; a time written as null reads as none
        var converter = new ShareTrackManager.MyIsoDateTimeConverter();
        var (colons, dots) = (JsonConvert.DeserializeObject<DateTime>("\"2024-05-01T08:00:10.000Z\"", converter),
            JsonConvert.DeserializeObject<DateTime>("\"2024-05-01T08.00.10.000Z\"", converter));
        Assert.Equal((colons, colons.Kind), (dots, dots.Kind));
        // Blanks the exported EndTime value with a regex; a null must import as no end time.
        Assert.Null(_tracks.GetTrackFromTrx(Regex.Replace(trx, "\"EndTime\":\"[^\"]*\"", "\"EndTime\":null")).PersonTrack.EndTimeUtc);
    }

    [Fact]
    public async Task GpxExportIsReadBack()
    {
        var laid = await _tracks.GetTrack((await LayTrack("Gpx")).TrackId);

        // written on a phone in the US, opened on one in the UK
        var culture = CultureInfo.CurrentCulture;
        Track track;
        try
        {
            // The export is written under one culture and read under another; finally restores the
            // culture the test run uses.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            var gpx = GpxTrackManager.Serialize(laid);
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            track = _tracks.GetTrackFromGpx(gpx);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        Assert.Equal("Gpx", track.Name);
        Assert.Empty(track.DogTrack.TrackLocations);
        Assert.Equal(laid.PersonTrack.TrackLocations.Select(l => (l.Latitude, l.Longitude, l.Altitude, l.TimeStampUtc)),
            track.PersonTrack.TrackLocations.Select(l => (l.Latitude, l.Longitude, l.Altitude, l.TimeStampUtc)));
        // Start and end come from the first fix (0 s) and the last fix (30 s).
        Assert.Equal((Start, Start.AddSeconds(30)), (track.PersonTrack.StartTimeUtc, track.PersonTrack.EndTimeUtc));
        // About 66.7 m, three steps of ~22.2 m, where the laid track stored 66; at zero decimals
        // both sides must round to 67.
        Assert.Equal(66.7, track.PersonTrack.Length, 0);
        var flag = Assert.Single(track.Flags);
        Assert.Equal((57.7008, (double?)14), (flag.Latitude, flag.Altitude));
        Assert.Equal(66.7, flag.GetDistanceFromStart(), 0);
    }
}
