// Stand-in for Android.App/Content/OS/Net/Runtime, AndroidX.Core and Java.Lang.Object: activities, the app, services, intents, notifications, system services.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui.ApplicationModel;

namespace Java.Lang
{
    public partial class Object : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            IsDisposed = true;
        }

        protected virtual void Dispose(bool disposing) { }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) => Name = name;
        public string Name { get; }
    }
}

namespace Android
{
    public static partial class Manifest
    {
        public static partial class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33, UpsideDownCake = 34 }

    public static partial class Build
    {
        public static partial class VERSION
        {
            /// <summary>The phone's Android version (Android 14; settable by the host).</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.UpsideDownCake;
        }
    }

    public interface IBinder { }

    public partial class Binder : Java.Lang.Object, IBinder { }

    public partial class PowerManager : Java.Lang.Object
    {
        /// <summary>The phone's battery setting for the app: true when the user let it skip battery optimisation.</summary>
        public static bool IgnoringBatteryOptimizations { get; set; } = true;

        /// <summary>
        /// Answers true only for the app's own package, and then only when the static switch is on;
        /// any other package name gives false, whereas Android reports the actual setting for the
        /// named package.
        /// </summary>
        public bool IsIgnoringBatteryOptimizations(string packageName) =>
            packageName == AppInfo.Current.PackageName && IgnoringBatteryOptimizations;
    }
}

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text) => _text = text;

        public static Uri Parse(string uriString) => new(uriString);

        public string Scheme => _text.IndexOf(':') is var i and > 0 && !_text[..i].Contains('/') ? _text[..i] : null;

        public string Path => System.Uri.TryCreate(_text, UriKind.Absolute, out var uri) ? System.Uri.UnescapeDataString(uri.AbsolutePath) : null;

        public override string ToString() => _text;
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800, Density = 0x1000 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ForegroundService { TypeLocation = 8 }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, NewTask = 0x10000000, SingleTop = 0x20000000 }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException() { }
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public partial class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className) => (PackageName, ClassName) = (packageName, className);
        public string PackageName { get; }
        public string ClassName { get; }
    }

    public partial class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string InputMethodService = "input_method";

        /// <summary>The phone's system services, one of each for the whole process.</summary>
        private static readonly Dictionary<string, Java.Lang.Object> SystemServices = new()
        {
            [LocationService] = new Android.Locations.LocationManager(),
            [NotificationService] = new NotificationManager(),
            [PowerService] = new PowerManager(),
            [InputMethodService] = new Android.Views.InputMethods.InputMethodManager()
        };

        private static readonly ContentResolver Resolver = new();

        public Context() { }

        public virtual Java.Lang.Object GetSystemService(string name) => SystemServices.GetValueOrDefault(name);

        public string PackageName => AppInfo.Current.PackageName;

        public Context ApplicationContext => Application.Context;

        public ContentResolver ContentResolver => Resolver;

        /// <summary>Another app's screen: handed to the phone (kept in the outbox).</summary>
        public virtual void StartActivity(Intent intent) => PhoneOutbox.Hand("activity", intent.ToString(), intent);

        /// <summary>Creates the service class the intent names (once) and starts it: OnCreate, then OnStartCommand.</summary>
        public ComponentName StartForegroundService(Intent service) => Service.Start(service);

        /// <summary>Stops the running service the intent names: its notification goes, OnDestroy runs.</summary>
        public bool StopService(Intent service) => Service.Stop(service);
    }

    /// <summary>Opens the phone's documents: file URIs directly, content URIs through <see cref="Documents"/>.</summary>
    public partial class ContentResolver
    {
        /// <summary>Host hook: content:// URI → file on this machine (what a provider app would serve).</summary>
        public static Dictionary<string, string> Documents { get; } = new();

        public Stream OpenInputStream(Android.Net.Uri uri) =>
            File.OpenRead(uri.Scheme == "file" ? uri.Path
                : Documents.TryGetValue(uri.ToString(), out var path) ? path : throw new FileNotFoundException(uri.ToString()));
    }

    public partial class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryAppEmail = "android.intent.category.APP_EMAIL";

        public Intent() { }

        public Intent(string action) => Action = action;

        public Intent(string action, Android.Net.Uri uri) : this(action) => Data = uri;

        public Intent(Context packageContext, Type type) => ComponentType = type;

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Scheme => Data?.Scheme;
        public ICollection<string> Categories { get; } = new List<string>();
        public ActivityFlags Flags { get; set; }

        /// <summary>The app class the intent names (an activity or a service), as Android's component.</summary>
        public Type ComponentType { get; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public override string ToString() =>
            string.Join(" ", new[] { Action ?? ComponentType?.Name, DataString, Flags == 0 ? null : Flags.ToString() }.Concat(Categories).Where(p => p != null));
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string[] DataSchemes { get; set; }
        public string DataHost { get; set; }
        public string[] DataPaths { get; set; }
        public string DataPathPrefix { get; set; }
        public string DataPathPattern { get; set; }
        public string DataMimeType { get; set; }
        public bool AutoVerify { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    public partial class Application : Context
    {
        /// <summary>The app object becomes the application context (Application.Context).</summary>
        public Application() => Context = this;

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        public virtual void OnCreate() { }
    }

    public partial class Activity : Context
    {
        private Android.Views.Window _window;

        /// <summary>The intent that started the activity (the host sets the launch intent).</summary>
        public Intent Intent { get; set; }

        public Android.Views.Window Window => _window ??= new Android.Views.Window(this);

        public Android.Views.View CurrentFocus => Window.DecorView.FindFocus();

        /// <summary>Host entry: Android creates the activity (it becomes the current one), then OnCreate runs.</summary>
        public void Create(Bundle savedInstanceState = null)
        {
            Platform.CurrentActivity = this;
            OnCreate(savedInstanceState);
        }

        /// <summary>Host entry: a new intent for the running activity (e.g. a link opened while the app runs).</summary>
        public void NewIntent(Intent intent) => OnNewIntent(intent);

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnNewIntent(Intent intent) { }

        public virtual bool DispatchTouchEvent(Android.Views.MotionEvent e) => Window.DecorView.DispatchTouchEvent(e);
    }

    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }

    public abstract partial class Service : Context
    {
        private static int _lastStartId;

        /// <summary>The services running in the app's process, by class.</summary>
        public static Dictionary<Type, Service> Running { get; } = new();

        /// <summary>The id of the notification the service runs in the foreground with (null: background).</summary>
        public int? ForegroundId { get; private set; }

        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public virtual void OnDestroy() { }

        public virtual void OnTaskRemoved(Intent rootIntent) { }

        public abstract IBinder OnBind(Intent intent);

        /// <summary>
        /// The service type is dropped; Android 14 checks it against the types the manifest
        /// declares for the service and throws when they do not match.
        /// </summary>
        public void StartForeground(int id, Notification notification, ForegroundService foregroundServiceType) => StartForeground(id, notification);

        public void StartForeground(int id, Notification notification)
        {
            ForegroundId = id;
            ((NotificationManager)GetSystemService(NotificationService)).Notify(id, notification);
        }

        /// <summary>
        /// Runs OnCreate and OnStartCommand synchronously on the caller's thread before returning,
        /// and ignores the StartCommandResult; Android posts these calls to the main thread, uses
        /// the result to decide on restarts, and stops the app if a foreground service does not
        /// call StartForeground in time.
        /// </summary>
        internal static ComponentName Start(Intent intent)
        {
            var type = intent.ComponentType;
            Service service;
            bool created;
            lock (Running)
                if (created = !Running.TryGetValue(type, out service))
                    Running[type] = service = (Service)Activator.CreateInstance(type);
            Console.WriteLine($"[phone] service {type.Name} {(created ? "created" : "started again")}");
            if (created)
                service.OnCreate();
            service.OnStartCommand(intent, 0, Interlocked.Increment(ref _lastStartId));
            return new ComponentName(Application.Context.PackageName, type.FullName);
        }

        /// <summary>
        /// Cancels the foreground notification and calls OnDestroy synchronously on the caller's
        /// thread; Android runs OnDestroy later on the main thread.
        /// </summary>
        internal static bool Stop(Intent intent)
        {
            Service service;
            lock (Running)
                if (!Running.Remove(intent.ComponentType, out service))
                    return false;
            Console.WriteLine($"[phone] service {intent.ComponentType.Name} stopped");
            if (service.ForegroundId is int id)
                ((NotificationManager)service.GetSystemService(NotificationService)).Cancel(id);
            service.OnDestroy();
            return true;
        }
    }

    [Flags]
    public enum PendingIntentFlags { Mutable = 0x2000000, Immutable = 0x4000000, UpdateCurrent = 0x8000000, CancelCurrent = 0x10000000 }

    public partial class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Intent intent, int requestCode, PendingIntentFlags flags) => (Intent, RequestCode, Flags) = (intent, requestCode, flags);

        public Intent Intent { get; }
        public int RequestCode { get; }
        public PendingIntentFlags Flags { get; }

        /// <summary>
        /// Accepts any flags; from Android 12, Android throws unless Mutable or Immutable is given.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(intent, requestCode, flags);
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    public enum NotificationVisibility { Secret = -1, Private = 0, Public = 1 }

    public partial class Notification : Java.Lang.Object
    {
        public string ChannelId { get; private set; }
        public string ContentTitle { get; private set; }
        public string Ticker { get; private set; }
        public int SmallIcon { get; private set; }
        public PendingIntent ContentIntent { get; private set; }
        public bool Ongoing { get; private set; }

        public override string ToString() => $"{ContentTitle} ({Ticker}{(Ongoing ? ", ongoing" : "")})";

        public partial class Builder : Java.Lang.Object
        {
            private readonly Notification _notification;

            public Builder(Context context, string channelId) => _notification = new Notification { ChannelId = channelId };

            public Builder SetContentTitle(string title) => Set(n => n.ContentTitle = title);
            public Builder SetTicker(string tickerText) => Set(n => n.Ticker = tickerText);
            public Builder SetSmallIcon(int icon) => Set(n => n.SmallIcon = icon);
            public Builder SetContentIntent(PendingIntent intent) => Set(n => n.ContentIntent = intent);
            public Builder SetOngoing(bool ongoing) => Set(n => n.Ongoing = ongoing);
            /// <summary>
            /// Returns the builder's single Notification, so setters called after Build still
            /// change it and a second Build gives the same object; Android's Build makes a new
            /// Notification each time.
            /// </summary>
            public Notification Build() => _notification;

            private Builder Set(Action<Notification> change)
            {
                change(_notification);
                return this;
            }
        }
    }

    public partial class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) => (Id, Name, Importance) = (id, name, importance);

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public bool ShouldVibrate { get; private set; }

        public void EnableVibration(bool vibration) => ShouldVibrate = vibration;
    }

    /// <summary>The phone's status bar: channels and the notifications shown.</summary>
    public partial class NotificationManager : Java.Lang.Object
    {
        public Dictionary<string, NotificationChannel> Channels { get; } = new();
        public Dictionary<int, Notification> Shown { get; } = new();

        public void CreateNotificationChannel(NotificationChannel channel) => Channels[channel.Id] = channel;

        /// <summary>
        /// Stores and logs the notification whatever its channel; Android 8 and later drop a
        /// notification whose channel has not been created.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            Shown[id] = notification;
            Console.WriteLine($"[phone] notification {id}: {notification}");
        }

        public void Cancel(int id) => Shown.Remove(id);
    }
}

