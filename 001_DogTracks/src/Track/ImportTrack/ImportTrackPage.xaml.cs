/*
 * Page whose XAML bindings read from the view model passed to its constructor.
 */
namespace DogTracks.Track.ImportTrack;

public partial class ImportTrackPage : ContentPage
{
    public ImportTrackPage(ImportTrackViewModel viewModel)
    {
        this.BindingContext = viewModel;
        InitializeComponent();
    }
}
