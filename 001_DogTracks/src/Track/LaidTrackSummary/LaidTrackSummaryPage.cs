/*
 * Shows the laid-track summary page and binds it to the view model it is given.
 */
using DogTracks;

namespace DogTracks.Track.LaidTrackSummary;

public partial class LaidTrackSummaryPage : ContentPage
{
	public LaidTrackSummaryPage(LaidTrackSummaryViewModel laidTrackSummaryViewModel)
	{
		InitializeComponent();
		// ArticleList exists only after InitializeComponent; the lambda runs each time an item
		// view is created.
		ArticleList.ItemTemplate = new DataTemplate(() => new ArticleLocationTemplate().LoadDataTemplate());
		BindingContext = laidTrackSummaryViewModel;
	}
}
