namespace DogTracks.Track.CompletedTrack;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CompletedTrackPage : ContentPage
{
}
