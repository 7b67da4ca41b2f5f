/*
 * Shell window for the app: the constructor registers page routes by type name so that handlers
 * can navigate with plain strings, then subscribes the shell to tab-switch messages. On appearing
 * it picks the starting tab from the user's laid tracks and may show the ReviewAsync prompt once
 * the track count passes thresholds kept in SettingsHelper. Flyout handlers either push a
 * registered page and close the flyout, or open a localized URL in the browser and show an alert
 * if that fails. Receive moves the tab bar to the index carried by a message, on the UI thread.
 */
namespace DogTracks
{
    using BrilaTix.Services;
    using DogTracks.Shared;
    using DogTracks.Resources.Localization;
    using DogTracks.Services;
    using Microsoft.Maui.Controls;
    using DogTracks.Account;
    using DogTracks.Track.TrackListLaid;
    using DogTracks.Track.TrackListFeed;
    using DogTracks.Track.TrackListMyTracks;
    using DogTracks.Track.ImportTrack;
    using DogTracks.Track.NewTrack;
    using DogTracks.Track.NewTrackSummary;
    using DogTracks.Track.LaidTrack;
    using DogTracks.Track.LaidTrackSummary;
    using DogTracks.Track.CompletedTrack;
    using DogTracks.Dog;
    using DogTracks.Settings;
    using DogTracks.Friends;
    using CommunityToolkit.Mvvm.Messaging;
   using DogTracks.Messages;
    using DogTracks.Event;
    using BrilaTix.Helpers;

    public partial class AppShell : Shell, IRecipient<SwitchTabBarMessage>
    {
        public AppShell()
        {
            InitializeComponent();

            // REGISTER ROUTE
            // Account
            Routing.RegisterRoute(nameof(LoginPage), typeof(LoginPage));
            // Each route key is the page's class name, so GoToAsync(nameof(SomePage)) elsewhere
            // resolves only for pages registered here; an unregistered name makes navigation fail.
            Routing.RegisterRoute(nameof(RegisterPage), typeof(RegisterPage));
            Routing.RegisterRoute(nameof(ForgotPasswordPage), typeof(ForgotPasswordPage));
            Routing.RegisterRoute(nameof(ResetPasswordPage), typeof(ResetPasswordPage));
            Routing.RegisterRoute(nameof(SubscriptionPage), typeof(SubscriptionPage));
            Routing.RegisterRoute(nameof(PremiumPlanPage), typeof(PremiumPlanPage));

            // Tracks
            Routing.RegisterRoute(nameof(TrackListLaidPage), typeof(TrackListLaidPage));
            Routing.RegisterRoute(nameof(TrackListFeedPage), typeof(TrackListFeedPage));
            Routing.RegisterRoute(nameof(TrackListMyTracksPage), typeof(TrackListMyTracksPage));
            Routing.RegisterRoute(nameof(ImportTrackPage), typeof(ImportTrackPage));

            // NEW TRACK
            Routing.RegisterRoute(nameof(NewTrackPage), typeof(NewTrackPage));
            Routing.RegisterRoute(nameof(NewTrackSummaryPage), typeof(NewTrackSummaryPage));

            // LAID TRACK
            Routing.RegisterRoute(nameof(LaidTrackPage), typeof(LaidTrackPage));
            Routing.RegisterRoute(nameof(LaidTrackSummaryPage), typeof(LaidTrackSummaryPage));

            // COMPLETED TRACK
            Routing.RegisterRoute(nameof(CompletedTrackPage), typeof(CompletedTrackPage));
            Routing.RegisterRoute(nameof(TrimTrackPage), typeof(TrimTrackPage));

            // Dogs
            Routing.RegisterRoute(nameof(DogListPage), typeof(DogListPage));
            Routing.RegisterRoute(nameof(DogEditPage), typeof(DogEditPage));

            // Settings
            Routing.RegisterRoute(nameof(SettingsPage), typeof(SettingsPage));

            // Friends
            Routing.RegisterRoute(nameof(FriendListPage), typeof(FriendListPage));

            // Evenets
            Routing.RegisterRoute(nameof(EventListPage), typeof(EventListPage));

            // Account
            Routing.RegisterRoute(nameof(EditProfilePage), typeof(EditProfilePage));

            
            // RegisterAll wires up every IRecipient interface this class implements, here
            // SwitchTabBarMessage, and the weak messenger does not keep the shell alive by itself.
            WeakReferenceMessenger.Default.RegisterAll(this);
        }

