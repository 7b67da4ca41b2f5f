/*
 * Builds the MAUI application: it enables the Community Toolkit and maps, has CustomMap elements
 * drawn by CustomMapHandler, hooks Firebase startup into Android activity creation, and registers
 * the app's view models, pages, API clients, database services and domain services with the
 * dependency container. Shared services, API clients, database services and tab pages are
 * singletons, so one instance lives for the whole app run. Most other pages, their view models and
 * the popups are transient and are created again on each resolution. Before building, it rewrites
 * the toolbar handler's ToolbarItems mapping so that Shell toolbar updates go through the
 * toolbar's ApplyChanges step.
 */
using CommunityToolkit.Maui;
using DogTracks.Controls;
using DogTracks.Resources.Localization;
using DogTracks.Services;
using DogTracks.Shared;
using DogTracks.Track;
using DogTracks.Account;
using DogTracks.Dog;
using DogTracks.Event;
using DogTracks.Friends;
using DogTracks.Locations;
using DogTracks.Settings;
using DogTracks.Track.CompletedTrack;
using DogTracks.Track.ImportTrack;
using DogTracks.Track.LaidTrack;
using DogTracks.Track.LaidTrackSummary;
using DogTracks.Track.NewTrack;
using DogTracks.Track.NewTrackSummary;
using DogTracks.Track.TrackListFeed;
using DogTracks.Track.TrackListLaid;
using DogTracks.Track.TrackListMyTracks;
using BrilaTix.ApiServices;
using BrilaTix.DbServices;
using BrilaTix.Services;
using BrilaTix.Shared;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.LifecycleEvents;
using Newtonsoft.Json;
using Plugin.Firebase.CloudMessaging;
using Plugin.Maui.AppRating;
using System.Runtime.InteropServices;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace DogTracks;

public static class MauiProgram
{
    /// <summary>
    /// FixMauiToolBar must run before Build: it changes the static ToolbarHandler.Mapper, so the
    /// change reaches the toolbar handlers created after it.
    /// </summary>
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .UseMauiMaps()
            .RegisterFirebaseServices()
            .ConfigureMauiHandlers(handlers =>
            {
                handlers.AddHandler<CustomMap, CustomMapHandler>();
            });

        builder.Services.AddLocalization();

        // Shared
        builder.Services.AddSingleton<IUserViewModel, UserViewModel>();
        builder.Services.AddSingleton<IMessageService, MessageService>();
        builder.Services.AddSingleton<ILocalizer, Localizer>();
        builder.Services.AddSingleton<IFirebaseAnalyticsService, FirebaseAnalyticsService>();
        // Registers the library's existing default instance, so every resolution of IAppRating
        // returns AppRating.Default and the container never builds one.
        builder.Services.AddSingleton<IAppRating>(AppRating.Default);

        // Api
        builder.Services.AddSingleton<IHttpService, HttpService>();
        builder.Services.AddSingleton<AccountApiService>();
        builder.Services.AddSingleton<DogApiService>();
        builder.Services.AddSingleton<FriendApiService>();
        builder.Services.AddSingleton<TrackApiService>();
        builder.Services.AddSingleton<SocialApiService>();
        builder.Services.AddSingleton<SearchApiService>();
        builder.Services.AddSingleton<NotificationApiService>();

        // Database
        builder.Services.AddSingleton<IDogDbService, DogDbService>();
        builder.Services.AddSingleton<ITrackDbService, TrackDbService>();

        // Services
        builder.Services.AddSingleton<TrackService>();
        builder.Services.AddSingleton<DogService>();
        builder.Services.AddSingleton<SocialService>();
        builder.Services.AddSingleton<FriendService>();
        builder.Services.AddSingleton<SearchService>();
        builder.Services.AddSingleton<SubscriptionService>();
        builder.Services.AddSingleton<NotificationService>();
        builder.Services.AddSingleton<CountryService>();
        builder.Services.AddSingleton<IAccountService, AccountService>();
        builder.Services.AddSingleton<BackgroundService>();
        builder.Services.AddSingleton<BackgroundSettingsService>();
        builder.Services.AddSingleton<AudioService>();
        // Unlike the singleton services above, each consumer of LocationService gets its own
        // instance.
        builder.Services.AddTransient<LocationService>();

        // Popups and menu
        builder.Services.AddTransient<GpsAllocationPopup>();
        builder.Services.AddTransient<ReviewPopup>();
        builder.Services.AddTransient<MenuHeaderViewModel>();

        // Tabs
        builder.Services.AddSingleton<TrackListLaidPage>();
        builder.Services.AddSingleton<TrackListLaidViewModel>();
        builder.Services.AddSingleton<TrackListFeedPage>();
        builder.Services.AddSingleton<TrackListFeedViewModel>();
        builder.Services.AddSingleton<TrackListMyTracksPage>();
        builder.Services.AddSingleton<TrackListMyTracksViewModel>();

