/*
 * Runs the login page: it signs a user in with the bound email and password, or confirms an
 * account from ConfirmEmail and ConfirmToken values that Shell navigation passes in. Both paths
 * first compare the email with the last stored login name. When it differs and some local tracks
 * lack a web id, the user is asked before tracks belonging to other owners are purged. On success,
 * the current user becomes the track owner, a missing subscription is fetched, and the page pops
 * to root. On failure, the flags of the error response pick which alert to show.
 */
using BrilaTix.Shared;
using BrilaTix.DbServices.Models;
using Microsoft.Maui.Controls;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Threading.Tasks;
using BrilaTix.Helpers;
using DogTracks.Messages;
using BrilaTix.Services;
using DogTracks.Services;
using CommunityToolkit.Mvvm.Messaging;
using System.Linq;
using DogTracks.Shared;
using DogTracks.Platforms;
using DogTracks.Helper;
using DogTracks.Resources.Localization;
using System.Diagnostics.CodeAnalysis;
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.Enums;

namespace DogTracks.Account
{
    public partial class LoginPageViewModel : BasePageViewModel, IQueryAttributable
    {
        private readonly IAccountService _accountService;
        private readonly IMessageService _messageService;
        private readonly ILocalizer _localizer;
        private readonly SubscriptionService _subscriptionService;
        private readonly TrackService _trackService;
        private readonly DogService _dogService;
        private readonly BackgroundService _backgroundService;
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        /// <summary>
        /// Set by ApplyQueryAttributes and cleared right after the confirm call, so a repeated Init
        /// does nothing.
        /// </summary>
        private string _confirmEmail;
        private string _confirmToken;


        public LoginPageViewModel(IUserViewModel model, IAccountService accountService, IMessageService messageService, ILocalizer localizer, 
            SubscriptionService subscriptionService, TrackService trackService, DogService dogService, BackgroundService backgroundService, IFirebaseAnalyticsService firebaseAnalyticsService)
            : base(firebaseAnalyticsService)
        {
            this._accountService = accountService;
            this._messageService = messageService;
            this._localizer = localizer;
            this._subscriptionService = subscriptionService;
            this._trackService = trackService;
            this._dogService = dogService;
            this._backgroundService = backgroundService;
            this._firebaseAnalyticsService = firebaseAnalyticsService;
            User = model;
        }

        public IUserViewModel User { get; }

        protected override async Task Init()
        {
            // Both values are needed; with either one missing, Init leaves the page as a plain
            // login form.
            if (string.IsNullOrEmpty(_confirmEmail) || string.IsNullOrEmpty(_confirmToken))
            {
                return;
            }

            Loading = true;
            try
            {
                // For the same user as the last login, the account is confirmed and signed in
                // without purging anything.
                if (!IsANewSignIn(_confirmEmail))
                {
                    await ConfirmAccountAsync(false);
                }
                else
                {
                    // A track with no WebTrackId has never reached the server, so it would be lost
                    // by the purge that follows a sign-in by a different user.
                    List<BrilaTix.DbServices.Models.Track> unsyncedTracks = (await _trackService.GetAllLocalTracks(true)).Where(t => !t.WebTrackId.HasValue).ToList();

                    if (unsyncedTracks.Count == 0)
                    {
                        await ConfirmAccountAsync(true);
                    }
                    else
                    {
                        // The count fills the message, for example 3 unsynced tracks gives a
                        // message quoting 3; the answer decides whether confirmation also signs
                        // in.
                        bool result = await _messageService.ConfirmAsync(AppRes.Account_Login_UnsyncedTracksTitle, string.Format(AppRes.Account_Login_UnsyncedTracksMessage, unsyncedTracks.Count), null, null);

                        // If the user declines, signIn is false, so the account is confirmed but
                        // nobody is signed in and no track is purged.
                        await ConfirmAccountAsync(true, result);
                    }
                }
            }
            finally
            {
                Loading = false;
            }
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // The keys must match the query parameter names used when navigating here; Init reads
            // the two fields afterwards.
            DictionaryHelper.TryGetValue(query, "ConfirmEmail", out _confirmEmail);
            DictionaryHelper.TryGetValue(query, "ConfirmToken", out _confirmToken);
        }

