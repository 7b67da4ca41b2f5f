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

namespace DogTracks.Tests;

// Completed tracks on the app as Android starts it: My tracks → CompletedTrackPage → TrimTrackPage, likes and comments on the backend stand-in
public class CompletedTrackTests : IDisposable
{
    private static readonly Lazy<(Store Store, string Url)> Server = new(() =>
    {
        var app = Program.Start();
        return (app.Services.GetRequiredService<Store>(), app.Urls.First() + "/");
    });

    private IServiceProvider _services;
    private Shell _shell;
    private IUserViewModel User => _services.GetRequiredService<IUserViewModel>();
    private TrackService Tracks => _services.GetRequiredService<TrackService>();

    private void Launch()
    {
        SettingsHelper.BaseUrl = Server.Value.Url;
        foreach (var popup in Popup.Open) popup.Close();
        var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        application.OnCreate();
        _services = application.Services;
        new MainActivity { Intent = new Intent(Intent.ActionMain) }.Create();
        Application.Current.SendStart();
        _shell = Shell.Current;
    }

    public void Dispose() => User.SignOut();

    // A laid track that the dog ran: 6 person and 6 dog fixes ~22 m apart, 10 s apart
    private async Task<long> CompletedTrack(string name)
    {
        TrackLocation Point(int i, TrackLocation.eTrackType type) => new()
        {
            TrackType = type, Sequence = i, Latitude = 57.7 + i * 0.0002, Longitude = 11.97, Altitude = 10, Speed = 1,
            Bearing = 0, GpsAccuracy = 4, TimeStampUtc = DateTime.UtcNow.AddSeconds(i * 10)
        };
        var track = await Tracks.CreateNewTrack(User.Id);
        await Tracks.AddLocationsToTrack(track.TrackId, 111, Enumerable.Range(0, 6).Select(i => Point(i, TrackLocation.eTrackType.Person)).ToList());
        await Tracks.StopPersonTracking(track.TrackId);
        var laid = await Tracks.CompleteNewTrack(track.TrackId, name, new List<FlagLocation>());
        var dog = await _services.GetRequiredService<DogService>().AddDog(null, "Rex", null, DateTime.UtcNow);
        await Tracks.StartLaidTrack(track.TrackId);
        await Tracks.AddLocationsToTrack(track.TrackId, 111, Enumerable.Range(0, 6).Select(i => Point(i, TrackLocation.eTrackType.Dog)).ToList());
        await Tracks.SetDogTrackEndTime(track.TrackId, DateTime.UtcNow.AddSeconds(50));
        await Tracks.CompleteLaidTrack(track.TrackId, name, dog.DogId!.Value, laid.FlagList(), "Wet grass", eWeather.Rain, eWind.Calm, eWindDirection.SW);
        return track.TrackId;
    }

    private async Task<CompletedTrackViewModel> Open(long trackId)
    {
        var webTrackId = (await Tracks.GetTrack(trackId)).WebTrackId;
        await _shell.GoToAsync($"{nameof(CompletedTrackPage)}?trackId={trackId}&webTrackId={webTrackId}");
        var vm = (CompletedTrackViewModel)(await Until(() => _shell.CurrentPage as CompletedTrackPage)).BindingContext;
        return await Until(() => vm.CompletedTrackModel?.TrackId == trackId && !vm.Loading ? vm : null);
    }

    // My tracks: refresh lists the newest 10, load more the next ones, a tap opens the track with its stats and weather;
    // the trim page cuts the end of the dog's path: the stored locations, length and end time change
    [Fact]
    public async Task A_completed_track_opens_from_my_tracks_and_its_dog_path_is_trimmed()
    {
        Launch();
        var existing = (await Tracks.GetMyCompletedTracks(0, 100)).Count;
        for (var i = existing; i < 11; i++) await CompletedTrack("Older " + i);
        var trackId = await CompletedTrack("Forest");
        _shell.CurrentItem.CurrentItem = _shell.CurrentItem.Items[2];
        var list = await Until(() => _shell.CurrentPage as TrackListMyTracksPage);
        var myTracks = (TrackListMyTracksViewModel)list.BindingContext;
        await Until(() => myTracks.StartupCommand.ExecutionTask is { IsCompleted: true } ? myTracks : null);
        Find<RefreshView>(list).IsRefreshing = true;
        await Until(() => myTracks.Tracks?.Count == 10 ? myTracks : null); // the newest 10
        Find<CollectionView>(list).SendRemainingItemsThresholdReached();
        var listed = await Until(() => myTracks.Tracks.Count > 10 ? myTracks.Tracks.SingleOrDefault(t => t.TrackId == trackId) : null);

        Find<CollectionView>(list).SelectedItem = listed;
        if (await Until(() => Popup.Open.FirstOrDefault() ?? (object)(_shell.CurrentPage as CompletedTrackPage)) is BackgroundPolicyPopup policy)
            Find<Button>(policy, "ConfirmButton").SendClicked();
        var page = await Until(() => _shell.CurrentPage as CompletedTrackPage);
        var vm = (CompletedTrackViewModel)page.BindingContext;
        await Until(() => vm.CompletedTrackModel?.TrackId == trackId ? vm : null);
        Assert.Equal(("Forest", "Rex", "Wet grass", 6), (vm.CompletedTrackModel.TrackName, vm.CompletedTrackModel.DogName, vm.CompletedTrackModel.TrackNotes, vm.CompletedTrackModel.DogTrack.Count));
        Assert.Equal(new[] { "WEATHER_RAIN", "WIND_CALM", "WIND_DIRECTION_SW" }, vm.CompletedTrackModel.Weathers.Select(w => w.Key));
        Assert.Equal(2, Descendants(page).OfType<Label>().Count(l => l.Text == DogTracks.Helper.DistanceFormatHelper.FormatLength(111)));

        page.ToolbarItems[0].SendClicked();
        var trimPage = await Until(() => _shell.CurrentPage as TrimTrackPage);
        var trim = (TrimTrackViewModel)trimPage.BindingContext;
        await Until(() => trim.TrimTrackModel?.DogTrack.Count == 6 ? trim : null);
        Find<Slider>(trimPage, "DogTrackSlider").Value = 3;
        Assert.Equal(3, trim.TrimTrackModel.DogTrackPointer);
        Assert.InRange(trim.TrimTrackModel.DistanceDog, 44, 45); // 2 steps of ~22.2 m
        trimPage.ToolbarItems[0].SendClicked();
        Find<Button>(await Until(() => Popup.Open.OfType<ConfirmPopup>().FirstOrDefault()), "ConfirmButton").SendClicked();

        await Until(() => _shell.CurrentPage == page && vm.CompletedTrackModel.DogTrack.Count == 3 ? vm : null);
        var stored = await Tracks.GetTrack(trackId);
        Assert.Equal((6, 3), (stored.PersonTrack.TrackLocations.Count, stored.DogTrack.TrackLocations.Count));
        Assert.InRange(stored.DogTrack.Length, 44, 45);
        Assert.Equal(stored.DogTrack.TrackLocations[2].TimeStampUtc, stored.DogTrack.EndTimeUtc.Value, TimeSpan.FromSeconds(1));
        Assert.Equal(stored.DogTrack.Length, vm.CompletedTrackModel.DistanceDog, 3);
    }

