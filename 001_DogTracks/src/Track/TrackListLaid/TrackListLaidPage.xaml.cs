/*
 * Code-behind of the laid track list page. It uses the injected view model as its binding context,
 * and it ties NewTrackButton to the scrolling of TrackListCollectionView only while the page is on
 * screen.
 */
namespace DogTracks.Track.TrackListLaid
{
    public partial class TrackListLaidPage : ContentPage
    {
        public TrackListLaidPage(TrackListLaidViewModel trackListLaidViewModel)
        {
            InitializeComponent();

            BindingContext = trackListLaidViewModel;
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