        /// <summary>
        /// The toolkit generates the bindable Email and Password properties from these fields, and
        /// SignIn reads them.
        /// </summary>
        [ObservableProperty]
        public string email;

        [ObservableProperty]
        public string password;

        [RelayCommand]
        public async Task SignIn()
        {
            KeyboardHelper.HideKeyboard();

            Loading = true;

            try
            {
                if (!IsANewSignIn(Email))
                {
                    await SignInAsync(false);
                }
                else
                {
                    // Is there any local tracks that has not been sync to Server ?
                    List<BrilaTix.DbServices.Models.Track> unsyncedTracks = (await _trackService.GetAllLocalTracks(true)).Where(t => !t.WebTrackId.HasValue).ToList();
                    if (unsyncedTracks.Count == 0)
                    {
                        await SignInAsync(true);
                    }
                    else
                    {
                        // Declining returns before any service call; the finally block still
                        // clears Loading.
                        if (!await _messageService.ConfirmAsync(AppRes.Account_Login_UnsyncedTracksTitle, string.Format(AppRes.Account_Login_UnsyncedTracksMessage, unsyncedTracks.Count), null, null))
                        {
                            return;
                        }

                        await SignInAsync(true);
                    }
                }
            }
            finally
            {
                Loading = false;
            }
        }

        private async Task SignInAsync(bool purgeOthersTracks)
        {
            // The error response is passed on as is and is read only when success is false.
            var (success, signInErrorResponse) = await _accountService.SignIn(Email, Password);

            if (success)
            {
                // Ownership changes only after a successful sign-in and before HandleSignIn
                // navigates away.
                await SetTrackOwner(purgeOthersTracks);
            }

            await HandleSignIn(success, false, signInErrorResponse);
        }

        private async Task ConfirmAccountAsync(bool purgeOthersTracks, bool signIn = true)
        {
            // With signIn true, the service confirms and also signs in; with false, it only
            // confirms.
            var (success, signInErrorResponse) = await _accountService.ConfirmAccount(_confirmEmail, _confirmToken, signIn);

            // The web site confirm email call the app before closing the browser.
            // To avoid confirming the email a second time, we clean the vars.
            _confirmEmail = null;
            _confirmToken = null;

            // A confirm-only call ends here with no owner change, no alert and no navigation;
            // Init's finally resets Loading.
            if (!signIn)
            {
                return;
            }

            if (success)
            {
                await SetTrackOwner(purgeOthersTracks);
            }

            await HandleSignIn(success, true, signInErrorResponse);
        }

        private bool IsANewSignIn(string username)
        {
            var lastLogin = SettingsHelper.LastLoginName;

            // A non-null username against a null last login compares unequal, so a first-ever
            // login counts as new; zero means the same name ignoring case.
            return string.Compare(username, lastLogin, StringComparison.OrdinalIgnoreCase) != 0;
        }

        private async Task SetTrackOwner(bool purgeOthersTracks)
        {
            // Read after the account service has reported success, so the id belongs to the user
            // who just signed in.
            var ownerId = User.Id;

            if (purgeOthersTracks)
            {
                // Store locally tracks tagged with the new owner. All other tracks are deleted.
                await _trackService.PurgeOthersOnlineTracks(ownerId);

                // We do not know who is the owner of the dogs.
                // Solution: Delete any synced dog locally. Next time user enters app, it will first get latest synced dogs.
                await _dogService.PurgeLocalSyncedDogs();

                // Must force track reloading
                WeakReferenceMessenger.Default.Send(new TracksUpdatedMessage(true));

                // Must sync with API
                _backgroundService.TriggerMidFrequentlyWork();
            }

            // Runs on both paths; when purging, it runs after the other owners' tracks and the
            // synced dogs are gone.
            await _trackService.SetTrackOwner(ownerId);
        }

        [RelayCommand]
        public async Task Register()
        {
            // Registration starts on the subscription page route, not on a separate account form.
            await Shell.Current.GoToAsync("SubscriptionPage");
        }

        [RelayCommand]
        public async Task ForgotPassword()
        {
            await Shell.Current.GoToAsync("ForgotPasswordPage");
        }

