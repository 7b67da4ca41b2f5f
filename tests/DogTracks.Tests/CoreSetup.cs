using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using BrilaTix.ApiServices;
using BrilaTix.DbServices;
using BrilaTix.Services;
using BrilaTix.Shared;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Storage;

namespace DogTracks.Tests;

// The core library's services as the app joins them, on a temp data folder (one per test run)
public static class CoreSetup
{
    /// <summary>
    /// Runs once, when the test assembly loads, before any test touches FileSystem.
    /// </summary>
    [ModuleInitializer]
    internal static void UseTempDataFolder()
    {
        // A new folder per run keeps earlier runs' databases out.
        FileSystem.AppDataDirectory = Path.Combine(Path.GetTempPath(), "dogtracks-tests-" + Guid.NewGuid().ToString("N"));
        // as on the phone, MyDocuments (ImageHelper's local images) is the app's own folder
        Environment.SetEnvironmentVariable("HOME", FileSystem.AppDataDirectory);
        // The Documents folder is created up front so image writes there find it.
        Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, "Documents"));
        // a phone's culture is a user culture that the code may change (DbServiceBase.ConvertLocalTimeToUTC does)
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
    }

    /// <summary>
    /// Built on the first Get. Its singletons, the database included, are shared by every test.
    /// </summary>
    private static readonly Lazy<IServiceProvider> Provider = new(() =>
    {
        var services = new ServiceCollection()
            .AddSingleton<IUserViewModel, CoreTestUser>()
            .AddSingleton(_ => new SubscriptionService(null))
            .AddSingleton<IHttpService, HttpService>()
            .AddSingleton<TrackApiService>()
            .AddSingleton<DogApiService>()
            .AddSingleton<IDogDbService, DogDbService>()
            .AddSingleton<ITrackDbService, TrackDbService>()
            .AddSingleton<DogService>()
            .AddSingleton<TrackService>()
            .BuildServiceProvider();
        _ = new CoreTestApp(services); // DbServiceBase reaches the container through MauiApplication.Current
        // the app's first DB service is the track one (BackgroundService -> TrackService): a first DogDbService would wait
        // on its own creation in DbServiceBase.ConvertDogImages
        services.GetRequiredService<ITrackDbService>();
        return services;
    });

    public static T Get<T>() => Provider.Value.GetRequiredService<T>();

    // The phone's one backend: the stand-in, started in-process on a free loopback port
    public static readonly Lazy<(DogTracksApi.Store Store, string Url)> Backend = new(() =>
    {
        var app = DogTracksApi.Program.Start();
        // The trailing slash makes the URL usable as a base for relative API paths.
        return (app.Services.GetRequiredService<DogTracksApi.Store>(), app.Urls.First() + "/");
    });

    // Waits while the app works on its own threads: the probe's first value that is neither null nor false
    public static async Task<T> Eventually<T>(Func<T> probe)
    {
        // At most 400 tries, 25 ms apart: about 10 s before the timeout.
        for (var i = 0; i < 400; i++, await Task.Delay(25))
            try { if (probe() is { } value && !Equals(value, false)) return value; }
            catch (InvalidOperationException) { } // the app changed a list while it was read: read it again
        throw new TimeoutException("the app did not get there");
    }

    // The app an earlier test started may still be syncing (on a phone that process would be gone): a new start waits for it,
    // or its next call would sign the new user out (the tokens are shared settings) and hold the shared database
    public static void AwaitEarlierApp()
    {
        var user = Microsoft.Maui.Controls.Application.Current?.Services?.GetService<IUserViewModel>();
        // With no earlier app the user is null and the wait ends at once. After 15 s it goes on
        // regardless.
        SpinWait.SpinUntil(() => user is not { SyncingTracks: true } and not { SyncingDogs: true }, TimeSpan.FromSeconds(15));
    }

    private class CoreTestApp : MauiApplication
    {
        /// <summary>
        /// MauiApplication.Current.Services then resolves from this container.
        /// </summary>
        public CoreTestApp(IServiceProvider services) => Services = services;
        protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => null;
    }
}

// A signed-out user (the app's UserViewModel lives in the app)
public class CoreTestUser : IUserViewModel
{
    public event PropertyChangedEventHandler PropertyChanged;
    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
    public string Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string ImageUrl { get; set; }
    public bool SignedIn { get; set; }
    public bool NotSignedIn => !SignedIn;
    public bool Developer { get; set; }
    /// <summary>
    /// Never a valid subscription; SignOut only clears SignedIn.
    /// </summary>
    public DateTime SubscriptionValidUntil => DateTime.MinValue;
    public bool ValidSubscription => false;
    public int EventCount { get; set; }
    public bool HasEvents => EventCount > 0;
    public bool SyncingDogs { get; set; }
    public bool SyncingTracks { get; set; }
    public void SignOut() => SignedIn = false;
}
