using Android.Content;
using Android.Runtime;
using BrilaTix.ApiServices;
using BrilaTix.DbServices.Models;
using BrilaTix.Helpers;
using BrilaTix.Models;
using BrilaTix.Services;
using BrilaTix.Shared;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using DogTracks.Controls;
using DogTracks.Settings;
using DogTracks.Track.TrackListMyTracks;
using DogTracksApi;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Maps;

namespace DogTracks.Tests;

// The settings page through its view model as the page binds it, the background sync and the review prompt, in the app against the backend stand-in
public class SettingsTests : IAsyncLifetime
{
    private static readonly Lazy<(Store Store, string Url)> Server = CoreSetup.Backend;

    private readonly Store _store = Server.Value.Store;
    private readonly MainApplication _app = new(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
    /// <summary>
    /// A snapshot taken at construction, so Answer only looks at popups this test's app opened.
    /// </summary>
    private readonly List<Popup> _earlier = Popup.Open.ToList(); // left on the screen by earlier tests' apps
    private readonly List<long> _made = new(); // tracks made here, deleted at the end (the tests share the phone's database)
    private AppShell _shell;

    public SettingsTests()
    {
        WeakReferenceMessenger.Default.Reset(); // the apps of earlier tests are gone: their pages get no messages
        SettingsHelper.BaseUrl = Server.Value.Url;
        SettingsHelper.ShownReviewCounter = 2; // no review prompt on top of the popups answered here
        CoreSetup.AwaitEarlierApp();
        _app.OnCreate();
    }

    public Task InitializeAsync() => Task.CompletedTask;

    public async Task DisposeAsync()
    {
        Microsoft.Maui.Controls.Application.Current?.SendSleep(); // App.OnSleep stops the background work
        Get<IUserViewModel>().SignOut();
        // This covers both the tracks made by CompletedTrack and the one downloaded by sync at
        // 543.
        foreach (var id in _made)
            await Get<TrackService>().DeleteTrack(id);
    }

    // MainActivity shows the shell (AppShell.OnAppearing: tab, review prompt)
    private void Show()
    {
        new MainActivity { Intent = new Intent(Intent.ActionMain) }.Create();
        _shell = (AppShell)Microsoft.Maui.Controls.Application.Current.MainPage;
    }

    /// <summary>
    /// Resolves from this test's own application, not from an app an earlier test left behind.
    /// </summary>
    private T Get<T>() => _app.Services.GetRequiredService<T>();

    // A confirmed account on the server, signed in through the app
    private async Task<User> SignedIn(bool subscriber = false)
    {
        var user = new User { Email = $"{Guid.NewGuid():N}@dogs.test", FirstName = "Ann", LastName = "Lee", Confirmed = true };
        _store.SetPassword(user, "Secret-1");
        lock (_store) _store.Users.Add(user);
        if (subscriber) _store.SetSubscription(user.Email, DateTime.UtcNow.AddDays(30));
        Assert.True((await Get<IAccountService>().SignIn(user.Email, "Secret-1")).Item1);
        return user;
    }

    // The flyout's Settings item (friends, dogs, settings, privacy policy, web, FAQ); Appearing runs the startup command
    private async Task<SettingsViewModel> OpenSettings()
    {
        Show();
        ((MenuShellItem)_shell.FlyoutItems[2]).MenuItem.SendClicked();
        var vm = (SettingsViewModel)(await Eventually(() => _shell.CurrentPage as SettingsPage)).BindingContext;
        // The startup command fills SettingsModel. The probe waits until it is non-null.
        await Eventually(() => vm.SettingsModel);
        return vm;
    }

    // Taps a button of this app's top popup once it is a T, after typing into its entry
    private async Task<T> Answer<T>(string button, string entry = null, string text = null) where T : Popup
    {
        // Looks only at the newest popup not in _earlier. If that popup is of another type, the
        // cast gives null and polling goes on.
        var popup = await Eventually(() => Popup.Open.LastOrDefault(p => !_earlier.Contains(p)) as T);
        // Text is entered before the button is clicked, so the popup reads the value when it is
        // confirmed.
        if (entry != null) ((Entry)popup.FindByName(entry)).Text = text;
        ((Button)popup.FindByName(button)).SendClicked();
        return popup;
    }

    /// <summary>
    /// The message popups tested here put their text in an element named TextLabel.
    /// </summary>
    private static string Text(Popup popup) => ((Label)popup.FindByName("TextLabel")).Text;

    [Fact]
    public async Task Lengths_follow_the_one_unit_chosen_and_maps_the_map_type()
    {
        var model = (await OpenSettings()).SettingsModel;
        model.UseMetric = true;
        // Single finds the audio interval option's label. It is checked again after the unit
        // changes, since the same label re-renders.
        var interval = All(_shell.CurrentPage).OfType<Label>().Single(l => l.Text == "50 meters"); // audio interval option

        model.UseImperial = true;
        // Choosing one unit clears the other two, and the same holds for each of the three flags
        // below.
        Assert.Equal((false, true, false), (model.UseMetric, model.UseImperial, model.UsePaces));
        // 100 m shows as 109 yards (100 / 0.9144 ≈ 109.4), with the figure truncated.
        Assert.Equal(("50 yards", "109yd"), (interval.Text, Helper.DistanceFormatHelper.FormatLength(100)));
        model.UsePaces = true;
        Assert.Equal((false, false, true, "152p"), (model.UseMetric, model.UseImperial, model.UsePaces, Helper.DistanceFormatHelper.FormatLength(100)));
        model.UseMetric = true;
        Assert.Equal((true, false, false), (model.UseMetric, model.UseImperial, model.UsePaces));

        // The map is created before the change so it can receive the message.
        var map = new CustomMap();
        model.UseSatelliteMap = true; // MapTypeChangedMessage
        Assert.Equal((MapType.Satellite, false), (map.MapType, model.UseStandardMap));
        model.UseStandardMap = true;
    }

    [Fact]
    public async Task Custom_base_url_must_be_http_and_end_with_a_slash()
    {
        var vm = await OpenSettings();

        // Awaited only after its popups have been answered. Awaiting first would wait on a dialog
        // nobody answers.
        var refused = vm.ChangeUrlCustomCommand.ExecuteAsync(null);
        await Answer<InputPopup>("ConfirmButton", "InputEntry", "ftp://127.0.0.1:5086");
        Assert.Equal("Make sure the url has the correct format", Text(await Answer<AlertPopup>("CloseButton")));
        await refused;
        Assert.Equal(Server.Value.Url, SettingsHelper.BaseUrl);

        var accepted = vm.ChangeUrlCustomCommand.ExecuteAsync(null);
        await Answer<InputPopup>("ConfirmButton", "InputEntry", " http://127.0.0.1:5086/ ");
        await accepted;
        // The surrounding spaces are trimmed before saving. A custom URL clears the Prod flag.
        Assert.Equal(("http://127.0.0.1:5086/", true, false), (SettingsHelper.BaseUrl, vm.SettingsModel.Custom, vm.SettingsModel.Prod));
        SettingsHelper.BaseUrl = Server.Value.Url;
    }

    [Fact]
    public async Task Account_is_deleted_only_with_its_password()
    {
        var user = await SignedIn();
        var vm = await OpenSettings();

        // Runs one deletion through its three popups (password, confirmation, result) and returns
        // the result message.
        async Task<string> Delete(string password)
        {
            var deleting = vm.DeleteAccountCommand.ExecuteAsync(null);
            await Answer<PasswordPopup>("ConfirmButton", "PasswordEntry", password);
            await Answer<ConfirmPopup>("ConfirmButton");
            var message = Text(await Answer<AlertPopup>("CloseButton"));
            await deleting;
            return message;
        }

        // A wrong password leaves the account on the server.
        Assert.Equal("The account could not be deleted. Please try again later.", await Delete("Secret-9"));
        Assert.NotNull(_store.FindUser(user.Email));
        Assert.Equal("Your account has been deleted.", await Delete("Secret-1"));
        Assert.Null(_store.FindUser(user.Email));
        // A successful deletion also signs the app out.
        Assert.False(Get<IUserViewModel>().SignedIn);
    }

    [Fact]
    public async Task Background_sync_moves_a_subscribers_tracks_both_ways()
    {
        var user = await SignedIn(subscriber: true);
        _store.AddEvent(user, new User { Email = "friend@dogs.test" }, EventType.FriendRequest);
        var tracks = Get<TrackService>();
        // Stays local until sync uploads it.
        var local = await CompletedTrack(tracks, user, "Up " + user.Email);
        var request = TrackHelper.Convert(await tracks.GetTrack(local));
        request.Name = "Down " + user.Email;
        // Uploaded straight through the API under a different name. Sync must bring it down as a
        // second track.
        var (remote, _) = await Get<TrackApiService>().Update(request); // as another phone of the user would

        Show();
        // Items[2] is the My tracks tab, whose list the sync should reload.
        _shell.CurrentItem.CurrentItem = _shell.CurrentItem.Items[2];
        var myTracks = await Eventually(() => _shell.CurrentPage.BindingContext is TrackListMyTracksViewModel
            { StartupCommand.ExecutionTask.IsCompleted: true, Loading: false } vm ? vm : null);
        // Subscribed before sync starts, so a reload that comes early is still caught.
        var reloaded = new TaskCompletionSource(); // after the list's own bindings built its rows
        myTracks.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(myTracks.Tracks)) reloaded.TrySetResult(); };
        Microsoft.Maui.Controls.Application.Current.SendStart(); // App.OnStart starts the timers
        Get<Services.BackgroundService>().TriggerMidFrequentlyWork();
        // Polls until the local track has a web id, which it gets only from an upload.
        var uploaded = await Eventually(async () => (await tracks.GetTrack(local)).WebTrackId);
        var downloaded = await Eventually(async () => await tracks.GetTrackForWebId(remote.Id));
        // The downloaded track is added to _made so DisposeAsync deletes it too.
        _made.Add(downloaded.TrackId);
        await reloaded.Task.WaitAsync(TimeSpan.FromSeconds(10)); // TracksUpdatedMessage reloaded the list

