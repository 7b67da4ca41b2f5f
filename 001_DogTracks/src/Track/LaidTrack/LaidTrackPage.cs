/*
 * Hosts an injected view model and intercepts Shell back navigation so the view model decides
 * whether leaving proceeds; the handler is attached on appearing and detached on disappearing.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;

namespace DogTracks.Track.LaidTrack;

public partial class LaidTrackPage : ContentPage
{
    public LaidTrackPage(LaidTrackViewModel laidTrackViewModel)
    {
        InitializeComponent();
        BindingContext = laidTrackViewModel;
    }

    protected override async void OnAppearing()
	{
		base.OnAppearing();
        await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
        Shell.Current.Navigating += Current_Navigating;
	}

	protected override void OnDisappearing()
	{
		base.OnDisappearing();
        Shell.Current.Navigating -= Current_Navigating;
        (BindingContext as IDisposable)?.Dispose();
	}

    private async void Current_Navigating(object sender, ShellNavigatingEventArgs e)
    {
        if (!e.CanCancel)
            return;

        if (e.Source == ShellNavigationSource.Push)
            return;

        e.Cancel();

        // Detached so that navigations started while awaiting the view model pass through without
        // being intercepted.
        Shell.Current.Navigating -= Current_Navigating;

        if (BindingContext is not LaidTrackViewModel laidTrackViewModel)
            return;

        laidTrackViewModel.Loading = true;

        // True keeps the page: the handler is reattached and Loading is cleared. On false, both
        // stay unchanged.
        if (await laidTrackViewModel.OnBackNavigationRequest())
        {
            Shell.Current.Navigating += Current_Navigating;
            laidTrackViewModel.Loading = false;
        }
    }
}