namespace AndroidX.Core.App
{
    public static partial class ActivityCompat
    {
        /// <summary>
        /// Only logs the permissions; no dialog appears and no result reaches the activity, unlike
        /// Android, which asks the user and reports through OnRequestPermissionsResult.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            Console.WriteLine($"[phone] permissions granted: {string.Join(", ", permissions)}");
    }

    public partial class NotificationCompat
    {
        public partial class Builder : Notification.Builder
        {
            public Builder(Context context) : base(context, null) { }
        }
    }
}

namespace AndroidX.Core.Content
{
    public static partial class ContextCompat
    {
        /// <summary>The phone's user granted the app every permission.</summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }
}

// Namespaces the app imports without using a type from them.
namespace Android.Provider
{
    public static partial class Settings
    {
        public const string ActionRequestIgnoreBatteryOptimizations = "android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
    }
}

namespace Android.Hardware.Usb
{
    public partial class UsbManager : Java.Lang.Object { }
}

namespace Android.Media
{
    public partial class AudioManager : Java.Lang.Object { }
}

namespace AndroidX.Core.View
{
    public static partial class ViewCompat { }
}

namespace Android.Gms.Extensions
{
    public static partial class TasksExtensions { }
}

namespace _Microsoft.Android.Resource.Designer
{
    public partial class ResourceConstant
    {
        public partial class Drawable
        {
            public const int notification_template_icon_bg = 0x7f080001;
        }
    }
}
