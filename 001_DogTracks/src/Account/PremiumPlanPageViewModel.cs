using CommunityToolkit.Mvvm.Input;
using BrilaTix.Services;
using DogTracks.Shared;

namespace DogTracks.Account
{
    /// <summary>
    /// View model for the Premium Plan page
    /// </summary>
    public partial class PremiumPlanPageViewModel : BasePageViewModel
    {
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;

        public PremiumPlanPageViewModel(IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
        {
            _firebaseAnalyticsService = firebaseAnalyticsService;
        }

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
            await Shell.Current.GoToAsync("..");
        }
    }
}
