using DogTracks;

namespace DogTracks.Track.LaidTrackSummary;

[XamlFilePath("Track\\LaidTrackSummary\\LaidTrackSummaryPage.xaml")]
public partial class LaidTrackSummaryPage : ContentPage
{
	public LaidTrackSummaryPage(LaidTrackSummaryViewModel laidTrackSummaryViewModel)
	{
		InitializeComponent();
		BindingContext = laidTrackSummaryViewModel;
	}
}
