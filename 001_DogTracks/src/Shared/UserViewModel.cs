/*
 * Holds the signed-in user's state for data binding. Most properties read and write SettingsHelper
 * directly, so their values persist outside this object, and each write is wrapped in change
 * notifications. The signed-in flag is worked out once at construction from the stored tokens. The
 * subscription expiry is decoded from a claim in the access token on every read, so the
 * AccessToken setter also notifies the two subscription properties. SignOut clears the email, the
 * sign-in flag and both tokens, while the two sync flags live only in memory.
 */
using BrilaTix.Helpers;
using BrilaTix.Shared;
using Microsoft.Maui.Devices;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace DogTracks.Shared
{
    public partial class UserViewModel : ObservableObject, IUserViewModel
    {
        /// <summary>
        /// Kept only in memory, unlike the settings-backed properties, so it starts false for every
        /// new instance.
        /// </summary>
        private bool _syncingTracks = false;
        private bool _syncingDogs = false;

        public UserViewModel()
        {
            // Writes the stored username back through the Email setter, which raises the change
            // notifications for Email.
            Email = SettingsHelper.Username;
            // Signed in only when both tokens are non-empty; assigning the field directly raises
            // no change notification during construction.
            this.signedIn = (!string.IsNullOrEmpty(this.AccessToken) && !string.IsNullOrEmpty(this.RefreshToken));
        }

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(NotSignedIn))]
        public bool signedIn;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(HasEvents))]
        public int eventCount;

        /// <summary>
        /// Has no backing field; it is refreshed through the NotifyPropertyChangedFor attribute on
        /// eventCount.
        /// </summary>
        public bool HasEvents => this.EventCount > 0;

        public bool NotSignedIn => !this.signedIn;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(FullName))]
        public string firstName;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(FullName))]
        public string lastName;

        /// <summary>
        /// With both names null the interpolation yields a single space, not an empty string.
        /// </summary>
        public string FullName => $"{this.FirstName} {this.LastName}";

        public string ImageUrl
        {
            get => SettingsHelper.ProfileImage;
            set
            {
                OnPropertyChanging();
                SettingsHelper.ProfileImage = value;
                OnPropertyChanged();
            }
        }

        public string Email
        {
            get => SettingsHelper.Username;
            set
            {
                OnPropertyChanging();
                SettingsHelper.Username = value;
                OnPropertyChanged();
            }
        }

        public string AccessToken
        {
            get => SettingsHelper.Token;
            set
            {
                OnPropertyChanging();
                // SubscriptionValidUntil and ValidSubscription are computed from the token, so
                // they must be notified here or bound views keep stale values.
                OnPropertyChanging(nameof(this.SubscriptionValidUntil));
                OnPropertyChanging(nameof(this.ValidSubscription));

                SettingsHelper.Token = value;


                OnPropertyChanged();
                OnPropertyChanged(nameof(this.SubscriptionValidUntil));
                OnPropertyChanged(nameof(this.ValidSubscription));
            }
        }

        public string RefreshToken
        {
            get => SettingsHelper.RefreshToken;
            set
            {
                OnPropertyChanging();

                SettingsHelper.RefreshToken = value;

                OnPropertyChanged();
            }
        }

        public string Id
        {
            get => SettingsHelper.OwnerId;
            set
            {
                OnPropertyChanging();

                SettingsHelper.OwnerId = value;

                OnPropertyChanged();
            }
        }

        public bool Developer
        {
            get => SettingsHelper.Developer;
            set
            {
                OnPropertyChanging();

                SettingsHelper.Developer = value;

                OnPropertyChanged();
            }
        }

        public DateTime SubscriptionValidUntil
        {
            get
            {
                // A missing token gives the fixed fallback date, which is in the past, so
                // ValidSubscription reads false.
                if (string.IsNullOrEmpty(AccessToken))
                {
                    return new DateTime(2000, 1, 1);
                }

                // Decodes the token's payload without validating its signature; a malformed token
                // makes this constructor throw.
                JwtSecurityToken token = new JwtSecurityToken(this.AccessToken);

                // Claim names are matched case-insensitively, and the first matching claim wins.
                var validSubscription = token.Claims.FirstOrDefault(x => x.Type.Equals("SubscriptionValidUntil", StringComparison.InvariantCultureIgnoreCase))?.Value;

                // Parsing uses the current culture; a claim that is missing or unparseable falls
                // back to the same date as a missing token.
                if (!string.IsNullOrEmpty(validSubscription) && DateTime.TryParse(validSubscription, out DateTime validUntil))
                {
                    return validUntil;
                }

                return new DateTime(2000, 1, 1);
            }
        }

        /// <summary>
        /// Compared against the current UTC time, so the subscription counts as valid only while
        /// its expiry is still ahead.
        /// </summary>
        public bool ValidSubscription => this.SubscriptionValidUntil > DateTime.UtcNow;

        public string Device => DeviceInfo.Name;

        /// <summary>
        /// Clearing AccessToken also notifies the subscription properties, and setting SignedIn
        /// through its generated property notifies NotSignedIn.
        /// </summary>
        public void SignOut()
        {
            Email = null;
            SignedIn = false;
            AccessToken = null;
            RefreshToken = null;
        }

        public bool SyncingTracks
        {
            get => _syncingTracks;
            set
            {
                this.OnPropertyChanging();
                _syncingTracks = value;
                this.OnPropertyChanged();
            }
        }

        public bool SyncingDogs
        {
            get => _syncingDogs;
            set
            {
                this.OnPropertyChanging();
                _syncingDogs = value;
                this.OnPropertyChanged();
            }
        }
    }
}