        Assert.Equal("Up " + user.Email, _store.Tracks.Single(t => t.Id == uploaded).Data.Name);
        Assert.Equal("Down " + user.Email, downloaded.Name);
        await Eventually(() => Get<IUserViewModel>().EventCount == 1 ? "the friend request" : null);
        // Sign-in and start both run, yet the user ends up with exactly one device.
        Assert.Single(user.Devices); // at sign-in and at start: one device token
    }

    [Fact]
    public async Task Background_sync_asks_a_non_subscriber_to_subscribe_and_uploads_nothing()
    {
        var user = await SignedIn();
        var local = await CompletedTrack(Get<TrackService>(), user, "Kept " + user.Email);

        Show();
        Microsoft.Maui.Controls.Application.Current.SendStart();
        // A non-subscriber gets the renewal question once the app starts. Cancelling it declines.
        Assert.Equal("Your subscription has expired. Do you want to renew it?", Text(await Answer<ConfirmPopup>("CancelButton")));
        Get<Services.BackgroundService>().TriggerMidFrequentlyWork();
        // There is nothing to wait for, so a fixed pause gives sync a chance to run before the
        // local track is checked.
        await Task.Delay(300);

        // Still no web id: nothing was uploaded.
        Assert.Null((await Get<TrackService>().GetTrack(local)).WebTrackId);
    }

    [Fact]
    public async Task Review_is_asked_after_five_tracks_and_again_after_five_more()
    {
        var tracks = Get<TrackService>();
        // Tops up the shared database to at least 5 tracks, whatever earlier tests left behind.
        while (await tracks.GetTracksCount() < 5)
            await CompletedTrack(tracks, new User(), "Track");
        // Overrides the 2 set in the constructor, so this start counts as one with no review asked
        // yet.
        SettingsHelper.ShownReviewCounter = 0;
        Show();
        await Answer<ReviewPopup>("NotYetButton");
        // "Not yet" still counts as one prompt shown.
        Assert.Equal(1, SettingsHelper.ShownReviewCounter);

        for (var i = 0; i < 5; i++)
            await CompletedTrack(tracks, new User(), "Track");
        CoreSetup.AwaitEarlierApp();
        new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate(); // the next start of the app
        Show();
        await Answer<ReviewPopup>("YesButton");
        await Answer<ReviewPopup>("SureButton");
        Assert.Equal(2, SettingsHelper.ShownReviewCounter);
        // The phone outbox records the request to open the rating.
        Assert.Equal("rating", PhoneOutbox.Items.Last().Kind);
    }

    /// <summary>
    /// Pre-order, root included.
    /// </summary>
    private static IEnumerable<Element> All(Element e) => e.LogicalChildren.SelectMany(All).Prepend(e);

    private async Task<long> CompletedTrack(TrackService tracks, User user, string name)
    {
        var track = await tracks.CreateNewTrack(user.Id);
        _made.Add(track.TrackId);
        var dog = await Get<DogService>().GetOrCreateDog("Rex");
        // Three points 0.0002° apart, about 22 m each, give the 44 m passed below.
        var points = Enumerable.Range(0, 3).Select(i => new TrackLocation { Sequence = i, Latitude = 57.7 + i * 0.0002,
            Longitude = 11.97, Altitude = 10, Speed = 1, GpsAccuracy = 4, TimeStampUtc = DateTime.UtcNow.AddSeconds(i) }).ToList();
        await tracks.AddLocationsToTrack(track.TrackId, 44, points);
        await tracks.StopPersonTracking(track.TrackId);
        await tracks.StartLaidTrack(track.TrackId);
        // The same list is reused for the dog track: changing TrackType before the second add
        // records those points as the dog's.
        points.ForEach(p => p.TrackType = TrackLocation.eTrackType.Dog);
        await tracks.AddLocationsToTrack(track.TrackId, 44, points);
        // The run is completed with Rex and empty or null details. Only the name and dog are set.
        await tracks.CompleteLaidTrack(track.TrackId, name, dog.DogId!.Value, new(), null, null, null, null);
        return track.TrackId;
    }

    /// <summary>
    /// Wraps a synchronous probe as a task. The class constraint means null means "not yet".
    /// </summary>
    private static async Task<T> Eventually<T>(Func<T> probe) where T : class => await Eventually(() => Task.FromResult(probe()));

    /// <summary>
    /// Up to 200 probes 50 ms apart, about 10 s plus probe time. Any non-null result, including a
    /// long? with a value, ends the wait.
    /// </summary>
    private static async Task<T> Eventually<T>(Func<Task<T>> probe)
    {
        for (var i = 0; i < 200; i++)
        {
            if (await probe() is { } value)
                return value;
            await Task.Delay(50);
        }
        throw new TimeoutException("the app did not get there");
    }
}