        // Pages
        builder.Services.AddTransient<LoginPage>();
        builder.Services.AddTransient<LoginPageViewModel>();
        builder.Services.AddTransient<RegisterPage>();
        builder.Services.AddTransient<RegisterPageViewModel>();
        builder.Services.AddTransient<ForgotPasswordPage>();
        builder.Services.AddTransient<ForgotPasswordPageViewModel>();
        builder.Services.AddTransient<ResetPasswordPage>();
        builder.Services.AddTransient<ResetPasswordPageViewModel>();
        builder.Services.AddTransient<SubscriptionPage>();
        builder.Services.AddTransient<SubscriptionPageViewModel>();
        builder.Services.AddTransient<PremiumPlanPage>();
        builder.Services.AddTransient<PremiumPlanPageViewModel>();
        builder.Services.AddTransient<EditProfilePage>();
        builder.Services.AddTransient<EditProfileViewModel>();
        builder.Services.AddTransient<ImportTrackPage>();
        builder.Services.AddTransient<ImportTrackViewModel>();
        builder.Services.AddTransient<NewTrackPage>();
        builder.Services.AddTransient<NewTrackViewModel>();
        builder.Services.AddTransient<NewTrackSummaryPage>();
        builder.Services.AddTransient<NewTrackSummaryViewModel>();
        builder.Services.AddTransient<LaidTrackPage>();
        builder.Services.AddTransient<LaidTrackViewModel>();
        builder.Services.AddTransient<LaidTrackSummaryPage>();
        builder.Services.AddTransient<LaidTrackSummaryViewModel>();
        builder.Services.AddTransient<CompletedTrackPage>();
        builder.Services.AddTransient<CompletedTrackViewModel>();
        builder.Services.AddTransient<TrimTrackPage>();
        builder.Services.AddTransient<TrimTrackViewModel>();
        builder.Services.AddTransient<DogListPage>();
        builder.Services.AddTransient<DogListViewModel>();
        builder.Services.AddTransient<DogEditPage>();
        builder.Services.AddTransient<DogEditViewModel>();
        builder.Services.AddTransient<SettingsPage>();
        builder.Services.AddTransient<SettingsViewModel>();
        builder.Services.AddTransient<FriendListPage>();
        builder.Services.AddTransient<FriendListViewModel>();
        builder.Services.AddTransient<EventListPage>();
        builder.Services.AddTransient<EventListViewModel>();

        FixMauiToolBar();

        return builder.Build();
    }

    /// <summary>
    /// Returns the same builder so the call can sit in the fluent chain in CreateMauiApp.
    /// </summary>
    private static MauiAppBuilder RegisterFirebaseServices(this MauiAppBuilder builder) {


        builder.ConfigureLifecycleEvents(events =>
        {
            events.AddAndroid(android =>
            {
                // Runs each time an Android activity is created, initializing Firebase with that
                // activity and the settings below.
                android.OnCreate((activity, _) =>
                    Plugin.Firebase.Bundled.Platforms.Android.CrossFirebase.Initialize(activity, CreateCrossFirebaseSettings()));
            });
        });

        // The factory reads CrossFirebaseCloudMessaging.Current at first resolution, not at
        // registration; as a singleton, that first value is kept.
        builder.Services.AddSingleton<IFirebaseCloudMessaging>(_ => CrossFirebaseCloudMessaging.Current);

        return builder;
    }

    /// <summary>
    /// The settings are positional, so each value maps to the constructor parameter in the same
    /// place; inserting or reordering one changes which option it sets.
    /// </summary>
    private static Plugin.Firebase.Bundled.Shared.CrossFirebaseSettings CreateCrossFirebaseSettings()
        => new(
            true,
            false,
            true,
            false,
            false,
            false,
            false,
            false,
            false,
            null
            );

    /// <summary>
    /// Relative and absolute strings are both accepted; a string that doesn't parse, or no current
    /// application, means nothing is sent.
    /// </summary>
    private static void HandleAppLink(string url)
    {
        if (Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out Uri uri))
        {
            Microsoft.Maui.Controls.Application.Current?.SendOnAppLinkRequestReceived(uri);
        }
    }

    private static void FixMauiToolBar()
    {
        // Shared by every run of the mapping below; it is true only while ApplyChanges is in
        // progress.
        bool fixing = false;
                
        // Wraps the ToolbarItems mapping; action is the mapping it replaces.
        PropertyMapperExtensions.ModifyMapping<IToolbar, IToolbarHandler>(ToolbarHandler.Mapper, "ToolbarItems", (handler, toolbar, action) =>
        {
            // With no current Shell there is no Shell toolbar to refresh, so the original mapping
            // runs unchanged.
            if (Shell.Current == null)
            {
                action(handler, toolbar);
                return;
            }
            if (fixing == false)
            {
                // The outer call doesn't run the original mapping itself; it calls the Shell
                // toolbar's ApplyChanges through reflection, including non-public members. If that
                // leads back into this mapping, the nested call finds fixing set and goes to the
                // else branch instead of recursing. Resetting the flag afterwards lets the next
                // outside update take this path again.
                fixing = true;

                var t = ((IToolbarElement)Shell.Current).Toolbar;
                t.GetType()
                    .GetMethod("ApplyChanges", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.FlattenHierarchy)
                        .Invoke(t, null);

                fixing = false;
            }
            else
            {
                // Nested call during ApplyChanges: runs the original mapping, if one exists.
                if (action != null)
                    action(handler, toolbar);
            }
        });
    }
}
