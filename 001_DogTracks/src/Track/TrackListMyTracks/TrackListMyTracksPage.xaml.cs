/*
 * Shows the user's track list bound to the injected view model, and links the new-track button to
 * the list's scrolling only while the page is on screen.
 */
namespace DogTracks.Track.TrackListMyTracks
{
    public partial class TrackListMyTracksPage : ContentPage
    {
        public TrackListMyTracksPage(TrackListMyTracksViewModel trackListMyTracksViewModel)
        {
            InitializeComponent();

            BindingContext = trackListMyTracksViewModel;
        }

        #region Content page methods

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Paired with the unregister in OnDisappearing, so the button listens to the list only
            // between appearing and disappearing.
            NewTrackButton.RegisterScrollListener(TrackListCollectionView);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            NewTrackButton.UnRegisterScrollListener(TrackListCollectionView);
        }

        #endregion
    }
}
