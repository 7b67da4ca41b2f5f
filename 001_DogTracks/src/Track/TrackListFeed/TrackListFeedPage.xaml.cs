/*
 * Code-behind of the feed track list page. It uses the injected view model as its binding context,
 * and it ties NewTrackButton to the scrolling of TrackListCollectionView only while the page is on
 * screen.
 */
namespace DogTracks.Track.TrackListFeed
{
    public partial class TrackListFeedPage : ContentPage
    {
        public TrackListFeedPage(TrackListFeedViewModel trackListFeedViewModel)
        {
            InitializeComponent();

            BindingContext = trackListFeedViewModel;
        }

        #region Content page methods

        protected override void OnAppearing()
        {
            base.OnAppearing();

            NewTrackButton.RegisterScrollListener(TrackListCollectionView);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // This undoes the registration made in OnAppearing, so the button follows the list
            // only between appearing and disappearing.
            NewTrackButton.UnRegisterScrollListener(TrackListCollectionView);
        }

        #endregion
    }
}
