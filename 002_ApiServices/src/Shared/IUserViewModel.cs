/*
 * Contract for the user's session state: tokens, profile, subscription end and sync flags,
 * observable through INotifyPropertyChanged. NotSignedIn, ValidSubscription and HasEvents have
 * only getters. DogListViewModel reads ValidSubscription to decide whether a refresh first syncs
 * dogs with the server.
 */
using System;
using System.ComponentModel;

namespace BrilaTix.Shared
{
    public interface IUserViewModel : INotifyPropertyChanged
    {
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
        string Id { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string Email { get; set; }
        string ImageUrl { get; set; }
        bool SignedIn { get; set; }
        bool NotSignedIn { get; }
        bool Developer { get; set; }
        DateTime SubscriptionValidUntil { get; }
        bool ValidSubscription { get; }
        int EventCount { get; set; }
        bool HasEvents { get; }
        bool SyncingDogs { get; set; }
        bool SyncingTracks { get; set; }

        void SignOut();
    }
}
