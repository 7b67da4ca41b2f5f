// Stand-in for the Plugin.Firebase start-up types and Plugin.Maui.AppRating: Firebase start is recorded, a rating request goes to the phone's outbox.
using Microsoft.Maui.ApplicationModel;

namespace Plugin.Firebase.Bundled.Shared
{
    public partial class CrossFirebaseSettings
    {
        public CrossFirebaseSettings(bool isAnalyticsEnabled = false, bool isAuthEnabled = false, bool isCloudMessagingEnabled = false,
            bool isDynamicLinksEnabled = false, bool isFirestoreEnabled = false, bool isFunctionsEnabled = false,
            bool isRemoteConfigEnabled = false, bool isStorageEnabled = false, bool isCrashlyticsEnabled = false,
            string googleRequestIdToken = null)
        {
            IsAnalyticsEnabled = isAnalyticsEnabled;
            IsAuthEnabled = isAuthEnabled;
            IsCloudMessagingEnabled = isCloudMessagingEnabled;
            IsDynamicLinksEnabled = isDynamicLinksEnabled;
            IsFirestoreEnabled = isFirestoreEnabled;
            IsFunctionsEnabled = isFunctionsEnabled;
            IsRemoteConfigEnabled = isRemoteConfigEnabled;
            IsStorageEnabled = isStorageEnabled;
            IsCrashlyticsEnabled = isCrashlyticsEnabled;
            GoogleRequestIdToken = googleRequestIdToken;
        }

        public bool IsAnalyticsEnabled { get; }
        public bool IsAuthEnabled { get; }
        public bool IsCloudMessagingEnabled { get; }
        public bool IsDynamicLinksEnabled { get; }
        public bool IsFirestoreEnabled { get; }
        public bool IsFunctionsEnabled { get; }
        public bool IsRemoteConfigEnabled { get; }
        public bool IsStorageEnabled { get; }
        public bool IsCrashlyticsEnabled { get; }
        public string GoogleRequestIdToken { get; }
    }
}

namespace Plugin.Firebase.Bundled.Platforms.Android
{
    public static partial class CrossFirebase
    {
        /// <summary>The settings Firebase was started with (null until Initialize).</summary>
        public static Bundled.Shared.CrossFirebaseSettings Settings { get; private set; }

        /// <summary>
        /// Only keeps the settings and prints two of their flags; the activity is unused and no
        /// Firebase service starts, unlike Plugin.Firebase.
        /// </summary>
        public static void Initialize(global::Android.App.Activity activity, Bundled.Shared.CrossFirebaseSettings settings)
        {
            Settings = settings;
            Console.WriteLine($"[firebase] initialized (analytics: {settings.IsAnalyticsEnabled}, cloud messaging: {settings.IsCloudMessagingEnabled})");
        }
    }
}

// The app imports these two namespaces (LaidTrackPage) without using a type from them.
namespace Plugin.Firebase.Analytics
{
    public static partial class CrossFirebaseAnalytics { }
}

namespace Plugin.Firebase.Shared
{
    public static partial class CrossFirebaseShared { }
}

namespace Plugin.Maui.AppRating
{
    public interface IAppRating
    {
        Task PerformInAppRateAsync(bool isTestOrDebugMode = false);
    }

    public partial class AppRatingImplementation : IAppRating
    {
        /// <summary>
        /// Shows no review dialog as Plugin.Maui.AppRating does; the request is only recorded in
        /// the outbox, with the test flag kept as its request object.
        /// </summary>
        public Task PerformInAppRateAsync(bool isTestOrDebugMode = false)
        {
            PhoneOutbox.Hand("rating", "in-app review of the app", isTestOrDebugMode);
            return Task.CompletedTask;
        }
    }

    public static partial class AppRating
    {
        public static IAppRating Default { get; } = new AppRatingImplementation();
    }
}
