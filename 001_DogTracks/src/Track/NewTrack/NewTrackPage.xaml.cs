namespace DogTracks.Track.NewTrack;

public partial class NewTrackPage : ContentPage
{
    public NewTrackPage(NewTrackViewModel newTrackViewModel)
    {
        InitializeComponent();

        BindingContext = newTrackViewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        var locationPermissionStatus = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

        // Detached in OnDisappearing, so each appearance attaches one handler.
        Shell.Current.Navigating += Current_Navigating;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        Shell.Current.Navigating -= Current_Navigating;
        (BindingContext as IDisposable)?.Dispose();
    }

    private async void Current_Navigating(object? sender, ShellNavigatingEventArgs e)
    {
        // If we can't cancel the navigation, we will need to let it happen
        if (!e.CanCancel)
            return;

        // Pushing another page is always allowed
        if (e.Source is ShellNavigationSource.Push)
            return;

        // Cancel before the first await, because the navigation carries on once this handler
        // yields.
        e.Cancel();
        
        // Make sure we can't recurse this event
        Shell.Current.Navigating -= Current_Navigating;

        // Set the loading for the view
        if (BindingContext is not NewTrackViewModel viewModel)
            return;

        viewModel.Loading = true;

        var result = await viewModel.OnBackNavigationRequest();
        // Only a true result re-attaches the handler and clears Loading; otherwise both stay as
        // set, so the next navigation is not cancelled.
        if (result)
        {
            Shell.Current.Navigating += Current_Navigating;
            viewModel.Loading = false;
        }
    }
}
