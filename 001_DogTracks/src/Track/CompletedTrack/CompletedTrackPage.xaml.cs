/*
 * Shows a completed track through the view model passed to the constructor, requests
 * location-while-in-use permission on each appearance, and disposes the view model on
 * disappearance. ToggleMap switches to and from a full-screen map by animating header and map
 * heights together, with _isHidded tracking the current state.
 */
using System;

namespace DogTracks.Track.CompletedTrack;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CompletedTrackPage : ContentPage
{
    private double _headerHeight;
    private bool _isHidded = false;

    public CompletedTrackPage(CompletedTrackViewModel completedTrackViewModel)
	{
		InitializeComponent();
        BindingContext = completedTrackViewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        ((IDisposable)BindingContext).Dispose();
    }

    private void ToggleMap(object sender, EventArgs e)
    {

        if (_isHidded)
        {
            Header.Animate("Expand", new Animation(x => Header.HeightRequest = x, 0, _headerHeight, Easing.SinOut), length: 500);
            Map.Animate("Expand", new Animation(x => Map.HeightRequest = x, Height, 400, Easing.SinOut), length: 500);
        }
        else
        {
            // The header height is saved before collapsing so expanding can restore it; _isHidded
            // starts false, so this always runs before any expand.
            _headerHeight = Header.Height;
            Header.Animate("Expand", new Animation(x => Header.HeightRequest = x, _headerHeight, 0, Easing.SinOut), length: 500);
            Map.Animate("Expand", new Animation(x => Map.HeightRequest = x, 400, Height, Easing.SinOut), length: 500);
        }

        _isHidded = !_isHidded;

        CloseFullScreenButton.IsVisible = _isHidded;

        // Scrolls to the top, keeping the horizontal offset, so the resized map is in view.
        ScrollContaier.ScrollToAsync(ScrollContaier.ScrollX, 0, true);
    }
}
