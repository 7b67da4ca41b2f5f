using BrilaTix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DogTracks.Shared
{
    /// <summary>
    /// Base of the page view models: the page's Appearing runs the StartupCommand,
    /// which runs Init every time and InitOnce the first time.
    /// </summary>
    public partial class BasePageViewModel : ObservableObject
    {
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;

        /// <summary>
        /// Set only after InitOnce completes, so a throwing InitOnce runs again on the next
        /// appearance.
        /// </summary>
        protected bool initRan;

        [ObservableProperty]
        public bool loading;

        [ObservableProperty]
        public bool error;

        public BasePageViewModel(IFirebaseAnalyticsService firebaseAnalyticsService)
        {
            _firebaseAnalyticsService = firebaseAnalyticsService;
        }

        [RelayCommand]
        async Task Startup()
        {
            _firebaseAnalyticsService.LogScreenView(GetType().Name);

            // Init runs before InitOnce, so on first appearance InitOnce can use whatever Init set
            // up.
            await Init();

            if (!initRan)
            {
                await InitOnce();
                initRan = true;
            }
        }

        protected virtual Task Init() => Task.CompletedTask;

        protected virtual Task InitOnce() => Task.CompletedTask;
    }
}
