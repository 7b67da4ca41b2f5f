using Microsoft.Toolkit.Mvvm.Input;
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

        [ICommand]
        private async void Register()
        {
            await Shell.Current.GoToAsync("SubscriptionPage");
        }

        [ICommand]
        private async void SignIn()
        {
            await Shell.Current.GoToAsync("LoginPage");
        }

        [ICommand]
        private async void Cancel()
        {
            await Shell.Current.GoToAsync("..");
        }
    }
}
