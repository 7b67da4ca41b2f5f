// Stand-in for the MAUI Essentials members the app uses: MainThread, Permissions, Geolocation, DeviceDisplay, AppInfo, DeviceInfo extras, and the phone's outbox.
using Microsoft.Maui.ApplicationModel;
using AndroidLocation = Android.Locations.Location;
using LocationManager = Android.Locations.LocationManager;

namespace Microsoft.Maui.ApplicationModel
{
    /// <summary>Runs code on the phone's UI loop. The host sets <see cref="Post"/> (and <see cref="IsOnLoop"/>); without them everything runs inline.</summary>
    public static partial class MainThread
    {
        /// <summary>Host hook: queues an action on the UI loop. Null: there is no loop, actions run inline.</summary>
        public static Action<Action> Post { get; set; }

        /// <summary>Host hook: whether the calling thread is the UI loop. Null: the main thread is any thread while no loop is set.</summary>
        public static Func<bool> IsOnLoop { get; set; }

        public static bool IsMainThread => IsOnLoop?.Invoke() ?? Post == null;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
                action();
            else
                Post(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action) =>
            InvokeOnMainThreadAsync(() => { action(); return Task.CompletedTask; });

        public static Task InvokeOnMainThreadAsync(Func<Task> function)
        {
            if (IsMainThread)
                return function();

            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try
                {
                    await function();
                    done.SetResult();
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task;
        }
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted, Limited }

    /// <summary>The phone's user grants every permission the app asks for.</summary>
    public static partial class Permissions
    {
        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);
            public virtual Task<PermissionStatus> RequestAsync() => CheckStatusAsync();
        }

        public partial class LocationWhenInUse : BasePermission { }
        public partial class LocationAlways : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();
    }

    public enum AppTheme { Unspecified, Light, Dark }

    public partial class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public interface IAppInfo
    {
        string PackageName { get; }
        string VersionString { get; }
        void ShowSettingsUI();
    }

    public partial class AppInfoImplementation : IAppInfo
    {
        public string PackageName => "se.milalix.dogtracks";
        public string VersionString => "1.0";
        public void ShowSettingsUI() => PhoneOutbox.Hand("settings", $"app settings of {PackageName}", this);
    }

    public static partial class AppInfo
    {
        public static IAppInfo Current { get; } = new AppInfoImplementation();
    }

    public static partial class Platform
    {
        public static global::Android.Content.Context AppContext => global::Android.App.Application.Context;
    }

    /// <summary>
    /// What the app hands to the rest of the phone (browser, mail, share sheet, settings, other activities, rating, speech):
    /// each request is printed and kept in <see cref="Items"/>; the files it carries are copied to <see cref="FilesFolder"/>.
    /// </summary>
    public static partial class PhoneOutbox
    {
        public record Item(string Kind, string Text, object Request, IReadOnlyList<string> Files);

        private static string _filesFolder;

        public static List<Item> Items { get; } = new();

        /// <summary>Where handed files are kept (default: "outbox" in the phone's data folder).</summary>
        public static string FilesFolder
        {
            get => _filesFolder ?? Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "outbox");
            set => _filesFolder = value;
        }

        public static event Action<Item> Handed;

        public static Item Hand(string kind, string text, object request, params string[] files)
        {
            Item item;
            lock (Items)
            {
                var kept = new List<string>();
                foreach (var file in files)
                {
                    Directory.CreateDirectory(FilesFolder);
                    var copy = Path.Combine(FilesFolder, $"{Items.Count + 1}-{Path.GetFileName(file)}");
                    File.Copy(file, copy, true);
                    kept.Add(copy);
                }
                item = new Item(kind, text, request, kept);
                Items.Add(item);
            }
            Console.WriteLine($"[phone] {kind}: {text}{string.Concat(item.Files.Select(f => $" [{f}]"))}");
            Handed?.Invoke(item);
            return item;
        }
    }
}

namespace Microsoft.Maui.Devices
{
    public static partial class DeviceInfo
    {
        public static DevicePlatform Platform => Current.Platform;
        public static Version Version => new(14, 0);
        public static string VersionString => "14";
    }

    public record struct DisplayInfo(double Width, double Height, double Density);

    public interface IDeviceDisplay
    {
        DisplayInfo MainDisplayInfo { get; }
    }

    public partial class DeviceDisplayImplementation : IDeviceDisplay
    {
        /// <summary>The phone's screen in pixels (settable by the host).</summary>
        public DisplayInfo MainDisplayInfo { get; set; } = new(1080, 2400, 2.75);
    }

    public static partial class DeviceDisplay
    {
        public static IDeviceDisplay Current { get; } = new DeviceDisplayImplementation();
    }
}

namespace Microsoft.Maui.Devices.Sensors
{
    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public partial class GeolocationRequest
    {
        public GeolocationRequest() { }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public interface IGeolocation
    {
        Task<Location> GetLastKnownLocationAsync();
        Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken);
    }

    /// <summary>Reads the phone's one GPS source: the fixes the host pushes through <see cref="LocationManager.PushFix"/>.</summary>
    public partial class GeolocationImplementation : IGeolocation
    {
        public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(ToLocation(LocationManager.LastFix));

        /// <summary>The latest fix; without one, waits for the next until the request's timeout (then null).</summary>
        public async Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) =>
            ToLocation(LocationManager.LastFix ?? await LocationManager.NextFixAsync(request.Timeout, cancelToken));

        private static Location ToLocation(AndroidLocation fix) => fix == null ? null : new Location(fix.Latitude, fix.Longitude)
        {
            Altitude = fix.Altitude,
            Accuracy = fix.Accuracy,
            Course = fix.Bearing,
            Speed = fix.Speed,
            Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(fix.Time)
        };
    }

    public static partial class Geolocation
    {
        public static IGeolocation Default { get; } = new GeolocationImplementation();
    }
}

namespace Microsoft.Maui.Devices.Sensors
{
    public partial class Location
    {
        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units) =>
            CalculateDistance(locationStart.Latitude, locationStart.Longitude, locationEnd, units);
    }

    public static partial class LocationExtensions
    {
        public static double CalculateDistance(this Location locationStart, Location locationEnd, DistanceUnits units) =>
            Location.CalculateDistance(locationStart, locationEnd, units);
    }
}
