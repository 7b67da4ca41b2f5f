using Android.Content;
using Android.Runtime;
using BrilaTix.Services;
using DogTracks.Shared;
using DogTracks.Track.TrackListLaid;
using DogTracks.Track.TrackListMyTracks;
using Microsoft.Extensions.DependencyInjection;
using static DogTracks.Tests.CoreSetup;

// The app is one process with static state (Application.Current, MauiApplication.Current, the data folder): tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DogTracks.Tests;

public class AppStartTests
{
    // The start as Android does it: MainApplication (→ MauiProgram.CreateMauiApp), then MainActivity with the launch intent
    [Fact]
    public async Task App_starts_on_the_shell_with_the_tab_its_laid_tracks_decide()
    {
        // The handle constructor Android uses, with no Java object behind it.
        var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        // This must come before OnCreate, which replaces Application.Current, so the wait still
        // finds the earlier test's app and its user.
        CoreSetup.AwaitEarlierApp();
        application.OnCreate();
        new MainActivity { Intent = new Intent(Intent.ActionMain) }.Create();
        Microsoft.Maui.Controls.Application.Current.SendStart();

        var shell = Assert.IsType<AppShell>(Microsoft.Maui.Controls.Application.Current.MainPage);
        // The shell has three tabs; My tracks is the last (index 2).
        Assert.Equal(3, shell.CurrentItem.Items.Count);

        // AppShell.OnAppearing: My tracks (the last tab) when there is no laid track, else Laid tracks stays
        var laidTracks = await application.Services.GetRequiredService<TrackService>().GetMyLaidTracks(0, 1);
        // A page of one is enough to tell whether any laid track exists.
        var expected = laidTracks.Any() ? typeof(TrackListLaidPage) : typeof(TrackListMyTracksPage);
        var page = await Eventually(() => shell.CurrentPage?.GetType() == expected ? shell.CurrentPage : null);

        // the page is bound to its view model, whose startup command (Appearing) ran
        var viewModel = Assert.IsAssignableFrom<BasePageViewModel>(page.BindingContext);
        // Both conditions are needed: the command must have succeeded and the view model must have
        // stopped loading.
        await Eventually(() => viewModel.StartupCommand.ExecutionTask is { IsCompletedSuccessfully: true } && !viewModel.Loading ? viewModel : null);
    }
}
