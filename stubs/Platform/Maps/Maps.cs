// Stand-in for Microsoft.Maui.Controls.Maps / Microsoft.Maui.Maps (Map, Pin, Polyline, MapSpan, Distance, MapHandler): the map keeps pins, lines and region; its handler drives the GoogleMap stand-in.
using System.Collections;
using System.Collections.ObjectModel;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Maps.Handlers;
using Microsoft.Maui.Platform;

namespace Microsoft.Maui.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    /// <summary>
    /// Only FromMeters builds a Distance here; MAUI's Distance also has FromKilometers, FromMiles,
    /// Between and equality operators.
    /// </summary>
    public struct Distance : IEquatable<Distance>
    {
        const double MetersPerMile = 1609.344;
        public Distance(double meters) => Meters = meters;
        public double Meters { get; }
        public double Kilometers => Meters / 1000;
        public double Miles => Meters / MetersPerMile;
        public static Distance FromMeters(double meters) => new(meters);
        public bool Equals(Distance other) => Meters.Equals(other.Meters);
        public override bool Equals(object obj) => obj is Distance d && Equals(d);
        public override int GetHashCode() => Meters.GetHashCode();
    }

    /// <summary>A region: centre and the degrees of latitude and longitude it spans.</summary>
    public sealed class MapSpan
    {
        const double KmPerDegreeLatitude = 111.32;
        public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 8.983152841195214E-06), 90.0);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 8.983152841195214E-06), 180.0);
        }
        public Location Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
        public Distance Radius => Distance.FromMeters(1000 * Math.Min(LatitudeDegrees * KmPerDegreeLatitude,
            LongitudeDegrees * KmPerDegreeLatitude * Math.Cos(Center.Latitude * Math.PI / 180)) / 2);

        public static MapSpan FromCenterAndRadius(Location center, Distance radius)
        {
            var lat = 2 * radius.Kilometers / KmPerDegreeLatitude;
            var lon = 2 * radius.Kilometers / (KmPerDegreeLatitude * Math.Max(Math.Cos(center.Latitude * Math.PI / 180), 1e-6));
            return new MapSpan(center, lat, lon);
        }

    }

    public interface IMapElement : IElement
    {
        object MapElementId { get; set; }
    }

    public interface IMapPin : IElement
    {
        Location Location { get; }
        string Label { get; }
        string Address { get; }
        object MarkerId { get; set; }
        bool SendMarkerClick();
    }

    public interface IMap : IView
    {
        MapType MapType { get; }
        bool IsShowingUser { get; }
        bool IsScrollEnabled { get; }
        bool IsZoomEnabled { get; }
        bool IsTrafficEnabled { get; }
        IList<IMapPin> Pins { get; }
        IList<IMapElement> Elements { get; }
        MapSpan VisibleRegion { get; set; }
    }

}

namespace Microsoft.Maui.Maps.Handlers
{
    public interface IMapHandler : IViewHandler
    {
        new MapView PlatformView { get; }
        GoogleMap Map { get; }
    }

    public interface IMapPinHandler : IElementHandler
    {
        new MarkerOptions PlatformView { get; }
    }

    /// <summary>Connects a Map to a MapView/GoogleMap: pins become markers, regions move the camera.</summary>
    public partial class MapHandler : ViewHandler<IMap, MapView>, IMapHandler
    {
        /// <summary>
        /// Every entry but Pins is empty, so map type, showing the user, scroll, zoom, traffic and
        /// map elements such as polylines never reach the GoogleMap; MAUI's handler applies each of
        /// them to the native map.
        /// </summary>
        public static IPropertyMapper<IMap, IMapHandler> Mapper = new PropertyMapper<IMap, IMapHandler>(ViewMapper)
        {
            [nameof(IMap.MapType)] = (_, _) => { },
            [nameof(IMap.IsShowingUser)] = (_, _) => { },
            [nameof(IMap.IsScrollEnabled)] = (_, _) => { },
            [nameof(IMap.IsZoomEnabled)] = (_, _) => { },
            [nameof(IMap.IsTrafficEnabled)] = (_, _) => { },
            [nameof(IMap.Pins)] = MapPins,
            [nameof(IMap.Elements)] = (_, _) => { },
        };

