/*
 * Gives the Premium Plan page the current user and three Shell navigation commands: one to the
 * subscription page, one to the login page, and one back. The same analytics service is passed to
 * the base class and also kept here.
 */
using CommunityToolkit.Mvvm.Input;
using BrilaTix.Services;
using BrilaTix.Shared;
using DogTracks.Shared;

namespace DogTracks.Account
{
    /// <summary>
    /// View model for the Premium Plan page
    /// </summary>
    public partial class PremiumPlanPageViewModel : BasePageViewModel
    {
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;

        public PremiumPlanPageViewModel(IUserViewModel userViewModel, IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
        {
            _firebaseAnalyticsService = firebaseAnalyticsService;
            User = userViewModel;
        }

        public IUserViewModel User { get; }

        /// <summary>
        /// RelayCommand generates a bindable RegisterCommand property that invokes this method.
        /// </summary>
        [RelayCommand]
        private async void Register()
        {
            await Shell.Current.GoToAsync("SubscriptionPage");
        }

        [RelayCommand]
        private async void SignIn()
        {
            await Shell.Current.GoToAsync("LoginPage");
        }

        [RelayCommand]
        private async void Cancel()
        {
            // In Shell, ".." navigates back one level in the navigation stack.
            await Shell.Current.GoToAsync("..");
        }
    }
}
