using CommunityToolkit.Maui;
using DogTracks.Application.Service;
using DogTracks.Controls;
using DogTracks.Resources1.Localization;
using DogTracks.Services;
using DogTracks.Services.Api;
using DogTracks.Shared;
using DogTracks.Track;
using BrilaTix.Services;
using BrilaTix.Services.ApiService;
using BrilaTix.Shared;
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
    private static MauiAppBuilder RegisterFirebaseServices(this MauiAppBuilder builder) {


        builder.ConfigureLifecycleEvents(events =>
        {
            events.AddAndroid(android =>
            {
                android.OnCreate((activity, _) =>
                    Plugin.Firebase.Bundled.Platforms.Android.CrossFirebase.Initialize(activity, CreateCrossFirebaseSettings()));
            });
        });

        builder.Services.AddSingleton<IFirebaseCloudMessaging>(_ => CrossFirebaseCloudMessaging.Current);

        return builder;
    }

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

    private static void HandleAppLink(string url)
    {
        if (Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out Uri uri))
        {
            Microsoft.Maui.Controls.Application.Current?.SendOnAppLinkRequestReceived(uri);
        }
    }

    private static void FixMauiToolBar()
    {
        bool fixing = false;
                
        PropertyMapperExtensions.ModifyMapping<IToolbar, IToolbarHandler>(ToolbarHandler.Mapper, "ToolbarItems", (handler, toolbar, action) =>
        {
            if (Shell.Current == null)
            {
                action(handler, toolbar);
                return;
            }
            if (fixing == false)
            {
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
                if (action != null)
                    action(handler, toolbar);
            }
        });
    }
}