        public static CommandMapper<IMap, IMapHandler> CommandMapper = new(ViewCommandMapper)
        {
            ["MoveToRegion"] = (h, _, arg) => (h as MapHandler)?.MoveToRegion(arg as MapSpan, true),
        };

        readonly List<Marker> _markers = new();

        public MapHandler() : base(Mapper, CommandMapper) { }
        public MapHandler(IPropertyMapper mapper = null, Microsoft.Maui.CommandMapper commandMapper = null) : base(mapper ?? Mapper, commandMapper ?? CommandMapper) { }

        public GoogleMap Map { get; private set; }

        protected override MapView CreatePlatformView() => new(Android.App.Application.Context);

        protected override void ConnectHandler(MapView platformView)
        {
            base.ConnectHandler(platformView);
            platformView.GetMapAsync(new ReadyCallback(this));
        }

        sealed class ReadyCallback : Java.Lang.Object, IOnMapReadyCallback
        {
            readonly MapHandler _handler;
            public ReadyCallback(MapHandler handler) => _handler = handler;
            public void OnMapReady(GoogleMap googleMap)
            {
                _handler.Map = googleMap;
                _handler.UpdateValue(nameof(IMap.Pins));
                if (_handler.VirtualView?.VisibleRegion is { } region) _handler.MoveToRegion(region, false);
            }
        }

        static void MapPins(IMapHandler handler, IMap map)
        {
            if (handler is not MapHandler h || h.Map == null || h.MauiContext == null) return;
            foreach (var m in h._markers) m.Remove();
            h._markers.Clear();
            foreach (var pin in map.Pins)
            {
                if (pin.ToHandler(h.MauiContext) is not IMapPinHandler ph) continue;
                var marker = h.Map.AddMarker(ph.PlatformView);
                pin.MarkerId = marker.Id;
                h._markers.Add(marker);
            }
        }

        /// <summary>Moves the camera so that the span fills the view (zoom from the longitude span).</summary>
        void MoveToRegion(MapSpan span, bool animate)
        {
            if (span == null || Map == null) return;
            // Zoom comes from the longitude span alone, as the power of two that divides 360
            // degrees, clamped to 2..21: a 1-degree span gives log2(360) ≈ 8.49, a 0.01-degree
            // span about 15.1. MAUI instead fits the camera to LatLngBounds built from the span's
            // corners, so the latitude span and the view size count there.
            var zoom = (float)Math.Clamp(Math.Log2(360.0 / span.LongitudeDegrees), 2, 21);
            var update = CameraUpdateFactory.NewCameraPosition(new CameraPosition(new LatLng(span.Center.Latitude, span.Center.Longitude), zoom, 0, 0));
            if (animate) Map.AnimateCamera(update, 300, null);
            else Map.MoveCamera(update);
        }

        MapView IMapHandler.PlatformView => PlatformView;
    }

    public partial class MapPinHandler : ElementHandler<IMapPin, MarkerOptions>, IMapPinHandler
    {
        /// <summary>
        /// Address is not mapped, so markers get no snippet; MAUI's pin handler also sets the
        /// snippet from Address.
        /// </summary>
        public static IPropertyMapper<IMapPin, IMapPinHandler> Mapper = new PropertyMapper<IMapPin, IMapPinHandler>(ElementMapper)
        {
            [nameof(IMapPin.Location)] = (h, p) => h.PlatformView.SetPosition(new LatLng(p.Location?.Latitude ?? 0, p.Location?.Longitude ?? 0)),
            [nameof(IMapPin.Label)] = (h, p) => h.PlatformView.SetTitle(p.Label),
        };
        public MapPinHandler() : base(Mapper) { }
        protected override MarkerOptions CreatePlatformElement() => new();
        MarkerOptions IMapPinHandler.PlatformView => PlatformView;
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    using Microsoft.Maui.Maps;

    public class PinClickedEventArgs : EventArgs { public bool HideInfoWindow { get; set; } }


