using DogTracks;

namespace DogTracks.Track.LaidTrackSummary;

public partial class LaidTrackSummaryPage : ContentPage
{
	public LaidTrackSummaryPage(LaidTrackSummaryViewModel laidTrackSummaryViewModel)
	{
		InitializeComponent();
		BindingContext = laidTrackSummaryViewModel;
	}
}
