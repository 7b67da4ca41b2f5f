/*
 * Drives the summary page shown after a track is recorded. ApplyQueryAttributes reads the track id
 * and return route, LoadTrack fills NewTrackSummaryModel and prepares an optional end article, and
 * the commands remove articles or add that end article. Save validates the name, stores the name
 * and articles through TrackService, then broadcasts LaidTrackAddedMessage, navigates back and
 * switches to the laid tab. HasArticles and ShowEndArticleButton are recomputed after every change
 * to the article list.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.Messaging;
using DogTracks.Helper;
using DogTracks.Messages;
using DogTracks.Services;
using DogTracks.Shared;
using BrilaTix.DbServices.Models;
using BrilaTix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Threading.Tasks;

namespace DogTracks.Track.NewTrackSummary
{
    public partial class NewTrackSummaryViewModel : BasePageViewModel, IQueryAttributable
    {
        private readonly IMessageService _messageService;
        private readonly TrackService _trackService;
        /// <summary>
        /// Route used to leave the page after saving; set from the query and defaults to "..".
        /// </summary>
        private string _callbackPath;
        private readonly ILocalizer _localizer;
        /// <summary>
        /// Article at the end of the person track, built in LoadTrack; it stays null when the track
        /// has no last location, which keeps the end-article button hidden.
        /// </summary>
        private ArticleLocation _endArticle;

        //Managed by the source generator
        #pragma warning disable CS0169, IDE0051
        [ObservableProperty]
        private ArticleLocation selectedArticle;

        [ObservableProperty]
        public bool showBottomSheetBool;

        [ObservableProperty]
        public bool showEndArticleButton;

        [ObservableProperty]
        public bool hasArticles;
        #pragma warning restore CS0169, IDE0051

        [ObservableProperty]
        public NewTrackSummaryModel newTrackSummaryModel = new NewTrackSummaryModel();

        public NewTrackSummaryViewModel(
            TrackService trackService, IMessageService messageService,
            ILocalizer localizer, IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)

        {
            _trackService = trackService;
            _messageService = messageService;
            _localizer = localizer;
        }

        [RelayCommand]
        public async void Save()
        {
            // Loading is cleared in finally, so it also resets on the early returns after failed
            // validation or saving.
            Loading = true;
            try
            {
                if (!await ValidateFormAsync())
                {
                    return;
                }

                if (!await SaveTrackToDB())
                {
                    return;
                }

                // Runs only after the save succeeded; the message carries the track id, and the
                // tab switch is sent after navigation has finished.
                WeakReferenceMessenger.Default.Send(new LaidTrackAddedMessage(NewTrackSummaryModel.TrackId));
                await Shell.Current.GoToAsync(_callbackPath);
                WeakReferenceMessenger.Default.Send(new SwitchTabBarMessage(Tabs.Laid));
            }
            finally
            {
                Loading = false;
            }
        }
        
        [RelayCommand]
        public void SelectedArticleTapped()
        {
            if (SelectedArticle == null) return;
            ShowBottomSheetBool = true;
        }

        [RelayCommand]
        public void DeleteSelectedArticle()
        {
            this.ShowBottomSheetBool = false;
            if (this.SelectedArticle == null) return;

            // Matched by ArticleId rather than by reference, so a selected item that is a separate
            // but equal instance is still found.
            ArticleLocation articleToRemove =
                NewTrackSummaryModel.Articles.FirstOrDefault(a => a.ArticleId == SelectedArticle.ArticleId);

            if (articleToRemove == null) return;

            NewTrackSummaryModel.Articles.Remove(articleToRemove);
            TrackHelper.RecalculateDistances(NewTrackSummaryModel.Articles);
            HasArticles = NewTrackSummaryModel.Articles.Any();
            // Removing the article near the track end makes the button appear again, so the user
            // can restore it.
            ShowEndArticleButton = !TrackHasEndArticle() && _endArticle != null;
        }

        [RelayCommand]
        public void HideBottomSheet()
        {
            this.ShowBottomSheetBool = false;
        }

        [RelayCommand]
        public void AddEndArticle()
        {
            // The button is shown only while _endArticle is non-null and no end article is
            // present; hiding it here prevents a second copy being added.
            NewTrackSummaryModel.Articles.Add(_endArticle);
            TrackHelper.RecalculateDistances(NewTrackSummaryModel.Articles);
            HasArticles = NewTrackSummaryModel.Articles.Any();
            ShowEndArticleButton = false;

        }

        public async void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // trackId arrives as a string and is parsed to long below; callbackPath is URL-decoded
            // before use.
            var id = (string)query["trackId"];
            _callbackPath = query.ContainsKey("callbackPath") ? System.Web.HttpUtility.UrlDecode((string)query["callbackPath"]) : "..";
            await LoadTrack(long.Parse(id));
        }

        private async Task LoadTrack(long trackId)
        {
            var track = await _trackService.GetTrack(trackId);
            // A blank stored name is replaced with a default, so the name field starts filled and
            // validation can pass.
            if (string.IsNullOrWhiteSpace(track.Name))
            {
                track.Name = TrackHelper.GetDefaultTrackName();
            }

            NewTrackSummaryModel = new NewTrackSummaryModel
            {
                TrackId = track.TrackId,
                TrackName = track.Name,
                Distance = track.PersonTrack.Length,
                Articles = TrackHelper.ConvertFlagsToArticleLocation(track.Flags).ToObservableCollection(),
                RecordingStartedUtc = track.PersonTrack.StartTimeUtc,
                RecordingStoppedUtc = track.PersonTrack.EndTimeUtc,
                Duration = track.PersonTrack.Duration
            };

            // Reset first so an end article from a previously loaded track is not carried over.
            _endArticle = null;
            var lastLocation = track.PersonTrack.LastTrackLocation;
            if (lastLocation != null)
            {
                // The end flag is built from the last recorded location and is given the full
                // person-track length.
                var endFlag = _trackService.CreateNewFlagLocation(lastLocation, track.PersonTrack.Length);
                _endArticle = TrackHelper.ConvertFlagsToArticleLocation(new List<FlagLocation> { endFlag }).First();
            }

            HasArticles = NewTrackSummaryModel.Articles.Any();
            ShowEndArticleButton = !TrackHasEndArticle() && _endArticle != null;
        }

        private bool TrackHasEndArticle()
        {
            if (!NewTrackSummaryModel.Articles.Any())
            {
                return false;
            }

            double lastFlagDistance = NewTrackSummaryModel.Articles.Last().DistanceFromStart;

            // The last article in list order counts as an end article if it lies within 10 of the
            // total: with Distance 250 and the last article at 245, 250 − 245 = 5 < 10, so this
            // returns true and the button stays hidden.
            return NewTrackSummaryModel.Distance - lastFlagDistance < 10;
        }

        private async Task<bool> ValidateFormAsync()
        {
            // Only a blank or whitespace name fails; the user is alerted and Save stops.
            if (!string.IsNullOrWhiteSpace(NewTrackSummaryModel.TrackName)) return true;

            await _messageService.AlertAsync(
                _localizer.GetString("Track_NewTrackSummary_TrackNameMissingTitle"),
                _localizer.GetString("Track_NewTrackSummary_TrackNameMissingMessage"));
            return false;
        }

        private async Task<bool> SaveTrackToDB()
        {
            bool success = false;

            try
            {
                long currentTrackId = NewTrackSummaryModel.TrackId;
                var articleLocations = TrackHelper.ConvertToFlagLocation(NewTrackSummaryModel.Articles.ToList());
                await _trackService.CompleteNewTrack(currentTrackId, NewTrackSummaryModel.TrackName, articleLocations);
                success = true;
            }
            catch (Exception)
            {
                // Any exception from converting or saving is caught and shown as a generic error,
                // returning false so Save skips messaging and navigation.
                await _messageService.AlertAsync(_localizer.GetString("Core_ErrorTitleLabel"), _localizer.GetString("Core_ErrorMessageLabel"));
            }
            return success;
        }
    }
}
