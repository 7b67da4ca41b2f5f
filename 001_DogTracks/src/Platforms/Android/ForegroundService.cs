/*
 * Android started service that keeps the app running in the foreground with an ongoing
 * notification, declared as a location service on newer Android versions. OnCreate registers the
 * notification channel first, because on Android 8 and later OnStartCommand builds its
 * notification against that channel ID. Tapping the notification reopens MainActivity, and
 * removing the app's task from recents quits the MAUI application.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using DogTracks.Resources.Localization;
using System.Runtime.CompilerServices;
using static Android.OS.PowerManager;

namespace DogTracks
{
    [Service]
    [Android.Runtime.Register("se.milalix.dogtracks.foregroundservice")]
    public class ForegroundService : Service
    {
        /// <summary>
        /// StartForeground needs a non-zero notification ID; this one identifies the ongoing
        /// notification.
        /// </summary>
        public const int NOTIFICATION_ID_FOREGROUND_SERVICE = 101;
        public const string STARTFOREGROUND_ACTION = "se.dogtracks.droid.action.startforeground";
        public const string MAIN_ACTION = "se.dogtracks.droid.action.main";

        public const string FG_CHANNEL_ID = "se.altemex.dogtracks.fgservice";
        public const string FG_CHANNEL_NAME = "GPS";

        public override void OnCreate()
        {
            Console.WriteLine("***** ForegroundService.OnCreate *****");

            base.OnCreate();

            InitNotificationChannel();
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Console.WriteLine("***** ForegroundService.OnStartCommand *****");

            var notificationIntent = new Intent(this, typeof(MainActivity));

            Android.App.PendingIntent pendingIntent;
#pragma warning disable CA1416 // Validate platform compatibility
            // From Android 12 (API 31) a PendingIntent must state its mutability, so Mutable is
            // passed there; older versions take no flags.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.S)
                pendingIntent = Android.App.PendingIntent.GetActivity(this, 0, notificationIntent, Android.App.PendingIntentFlags.Mutable);
            else
                pendingIntent = Android.App.PendingIntent.GetActivity(this, 0, notificationIntent, 0);
#pragma warning restore CA1416 // Validate platform compatibility

            try
            {
                Notification n = null;
                // Before Android 8 there are no notification channels, so the compat builder runs
                // without one; later versions must use the channel that InitNotificationChannel
                // created.
                if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O)
                {
                    n = new NotificationCompat.Builder(this.ApplicationContext)
                      .SetContentTitle(AppRes.ForegroundService_Title)
                      .SetTicker("DogTracks")
                      .SetSmallIcon(Resource.Drawable.notification_template_icon_bg)
                      .SetContentIntent(pendingIntent)
                      .SetOngoing(true)
                      .Build();
                }
                else
                {
                    n = new Notification.Builder(this.ApplicationContext, FG_CHANNEL_ID)
                      .SetContentTitle(AppRes.ForegroundService_Title)
                      .SetTicker("DogTracks")
                      .SetSmallIcon(Resource.Drawable.notification_template_icon_bg)
                      .SetContentIntent(pendingIntent)
                      .SetOngoing(true)
                      .Build();
                }
                // From Android 10 the foreground service type is passed as well, declaring
                // location use; earlier versions take only the ID and notification.
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    StartForeground(NOTIFICATION_ID_FOREGROUND_SERVICE, n, Android.Content.PM.ForegroundService.TypeLocation);
                else
                    StartForeground(NOTIFICATION_ID_FOREGROUND_SERVICE, n);
            }
            catch (Exception ex)
            {
                var s = ex.Message;
            }


            // Sticky asks the system to recreate the service if it is killed.
            return StartCommandResult.Sticky;
        }

        void InitNotificationChannel()
        {
            // Channels exist only from Android 8, so earlier versions skip creation.
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;

            NotificationChannel chan = new NotificationChannel(
                FG_CHANNEL_ID,
                FG_CHANNEL_NAME,
                NotificationImportance.Default);

            chan.EnableVibration(true);
            chan.LockscreenVisibility = NotificationVisibility.Public;

            NotificationManager manager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            manager.CreateNotificationChannel(chan);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Swiping the app away from recent tasks quits the whole MAUI application.
        /// </summary>
        public override void OnTaskRemoved(Intent rootIntent)
        {
            Microsoft.Maui.Controls.Application.Current.Quit();
        }

        /// <summary>
        /// Returning null makes the service start-only; clients can't bind to it.
        /// </summary>
        public override Android.OS.IBinder OnBind(Intent intent)
        {
            return null;
        }
    }
}
