// Stand-in for Android.Views (+InputMethods), Android.Graphics (+Drawables) and Android.Locations: plain views, the keyboard, bitmaps, and the phone's GPS.
using Android.Content;
using Android.OS;
using Microsoft.Maui.ApplicationModel;

namespace Android.Views
{
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    /// <summary>A touch on the phone's screen (the host creates them).</summary>
    public partial class MotionEvent : Java.Lang.Object
    {
        private readonly float _x, _y;

        /// <summary>
        /// A public constructor for the host. Android's MotionEvent has none and is obtained
        /// through MotionEvent.Obtain.
        /// </summary>
        public MotionEvent(MotionEventActions action, float x, float y) => (Action, _x, _y) = (action, x, y);

        public MotionEventActions Action { get; }
        public float GetX() => _x;
        public float GetY() => _y;
    }

    public enum LayerType { None = 0, Software = 1, Hardware = 2 }

    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public partial class View : Java.Lang.Object
    {
        private IBinder _windowToken;

        public View(Context context) => Context = context;

        public Context Context { get; }
        public IViewParent Parent { get; internal set; }
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public bool IsFocused { get; private set; }
        public LayerType LayerType { get; private set; }

        /// <summary>The window's token: the one of the root view this view hangs in.</summary>
        public IBinder WindowToken => Parent is View parent ? parent.WindowToken : _windowToken ??= new Binder();

        /// <summary>Places the view inside its parent (the host lays out the screen).</summary>
        public void Layout(int left, int top, int right, int bottom) =>
            (Left, Top, Width, Height) = (left, top, right - left, bottom - top);

        /// <summary>
        /// Only adds up Left and Top of this view and each parent view, with no scroll, window
        /// offset or status bar.
        /// </summary>
        public void GetLocationOnScreen(int[] location)
        {
            location[0] = location[1] = 0;
            for (var view = this; view != null; view = view.Parent as View)
            {
                location[0] += view.Left;
                location[1] += view.Top;
            }
        }

        /// <summary>
        /// Always succeeds and first clears focus across the whole tree from the root, whereas
        /// Android returns false for a view that cannot take focus.
        /// </summary>
        public bool RequestFocus()
        {
            var root = this;
            while (root.Parent is View parent)
                root = parent;
            root.ClearFocus();
            return IsFocused = true;
        }

        public virtual void ClearFocus() => IsFocused = false;

        public virtual View FindFocus() => IsFocused ? this : null;

        public void SetLayerType(LayerType layerType, Android.Graphics.Paint paint) => LayerType = layerType;

        public virtual bool DispatchTouchEvent(MotionEvent e) => false;
    }

    public partial class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;
        public bool DisallowInterceptTouchEvent { get; private set; }

        public View GetChildAt(int index) => _children[index];

        public void AddView(View child)
        {
            _children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            if (_children.Remove(child))
                child.Parent = null;
        }

        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            DisallowInterceptTouchEvent = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        public override void ClearFocus()
        {
            base.ClearFocus();
            foreach (var child in _children)
                child.ClearFocus();
        }

        public override View FindFocus() => base.FindFocus() ?? _children.Select(c => c.FindFocus()).FirstOrDefault(f => f != null);

        /// <summary>
        /// Offers the event to each child in order until one returns true, without checking whether
        /// the touch point lies inside that child.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e) => _children.Any(c => c.DispatchTouchEvent(e));
    }

    public partial class Window : Java.Lang.Object
    {
        public Window(Context context) => DecorView = new ViewGroup(context);

        public View DecorView { get; }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    /// <summary>The phone's soft keyboard.</summary>
    public partial class InputMethodManager : Java.Lang.Object
    {
        /// <summary>Whether the keyboard is up (the host's screen sets it).</summary>
        public bool KeyboardShown { get; set; }

        /// <summary>
        /// The window token and flags are ignored: any call hides the keyboard and returns whether
        /// it was up.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            var wasShown = KeyboardShown;
            KeyboardShown = false;
            return wasShown;
        }
    }
}

