/*
 * Page for trimming a track, bound to the injected TrimTrackViewModel.
 */
namespace DogTracks.Track.CompletedTrack;

public partial class TrimTrackPage : ContentPage
{
    public TrimTrackPage(TrimTrackViewModel trimTrackViewModel)
    {
        InitializeComponent();

        BindingContext = trimTrackViewModel;
    }
}