        /// <summary>
        /// Runs as async void, so exceptions from the awaited service calls are not returned to any
        /// caller; the tab choice happens before the track-count check.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var trackService = ServiceProvider.GetService<TrackService>();
            // The result is only tested for emptiness, so fetching with arguments 0 and 1 is
            // enough to learn whether any laid track exists.
            var laidTracks = await trackService.GetMyLaidTracks(0, 1);

            if (!laidTracks.Any())
            {
                // With no laid tracks the last tab in the bar is selected instead of the default
                // first one.
                MainTabBar.CurrentItem = MainTabBar.Items[MainTabBar.Items.Count - 1];
            }

            // REVIEW
            var tracksCount = await trackService.GetTracksCount();
            // ShownReviewCounter stages the prompt: 0 means never shown, 1 shown once, 2 finished,
            // so at most two prompts occur; e.g. at 7 tracks the first prompt stores 7, and the
            // second waits until 12 tracks.
            if (SettingsHelper.ShownReviewCounter == 0 && tracksCount >= 5)
            {
                SettingsHelper.ShownReviewCounter = 1;
                // Storing the count at the first prompt sets the baseline that the second branch
                // adds 5 to.
                SettingsHelper.ReviewTrackCounter = tracksCount;

                var messageService = new MessageService();
                await messageService.ReviewAsync();
                return;
            }
            else if (SettingsHelper.ShownReviewCounter == 1 && tracksCount >= SettingsHelper.ReviewTrackCounter + 5)
            {
                SettingsHelper.ShownReviewCounter = 2;

                var messageService = new MessageService();
                await messageService.ReviewAsync();
                return;
            }
        }

        private async void FriendList_Clicked(object sender, EventArgs e)
        {
            // Navigation is awaited before the flyout is closed, so the new page is pushed while
            // the menu is still open.
            await Shell.Current.GoToAsync(nameof(FriendListPage));
            Shell.Current.FlyoutIsPresented = false;
        }

        private async void DogList_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync(nameof(DogListPage));
            Shell.Current.FlyoutIsPresented = false;
        }

        private async void Settings_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync(nameof(SettingsPage));
            Shell.Current.FlyoutIsPresented = false;
        }

        private async void PrivacyPolicy_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A malformed URL string makes the Uri constructor throw, and a failed browser
                // launch throws too; both fall into the same catch.
                var uri = new Uri(AppRes.LeftMenu_PrivacyPolicyUrl);
                await Browser.Default.OpenAsync(uri);
            }
            catch (Exception ex)
            {
                var messageService = new MessageService();
                // The failing URL is inserted into the localized message through string.Format, so
                // the message resource must contain a {0} placeholder.
                await messageService.AlertAsync(AppRes.LeftMenu_PrivacyPolicyErrorTitle, string.Format(AppRes.LeftMenu_PrivacyPolicyErrorMessage, AppRes.LeftMenu_PrivacyPolicyUrl), AppRes.Core_OkButton);
            }
        }

        private async void Web_Clicked(object sender, EventArgs e)
        {
            try
            {
                var uri = new Uri(AppRes.LeftMenu_WebUrl);
                await Browser.Default.OpenAsync(uri);
            }
            catch (Exception ex)
            {
                var messageService = new MessageService();
                await messageService.AlertAsync(AppRes.LeftMenu_WebErrorTitle, string.Format(AppRes.LeftMenu_WebErrorMessage, AppRes.LeftMenu_WebUrl), AppRes.Core_OkButton);
            }
        }

        private async void Faq_Clicked(object sender, EventArgs e)
        {
            try
            {
                var uri = new Uri(AppRes.LeftMenu_FaqUrl);
                await Browser.Default.OpenAsync(uri);
            }
            catch (Exception ex)
            {
                var messageService = new MessageService();
                await messageService.AlertAsync(AppRes.LeftMenu_FaqErrorTitle, string.Format(AppRes.LeftMenu_FaqErrorMessage, AppRes.LeftMenu_FaqUrl), AppRes.Core_OkButton);
            }
        }

        #region Messages
        /// <summary>
        /// Messages may arrive from any thread, so the tab change is posted to the main thread,
        /// where UI changes must happen.
        /// </summary>
        public void Receive(SwitchTabBarMessage message)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // message.Value is cast to an int and used directly as the tab index; a value
                // outside 0 to Items.Count minus 1 throws inside the posted callback.
                MainTabBar.CurrentItem = MainTabBar.Items[(int)message.Value];
            });
        }
        #endregion
    }
}