    // A subscriber likes the uploaded track, comments, edits and deletes the comment, and sees who liked it;
    // a non-subscriber sees the premium prompt instead of the social part
    [Fact]
    public async Task A_subscriber_likes_and_comments_a_completed_track_a_non_subscriber_gets_the_premium_prompt()
    {
        Launch();
        var email = $"{Guid.NewGuid():N}@dogs.test";
        var account = _services.GetRequiredService<IAccountService>();
        await account.Register(new RegisterRequest { FirstName = "Ann", LastName = "Lee", Email = email, Password = "Secret-12", CountryCode = "SE" });
        await account.ConfirmAccount(email, HttpUtility.ParseQueryString(new Uri(Server.Value.Store.LastMail(email).Link).Query)["token"], false);
        Server.Value.Store.SetSubscription(email, DateTime.UtcNow.AddDays(30)); // the billing side, in-process
        Assert.True((await account.SignIn(email, "Secret-12")).Item1);
        var trackId = await CompletedTrack("Meadow");
        await Tracks.RefreshWebTracks();

        var vm = await Open(trackId);
        var page = _shell.CurrentPage;
        var social = Find<SocialControl>(page);
        Assert.True(social.IsVisible);
        Assert.False(Find<PremiumControl>(page).IsVisible);

        social.ToggleLike(null, EventArgs.Empty);
        await Until(() => social.ILike ? social : null);
        social.NewComment = "Good dog";
        social.SubmitComment(null, EventArgs.Empty);
        var comment = await Until(() => social.Comments.OfType<CommentModel>().FirstOrDefault());
        Assert.Equal(("Good dog", "Ann", true), (comment.Comment, comment.FirstName, comment.Me));

        social.EditCommentText = "Very good dog";
        social.EditComment(new Button { BindingContext = comment }, EventArgs.Empty);
        await Until(() => social.Comments.OfType<CommentModel>().SingleOrDefault(c => c.Comment == "Very good dog"));
        comment = social.Comments.OfType<CommentModel>().Single();
        social.EditCommentText = " ";
        social.EditComment(new Button { BindingContext = comment }, EventArgs.Empty);
        Find<Button>(await Until(() => Popup.Open.OfType<ConfirmPopup>().FirstOrDefault()), "ConfirmButton").SendClicked();
        await Until(() => social.Comments.OfType<CommentModel>().Any() ? null : social);

        await vm.ShowLikeNamesCommand.ExecuteAsync(null);
        Assert.True(vm.ShowLikeNamesBool);
        Assert.Equal("You", Assert.Single(vm.LikeNames).Name);

        Server.Value.Store.SetSubscription(email, DateTime.UtcNow.AddDays(-1));
        Assert.True((await account.SignIn(email, "Secret-12")).Item1);
        await _shell.GoToAsync("..");
        await Open(trackId);
        page = _shell.CurrentPage;
        Assert.False(Find<SocialControl>(page).IsVisible);
        Assert.True(Find<PremiumControl>(page).IsVisible);
    }

    private static IEnumerable<Element> Descendants(Element root) =>
        root.LogicalChildren.SelectMany(c => Descendants(c).Prepend(c));

    private static T Find<T>(Element root, string name = null) where T : Element =>
        Descendants(root).OfType<T>().First(e => name == null || e.StyleId == name);

    private static async Task<T> Until<T>(Func<T> probe) where T : class
    {
        for (var i = 0; i < 300; i++)
        {
            if (probe() is { } value)
                return value;
            await Task.Delay(50);
        }
        throw new TimeoutException("the app did not get there");
    }
}
