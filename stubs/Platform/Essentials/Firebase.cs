// Stand-in for Plugin.Firebase (cloud messaging) and Firebase.Analytics: a device token for this installation, analytics events kept and printed.
using Android.Content;
using Android.OS;

namespace Plugin.Firebase.CloudMessaging
{
    public partial interface IFirebaseCloudMessaging
    {
        Task<string> GetTokenAsync();
    }

    public partial class FirebaseCloudMessagingImplementation : IFirebaseCloudMessaging
    {
        /// <summary>The token belongs to the app's installation: made once, kept in the phone's data folder.</summary>
        public Task<string> GetTokenAsync()
        {
            var file = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "fcm-token");
            lock (this)
            {
                if (!File.Exists(file))
                    File.WriteAllText(file, "fcm-" + Guid.NewGuid().ToString("N"));
                return Task.FromResult(File.ReadAllText(file));
            }
        }
    }

    public static partial class CrossFirebaseCloudMessaging
    {
        public static IFirebaseCloudMessaging Current { get; } = new FirebaseCloudMessagingImplementation();
    }
}

namespace Firebase.Analytics
{
    public partial class FirebaseAnalytics
    {
        private static readonly FirebaseAnalytics Instance = new();

        /// <summary>The events logged so far: name and parameters.</summary>
        public List<(string Name, Bundle Parameters)> LoggedEvents { get; } = new();

        public static FirebaseAnalytics GetInstance(Context context) => Instance;

        public void LogEvent(string name, Bundle parameters)
        {
            lock (LoggedEvents)
                LoggedEvents.Add((name, parameters));
            Console.WriteLine($"[analytics] {name} {parameters}");
        }
    }
}