    public class Pin : Element, IMapPin
    {
        public static readonly BindableProperty LocationProperty = BP.Create<Pin, Location>(nameof(Location));
        public static readonly BindableProperty LabelProperty = BP.Create<Pin, string>(nameof(Label));
        public static readonly BindableProperty AddressProperty = BP.Create<Pin, string>(nameof(Address));
        public Location Location { get => (Location)GetValue(LocationProperty); set => SetValue(LocationProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public string Address { get => (string)GetValue(AddressProperty); set => SetValue(AddressProperty, value); }
        public object MarkerId { get; set; }

        public event EventHandler<PinClickedEventArgs> MarkerClicked;

        /// <summary>The user tapped the pin's marker.</summary>
        public bool SendMarkerClick()
        {
            var args = new PinClickedEventArgs();
            MarkerClicked?.Invoke(this, args);
            return args.HideInfoWindow;
        }

    }

    public class MapElement : Element, IMapElement
    {
        public static readonly BindableProperty StrokeColorProperty = BP.Create<MapElement, Color>(nameof(StrokeColor));
        public static readonly BindableProperty StrokeWidthProperty = BP.Create<MapElement, float>(nameof(StrokeWidth), 5f);
        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public float StrokeWidth { get => (float)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
        public object MapElementId { get; set; }
    }

    /// <summary>A line on the map through the points of Geopath.</summary>
    public class Polyline : MapElement
    {
        public IList<Location> Geopath { get; } = new ObservableCollection<Location>();
    }

    public class Map : View, IMap
    {
        public static readonly BindableProperty MapTypeProperty = BP.Create<Map, MapType>(nameof(MapType), changed: (b, o, n) => ((Map)b).Handler?.UpdateValue(nameof(MapType)));
        public static readonly BindableProperty IsShowingUserProperty = BP.Create<Map, bool>(nameof(IsShowingUser), changed: (b, o, n) => ((Map)b).Handler?.UpdateValue(nameof(IsShowingUser)));
        public static readonly BindableProperty IsScrollEnabledProperty = BP.Create<Map, bool>(nameof(IsScrollEnabled), true);
        public static readonly BindableProperty IsZoomEnabledProperty = BP.Create<Map, bool>(nameof(IsZoomEnabled), true);
        public static readonly BindableProperty IsTrafficEnabledProperty = BP.Create<Map, bool>(nameof(IsTrafficEnabled));

        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public bool IsScrollEnabled { get => (bool)GetValue(IsScrollEnabledProperty); set => SetValue(IsScrollEnabledProperty, value); }
        public bool IsZoomEnabled { get => (bool)GetValue(IsZoomEnabledProperty); set => SetValue(IsZoomEnabledProperty, value); }
        public bool IsTrafficEnabled { get => (bool)GetValue(IsTrafficEnabledProperty); set => SetValue(IsTrafficEnabledProperty, value); }

        public IList<Pin> Pins { get; }
        public IList<MapElement> MapElements { get; }
        public MapSpan VisibleRegion { get; set; }
        public MapSpan LastMoveToRegion { get; private set; }

        public Map()
        {
            Pins = new AttachedCollection<Pin>(p => { AddLogicalChild(p); Handler?.UpdateValue(nameof(IMap.Pins)); },
                p => { RemoveLogicalChild(p); Handler?.UpdateValue(nameof(IMap.Pins)); });
            MapElements = new AttachedCollection<MapElement>(e => { AddLogicalChild(e); Handler?.UpdateValue(nameof(IMap.Elements)); },
                e => { RemoveLogicalChild(e); Handler?.UpdateValue(nameof(IMap.Elements)); });
        }

        public Map(MapSpan region) : this() => MoveToRegion(region);

        public void MoveToRegion(MapSpan mapSpan)
        {
            LastMoveToRegion = mapSpan;
            VisibleRegion = mapSpan;
            Handler?.Invoke(nameof(MoveToRegion), mapSpan);
        }

        IList<IMapPin> IMap.Pins => Pins.Cast<IMapPin>().ToList();
        IList<IMapElement> IMap.Elements => MapElements.Cast<IMapElement>().ToList();
    }
}
