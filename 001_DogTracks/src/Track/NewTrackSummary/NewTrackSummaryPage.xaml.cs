/*
 * Page for a new track's summary; its injected view model becomes the binding context.
 */
namespace DogTracks.Track.NewTrackSummary;

public partial class NewTrackSummaryPage : ContentPage
{
    public NewTrackSummaryPage(NewTrackSummaryViewModel newTrackSummaryViewModel)
    {
        InitializeComponent();

        BindingContext = newTrackSummaryViewModel;
    }
}
