// Stand-in for Google Maps on Android (Android.Gms.Maps + .Model): a map that keeps its markers, camera and listeners; nothing is drawn.
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Views;
using Microsoft.Maui.ApplicationModel;

namespace Android.Gms.Maps.Model
{
    public partial class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) => (Latitude, Longitude) = (latitude, longitude);

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => $"({Latitude}, {Longitude})";
    }

    public partial class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing) =>
            (Target, Zoom, Tilt, Bearing) = (target, zoom, tilt, bearing);

        public LatLng Target { get; }
        public float Zoom { get; }
        public float Tilt { get; }
        public float Bearing { get; }
    }

    public partial class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(Bitmap bitmap) => Bitmap = bitmap;

        public Bitmap Bitmap { get; }
    }

    public static partial class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBitmap(Bitmap image) => new(image);
    }

    public partial class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public BitmapDescriptor Icon { get; private set; }
        public float AnchorU { get; private set; } = 0.5f;
        public float AnchorV { get; private set; } = 1f;

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }

        public MarkerOptions Anchor(float u, float v)
        {
            (AnchorU, AnchorV) = (u, v);
            return this;
        }
    }

    public partial class Marker : Java.Lang.Object
    {
        private readonly GoogleMap _map;

        internal Marker(GoogleMap map, string id, MarkerOptions options) => (_map, Id, Options) = (map, id, options);

        public string Id { get; }

        /// <summary>What the marker was added with (position, title, icon, anchor).</summary>
        public MarkerOptions Options { get; }

        public LatLng Position => Options.Position;
        public string Title => Options.Title;

        public void Remove() => _map.Markers.Remove(this);
    }
}

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public partial class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(CameraPosition position) => Position = position;

        public CameraPosition Position { get; }
    }

    public static partial class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new(cameraPosition);
    }

    public partial class GoogleMap : Java.Lang.Object
    {
        public interface IOnCameraMoveStartedListener
        {
            void OnCameraMoveStarted(int reason);
        }

        public interface ICancelableCallback
        {
            void OnCancel();
            void OnFinish();
        }

        public static class OnCameraMoveStartedListener
        {
            public const int ReasonGesture = 1;
            public const int ReasonApiAnimation = 2;
            public const int ReasonDeveloperAnimation = 3;
        }

        private int _markerCount;
        private IOnCameraMoveStartedListener _cameraMoveStarted;

        /// <summary>The markers on the map now.</summary>
        public List<Marker> Markers { get; } = new();

        public CameraPosition CameraPosition { get; private set; } = new(new LatLng(0, 0), 2, 0, 0);

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, $"m{_markerCount++}", options);
            Markers.Add(marker);
            return marker;
        }

        public void SetOnCameraMoveStartedListener(IOnCameraMoveStartedListener listener) => _cameraMoveStarted = listener;

        public void MoveCamera(CameraUpdate update) => Move(update.Position, OnCameraMoveStartedListener.ReasonDeveloperAnimation);

        /// <summary>
        /// Unlike Google Maps, which animates over durationMs and then calls OnFinish (or OnCancel
        /// if interrupted), the camera jumps at once, durationMs is ignored and OnFinish runs
        /// before this method returns.
        /// </summary>
        public void AnimateCamera(CameraUpdate update, int durationMs, ICancelableCallback callback)
        {
            Move(update.Position, OnCameraMoveStartedListener.ReasonDeveloperAnimation);
            callback?.OnFinish();
        }

        /// <summary>Host hook: the user drags the map to a new centre.</summary>
        public void Pan(LatLng target) =>
            Move(new CameraPosition(target, CameraPosition.Zoom, CameraPosition.Tilt, CameraPosition.Bearing), OnCameraMoveStartedListener.ReasonGesture);

        private void Move(CameraPosition position, int reason)
        {
            _cameraMoveStarted?.OnCameraMoveStarted(reason);
            CameraPosition = position;
        }
    }

    public partial class MapView : ViewGroup
    {
        public MapView(Context context) : base(context) { }

        /// <summary>The map this view shows.</summary>
        public GoogleMap GoogleMap { get; } = new();

        /// <summary>The map is ready at once; the callback runs on the UI loop.</summary>
        public void GetMapAsync(IOnMapReadyCallback callback) =>
            MainThread.BeginInvokeOnMainThread(() => callback.OnMapReady(GoogleMap));
    }
}