        /// <summary>
        /// register is true only on the confirmation path and adds the account-verified alert
        /// before leaving the page.
        /// </summary>
        private async Task HandleSignIn(bool success, bool register, [NotNull] SignInErrorResponse signInErrorResponse)
        {
            if (success)
            {
                try
                {
                    // Make sure we have the user's active subscription stored locally
                    if (!User.ValidSubscription)
                    {
                        // An empty subscription id means there is no active subscription, and
                        // nothing is refreshed.
                        var (activeSubscriptionId, activeCustomerId) = await _subscriptionService.GetActiveSubscriptions();

                        if (!string.IsNullOrEmpty(activeSubscriptionId))
                        {
                            // We need _settings.ValidSubscription to be calculated
                            await _accountService.RefreshSubscription(activeSubscriptionId, activeCustomerId);
                        }
                    }

                    // Shown only after an email confirmation, so a plain sign-in does not see the
                    // verified message.
                    if (register)
                    {
                        await _messageService.AlertAsync(_localizer.GetString(nameof(AppRes.Account_Login_AccountVerifiedTitle)), _localizer.GetString(nameof(AppRes.Account_Login_AccountVerifiedMessage)), _localizer.GetString(nameof(AppRes.Core_CloseButton)));
                    }

                    // A successful sign-in resets the counter stored in settings to zero.
                    SettingsHelper.NotSignedInCounter = 0;
                    _firebaseAnalyticsService.Log(EventName.SignIn, ParamName.State, "success");

                    // Pops every page without animation, so the user lands on the root page after
                    // login.
                    await Shell.Current.Navigation.PopToRootAsync(false);
                    return;
                }
                catch (Exception ex)
                {
                    // Any exception from the subscription lookup, the alert or the navigation ends
                    // in the generic error alert, and no failure event is logged.
                    Console.WriteLine(ex);
                    await _messageService.AlertAsync(_localizer.GetString(nameof(AppRes.Core_ErrorTitleLabel)), _localizer.GetString(nameof(AppRes.Core_ErrorMessageLabel)), _localizer.GetString(nameof(AppRes.Core_CloseButton)));
                    return;
                }
                finally
                {
                    // Clears Loading on every exit from the success branch, including the early
                    // returns.
                    Loading = false;
                }
            }

            // Reached only when success is false.
            _firebaseAnalyticsService.Log(EventName.SignIn, ParamName.State, "failure");

            Loading = false;

            // The flags are checked in order and the first true one wins; an internal error sets
            // Error instead of showing an alert.
            if (signInErrorResponse.InternalError)
            {
                Error = true;
            }
            else if (signInErrorResponse.WrongCredentials)
            {
                await _messageService.AlertAsync(_localizer.GetString(nameof(AppRes.Account_Login_WrongCredentialsTitle)), _localizer.GetString(nameof(AppRes.Account_Login_WrongCredentialsMessage)), _localizer.GetString(nameof(AppRes.Core_CloseButton)));
            }
            else if (signInErrorResponse.Banned)
            {
                await _messageService.AlertAsync(_localizer.GetString(nameof(AppRes.Account_Login_AccountBannedTitle)), _localizer.GetString(nameof(AppRes.Account_Login_AccountBannedMessage)), _localizer.GetString(nameof(AppRes.Core_CloseButton)));
            }
            else if (signInErrorResponse.EmailNotConfirmed)
            {
                await _messageService.AlertAsync(_localizer.GetString(nameof(AppRes.Account_Login_EmailNotConfirmedTitle)), _localizer.GetString(nameof(AppRes.Account_Login_EmailNotConfirmedMessage)), _localizer.GetString(nameof(AppRes.Core_CloseButton)));
            }
            else if (signInErrorResponse.EmailAlreadyConfirmed)
            {
                await _messageService.AlertAsync(_localizer.GetString(nameof(AppRes.Account_Login_EmailAlreadyConfirmedTitle)), _localizer.GetString(nameof(AppRes.Account_Login_EmailAlreadyConfirmedMessage)), _localizer.GetString(nameof(AppRes.Core_CloseButton)));
            }
            else
            {
                // Reached when no flag is set, for example on a failure the service did not
                // classify.
                await _messageService.AlertAsync(_localizer.GetString(nameof(AppRes.Core_ErrorTitleLabel)), _localizer.GetString(nameof(AppRes.Core_ErrorMessageLabel)), _localizer.GetString(nameof(AppRes.Core_CloseButton)));
            }
        }
    }
}