namespace Android.Graphics
{
    public partial class Paint : Java.Lang.Object { }

    public partial class Bitmap : Java.Lang.Object
    {
        public Bitmap(int width, int height) => (Width, Height) = (width, height);

        public int Width { get; }
        public int Height { get; }
    }

    public static partial class BitmapFactory
    {
        /// <summary>Reads an image's size (SkiaSharp); null when it is no image, as on Android.</summary>
        public static Bitmap DecodeStream(Stream stream)
        {
            // Only the image's size is read, so the bitmap holds no pixels, unlike Android, which
            // decodes the whole image.
            using var codec = SkiaSharp.SKCodec.Create(stream);
            return codec == null ? null : new Bitmap(codec.Info.Width, codec.Info.Height);
        }

        public static Bitmap DecodeFile(string pathName)
        {
            // A missing file throws from File.OpenRead, whereas Android's decodeFile returns null.
            using var stream = File.OpenRead(pathName);
            return DecodeStream(stream);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public partial class BitmapDrawable : Java.Lang.Object
    {
        public BitmapDrawable(Bitmap bitmap) => Bitmap = bitmap;

        public Bitmap Bitmap { get; }
    }
}

namespace Android.Locations
{
    public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public partial class Location : Java.Lang.Object
    {
        public Location(string provider) => Provider = provider;

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public float Accuracy { get; set; }
        public float Bearing { get; set; }
        public float Speed { get; set; }

        /// <summary>Milliseconds since 1970 (UTC).</summary>
        public long Time { get; set; }
    }

    /// <summary>
    /// The phone's GPS: the host feeds fixes with <see cref="PushFix"/>; every registered listener gets each fix on the UI loop,
    /// and Essentials' Geolocation reads the same fixes.
    /// </summary>
    public partial class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        private static readonly List<ILocationListener> Listeners = new();

        private static event Action<Location> FixPushed;

        /// <summary>The latest fix (null before the first one).</summary>
        public static Location LastFix { get; private set; }

        /// <summary>The listeners registered now (for the host's screen).</summary>
        public static ILocationListener[] RegisteredListeners
        {
            get { lock (Listeners) return Listeners.ToArray(); }
        }

        /// <summary>
        /// Provider, minimum time and minimum distance are ignored, so a listener gets every pushed
        /// fix. The list is static, so all LocationManager objects share it.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            lock (Listeners)
                if (!Listeners.Contains(listener))
                    Listeners.Add(listener);
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (Listeners)
                Listeners.Remove(listener);
        }

        /// <summary>Host hook: the GPS reports a position (accuracy in metres, time default now).</summary>
        public static Location PushFix(double latitude, double longitude, float accuracy = 5, double altitude = 0,
            float bearing = 0, float speed = 0, DateTimeOffset? time = null)
        {
            var fix = new Location(GpsProvider)
            {
                Latitude = latitude,
                Longitude = longitude,
                Accuracy = accuracy,
                Altitude = altitude,
                Bearing = bearing,
                Speed = speed,
                Time = (time ?? DateTimeOffset.UtcNow).ToUnixTimeMilliseconds()
            };
            LastFix = fix;
            Console.WriteLine($"[gps] {latitude} {longitude} ±{accuracy} m");
            var listeners = RegisteredListeners;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                foreach (var listener in listeners)
                    listener.OnLocationChanged(fix);
            });
            FixPushed?.Invoke(fix);
            return fix;
        }

        /// <summary>The next fix pushed, or null when none comes within the timeout.</summary>
        internal static async Task<Location> NextFixAsync(TimeSpan timeout, CancellationToken cancelToken)
        {
            var next = new TaskCompletionSource<Location>(TaskCreationOptions.RunContinuationsAsynchronously);
            Action<Location> onFix = fix => next.TrySetResult(fix);
            FixPushed += onFix;
            try
            {
                return await next.Task.WaitAsync(timeout, cancelToken);
            }
            catch (TimeoutException)
            {
                return null;
            }
            finally
            {
                FixPushed -= onFix;
            }
        }
    }
}
