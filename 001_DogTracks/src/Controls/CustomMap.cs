/*
 * Draws a person track and a dog track as blue and red polylines on a MAUI map, with a start pin
 * at the first point of each, plus article pins that run a bound command when tapped. The bound
 * track and article collections are watched through INotifyCollectionChanged, so new points extend
 * the current polyline and new articles add pins without a full redraw. Counter properties act as
 * triggers: a change to ZoomToMeCounter zooms to CenterRegion, and a change to ZoomToExtentCounter
 * fits the view around both tracks. CenterRegion changes rotate the map through CustomMapHandler,
 * and both rotation and CenterOnMapSpan moves are skipped while that handler reports manual
 * panning. ShowAsBlindTrack hides the person polyline and the article pins but keeps the dog
 * track.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DogTracks.Track;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Maps.Handlers;
using Microsoft.Maui.Storage;

namespace DogTracks.Controls;

// ReSharper disable once RedundantExtendsListEntry
public class CustomMap : Microsoft.Maui.Controls.Maps.Map
{
    /// <summary>
    /// The polyline now on the map for the person track. It is replaced, not cleared, when
    /// PersonTrack is reassigned and each time it is about to receive its tenth, twentieth, and
    /// later multiple-of-ten point.
    /// </summary>
    Polyline _personPolyline;
    /// <summary>
    /// Same role as _personPolyline for the dog track, except that it is drawn whatever
    /// ShowAsBlindTrack is.
    /// </summary>
    Polyline _dogPolyline;
    public const int STROKE_WIDTH = 12;

    Polyline CreateNewPersonPolyline() => new Polyline
    {
        StrokeColor = Colors.Blue,
        StrokeWidth = STROKE_WIDTH
    };

    Polyline CreateNewDogPolyline() => new Polyline
    {
        StrokeColor = Colors.Red,
        StrokeWidth = STROKE_WIDTH
    };

    /// <summary>
    /// Time of the last zoom-to-me; SetMapRotation ignores location updates for three seconds after
    /// it. Because it starts at construction time, rotation is also skipped for the first three
    /// seconds after the map is created.
    /// </summary>
    private DateTime _zoomStartedAt = DateTime.Now;

    public CustomMap() : base()
    {
        // Map type changes arrive as messages and are marshalled to the main thread before MapType
        // is set; the weak reference messenger does not keep this map alive.
        WeakReferenceMessenger.Default.Register<MapTypeChangedMessage>(this, (_, m) => MainThread.BeginInvokeOnMainThread(() => MapType = m.Value));

        if (ZoomToExtent)
        {
            OnZoomToExtentCounterPropertyChanged(null);
        }
    }

    /// <summary>
    /// Two-way bound. Every change is copied to the CustomMapHandler, and it is the handler's flag
    /// that rotation and region moves read.
    /// </summary>
    public bool HasManuallyPanned
    {
        get => (bool)GetValue(HasManuallyPannedProperty);
        set => SetValue(HasManuallyPannedProperty, value);
    }

    /// <summary>
    /// When true, the person polyline and all article pins are left off the map, while the dog
    /// polyline and both start pins are still shown. It is only read when tracks or articles
    /// change, so toggling it alone does not redraw anything.
    /// </summary>
    public bool ShowAsBlindTrack
    {
        get => (bool)GetValue(ShowAsBlindTrackProperty);
        set => SetValue(ShowAsBlindTrackProperty, value);
    }

    /// <summary>
    /// When this MapSpan is set, the map will be centered on this MapSpan.
    /// </summary>
    public MapSpan CenterOnMapSpan
    {
        get => (MapSpan)GetValue(CenterOnMapSpanProperty);
        set => SetValue(CenterOnMapSpanProperty, value);
    }

    /// <summary>
    /// When this property is set, the map will center on the specified location
    /// </summary>
    public int ZoomToMeCounter
    {
        get => (int)GetValue(ZoomToMeCounterProperty);
        set => SetValue(ZoomToMeCounterProperty, value);
    }

    /// <summary>
    /// When this property is set, the map will zoom to show the whole tracks
    /// </summary>
    public int ZoomToExtentCounter
    {
        get => (int)GetValue(ZoomToExtentCounterProperty);
        set => SetValue(ZoomToExtentCounterProperty, value);
    }

    /// <summary>
    /// Plain CLR property, not bindable. When true, every reassignment of PersonTrack or DogTrack
    /// refits the view to both tracks.
    /// </summary>
    public bool ZoomToExtent { get; set; }

    /// <summary>
    /// Elements must be Location objects, because the polyline fill casts each one.
    /// </summary>
    public IEnumerable PersonTrack
    {
        get => (IEnumerable)GetValue(PersonTrackProperty);
        set => SetValue(PersonTrackProperty, value);
    }

    public IEnumerable DogTrack
    {
        get => (IEnumerable)GetValue(DogTrackProperty);
        set => SetValue(DogTrackProperty, value);
    }

    public IEnumerable<ArticleLocation> Articles
    {
        get => (IEnumerable<ArticleLocation>)GetValue(ArticlesProperty);
        set => SetValue(ArticlesProperty, value);
    }

    public object SelectedArticleCommandParameter
    {
        get => GetValue(SelectedArticleCommandParameterProperty);
        set => SetValue(SelectedArticleCommandParameterProperty, value);
    }

    public RelayCommand SelectedArticleCommand
    {
        get => (RelayCommand)GetValue(SelectedArticleCommandProperty);
        set => SetValue(SelectedArticleCommandProperty, value);
    }

    public Location CenterRegion
    {
        get => (Location)GetValue(CenterRegionProperty);
        set => SetValue(CenterRegionProperty, value);
    }

    public static BindableProperty PersonTrackProperty = BindableProperty.Create(nameof(PersonTrack), typeof(IEnumerable), typeof(Map), null,
        propertyChanged: (bindableObject, oldValue, newValue) => ((CustomMap)bindableObject).OnPersonTrackPropertyChanged((IEnumerable)oldValue, (IEnumerable)newValue));

    public static BindableProperty DogTrackProperty = BindableProperty.Create(nameof(DogTrack), typeof(IEnumerable), typeof(Map), null,
        propertyChanged: (bindableObject, oldValue, newValue) => ((CustomMap)bindableObject).OnDogTrackPropertyChanged((IEnumerable)oldValue, (IEnumerable)newValue));

    public static BindableProperty ArticlesProperty = BindableProperty.Create(nameof(Articles), typeof(IEnumerable), typeof(Map), null,
        propertyChanged: (bindableObject, oldValue, newValue) => ((CustomMap)bindableObject).OnArticlesPropertyChanged((IEnumerable)oldValue, (IEnumerable)newValue));

    public static BindableProperty SelectedArticleCommandParameterProperty = BindableProperty.Create(nameof(SelectedArticleCommandParameter), typeof(object), typeof(Map));

    public static readonly BindableProperty SelectedArticleCommandProperty = BindableProperty.Create(nameof(SelectedArticleCommand), typeof(RelayCommand), typeof(CustomMap));

    public static BindableProperty CenterRegionProperty = BindableProperty.Create(nameof(CenterRegion), typeof(Location), typeof(Map), propertyChanged: static (BindableObject sender, object _, object newValue) => ((CustomMap)sender).OnCenterRegionPropertyChanged(newValue));

    public static BindableProperty CenterOnMapSpanProperty = BindableProperty.Create(nameof(CenterOnMapSpan), typeof(MapSpan), typeof(Map), propertyChanged: static (BindableObject sender, object _, object newValue) => ((CustomMap)sender).CustomMoveToRegion(newValue));

    public static BindableProperty ZoomToMeCounterProperty = BindableProperty.Create(nameof(ZoomToMeCounter), typeof(int), typeof(Map), propertyChanged: static (BindableObject sender, object _, object newValue) => ((CustomMap)sender).OnZoomToMeCounterPropertyChanged(newValue));

    public static BindableProperty ZoomToExtentCounterProperty = BindableProperty.Create(nameof(ZoomToExtentCounter), typeof(int), typeof(Map), propertyChanged: static (BindableObject sender, object _, object newValue) => ((CustomMap)sender).OnZoomToExtentCounterPropertyChanged(newValue));

    public static BindableProperty HasManuallyPannedProperty = BindableProperty.Create(nameof(HasManuallyPanned), typeof(bool), typeof(Map), false, BindingMode.TwoWay, propertyChanged: static (BindableObject sender, object _, object newValue) => ((CustomMap)sender).OnHasManuallyPannedPropertyChanged(newValue));

    public static BindableProperty ShowAsBlindTrackProperty = BindableProperty.Create(nameof(ShowAsBlindTrack), typeof(bool), typeof(Map));

    /// <summary>
    /// Rebuilds the person overlay from scratch. It moves the change subscription to the new
    /// collection so the old one no longer feeds this map, and it removes the previous polyline and
    /// any person start pins. It then adds a pin at the first point and, unless blind, a polyline
    /// of all points.
    /// </summary>
    private void OnPersonTrackPropertyChanged(IEnumerable oldItemsSource, IEnumerable newItemsSource)
    {
        if (oldItemsSource is INotifyCollectionChanged oldCollection)
            oldCollection.CollectionChanged -= OnPersonTrackCollectionChanged;

        if (newItemsSource is INotifyCollectionChanged newCollection)
            newCollection.CollectionChanged += OnPersonTrackCollectionChanged;

        if (_personPolyline != null && MapElements.Contains(_personPolyline))
            MapElements.Remove(_personPolyline);

        _personPolyline = CreateNewPersonPolyline();

        foreach (var pin in Pins.Where(pin => pin is CustomPersonStartPin).ToList())
            Pins.Remove(pin);

        // The first element becomes the start pin, so an empty or null track leaves no person
        // start pin.
        var firstPoint = PersonTrack?.Cast<object>().FirstOrDefault();
        
        if (firstPoint != null)
            Pins.Add(ConvertLocationToPersonStartPin(firstPoint));

        if (!ShowAsBlindTrack && PersonTrack != null)
        {
            // Each element is cast to Location here, so a track holding any other type throws
            // InvalidCastException.
            foreach (Location item in PersonTrack)
                _personPolyline.Geopath.Add(item);

            if (ShowAsBlindTrack == false)
                MapElements.Add(_personPolyline);
        }

        // This runs after the polyline is filled because extent fitting reads
        // _personPolyline.Geopath.
        if (ZoomToExtent)
        {
            OnZoomToExtentCounterPropertyChanged(null);
        }
    }

    /// <summary>
    /// Same steps as for the person track, except that the dog polyline is added to MapElements
    /// even when ShowAsBlindTrack is set.
    /// </summary>
    private void OnDogTrackPropertyChanged(IEnumerable oldItemsSource, IEnumerable newItemsSource)
    {
        if (oldItemsSource is INotifyCollectionChanged oldCollection)
            oldCollection.CollectionChanged -= OnDogTrackCollectionChanged;

        if (newItemsSource is INotifyCollectionChanged newCollection)
            newCollection.CollectionChanged += OnDogTrackCollectionChanged;

        if (_dogPolyline != null && MapElements.Contains(_dogPolyline))
            MapElements.Remove(_dogPolyline);

        _dogPolyline = CreateNewDogPolyline();

        foreach (var pin in Pins.Where(pin => pin is CustomDogStartPin).ToList())
            Pins.Remove(pin);

        var firstPoint = DogTrack?.Cast<object>().FirstOrDefault();

        if (firstPoint != null)
            Pins.Add(ConvertLocationToDogStartPin(firstPoint));

        if (DogTrack != null)
        {
            foreach (Location item in DogTrack)
                _dogPolyline.Geopath.Add(item);

            MapElements.Add(_dogPolyline);
        }

        if (ZoomToExtent)
        {
            OnZoomToExtentCounterPropertyChanged(null);
        }
    }

    /// <summary>
    /// Removes all article pins and adds one per article. Unsubscribing the old collection before
    /// subscribing the new one leaves a single subscription even when both are the same instance,
    /// as they are when OnArticlesCollectionChanged calls this.
    /// </summary>
    private void OnArticlesPropertyChanged(IEnumerable oldItemsSource, IEnumerable newItemsSource)
    {
        if (oldItemsSource is INotifyCollectionChanged oldCollection)
            oldCollection.CollectionChanged -= OnArticlesCollectionChanged;

        if (newItemsSource is INotifyCollectionChanged newCollection)
            newCollection.CollectionChanged += OnArticlesCollectionChanged;

        foreach (var pin in Pins.Where(pin => pin is CustomArticlePin).ToList())
            Pins.Remove(pin);

        // The pins are removed before this check, so reassigning Articles in blind mode leaves no
        // article pins at all.
        if (ShowAsBlindTrack)
            return;

        if (Articles == null)
            return;

        foreach (var articleLocation in Articles)
            Pins.Add(ConvertArticleToPin(articleLocation));
    }

    void OnCenterRegionPropertyChanged(object newValue)
    {
        if (newValue is Location location)
            SetMapRotation(location);
    }

    /// <summary>
    /// With a zoom at time t, updates before t+3 s are dropped because the comparison is strict,
    /// while an update at t+3 s or later reaches the handler.
    /// </summary>
    void SetMapRotation(Location location)
    {
        if (this._zoomStartedAt.AddSeconds(3) > DateTime.Now)
            // immediately after zoomin, rotating the map doesn't work immediately
            return;

        try
        {
            if (location == null)
                return;

            // Rotation needs CustomMapHandler. With any other handler, or none yet, the update is
            // silently dropped, just as it is after manual panning.
            if (Handler is not CustomMapHandler customMapHandler)
                return;

            if (customMapHandler.HasManuallyPanned)
                return;

            // A location without a course rotates the map to 0 degrees.
            customMapHandler.RotateMap(location.Latitude, location.Longitude,
                        (float)(location.Course ?? 0.0));
        }
        catch (Exception ex)
        {
            // falls Android retour geworfen hat, hier nichts tun
        }
    }

    /// <summary>
    /// Moves to a non-null MapSpan unless the custom handler reports manual panning. With a
    /// MapHandler attached, it calls the handler's non-public MoveToRegion through reflection with
    /// the region and false. If that method is not found, or no MapHandler is attached, the public
    /// Map.MoveToRegion is used instead.
    /// </summary>
    void CustomMoveToRegion(object newValue)
    {
        var region = newValue as MapSpan;

        if (region == null)
            return;

        if (Handler is CustomMapHandler customHandler &&
            customHandler.HasManuallyPanned)
            return;

        // Can't access HasManuallyPanned here because the Map's Handler is not a CustomMapHandler, so I'll use some reflection to call the private member
        if (!(Handler is MapHandler handler))
        {
            // Fallback: ends up being the same thing.
            MoveToRegion(region);
            return;
        }

        var method = typeof(MapHandler)
            .GetMethod("MoveToRegion", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        if (method == null)
        {
            // Fallback: ends up being the same thing.
            MoveToRegion(region);
            return;
        }

        // The argument array must match the found method's parameter list; if the count or types
        // differ, Invoke throws instead of falling back.
        method.Invoke(handler, new object[] { region, false });
    }

    /// <summary>
    /// The new counter value is ignored. Any change zooms to a 30 m radius around CenterRegion's
    /// latitude and longitude and starts the three-second rotation pause, and nothing happens while
    /// CenterRegion is null.
    /// </summary>
    void OnZoomToMeCounterPropertyChanged(object newValue)
    {
        var center = this.CenterRegion;
        if (center == null)
            return;

        var region = MapSpan.FromCenterAndRadius(new Location(center.Latitude, center.Longitude), Distance.FromMeters(30));

        this._zoomStartedAt = DateTime.Now;
        MoveToRegion(region);
    }

    /// <summary>
    /// Collects both start pin positions and every polyline point. With no points the view is
    /// unchanged, a single point gets a 100 m span around it, and two or more go to
    /// MapHelper.CreateMapSpan. The start pins repeat the first polyline points, except for a blind
    /// person track, whose pin is then the only person point.
    /// </summary>
    void OnZoomToExtentCounterPropertyChanged(object newValue)
    {
        var locations = new List<Location>();

        var start = Pins.Where(pin => pin is CustomPersonStartPin).FirstOrDefault();
        var stop = Pins.Where(pin => pin is CustomDogStartPin).FirstOrDefault();

        if (start != null)
            locations.Add(start.Location);

        if (stop != null)
            locations.Add(stop.Location);

        if (_personPolyline?.Geopath.Count > 0)
            locations.AddRange(_personPolyline.Geopath);

        if (_dogPolyline?.Geopath.Count > 0)
            locations.AddRange(_dogPolyline.Geopath);

        if (locations.Count == 0)
            return;

        if (locations.Count == 1)
        {
            MoveToRegion(MapHelper.CreateMapSpan(locations.First(), Distance.FromMeters(100)));
            return;
        }

        var span = MapHelper.CreateMapSpan(locations);
        MoveToRegion(span);
    }

    /// <summary>
    /// Forwards the bound flag to the handler, where rotation and region moves read it. Nothing is
    /// forwarded before a handler is attached.
    /// </summary>
    void OnHasManuallyPannedPropertyChanged(object newValue)
    {
        if (Handler != null)
            (Handler as CustomMapHandler).HasManuallyPanned = (bool)newValue;
    }

    /// <summary>
    /// Only insertions are handled, and Apply calls the first callback once per added item;
    /// removals and resets leave the drawn polyline as it is.
    /// </summary>
    void OnPersonTrackCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        e.Apply(
            (item, _, _) =>
            {
                // At counts 9, 19 and so on, the polyline is swapped for a new one holding the
                // same points, and the incoming point goes on the new one. For example, at count 9
                // the old element is removed, a copy with 9 points is added, and then the point
                // makes 10.
                if (_personPolyline?.Geopath.Count % 10 == 9)
                {
                    if (MapElements.Contains(_personPolyline))
                        MapElements.Remove(_personPolyline);

                    // coords still refers to the old Geopath after the field is reassigned, which
                    // is what lets the copy loop read the old points.
                    var coords = _personPolyline.Geopath;

                    _personPolyline = CreateNewPersonPolyline();

                    foreach(var loc in coords)
                        _personPolyline.Geopath.Add(loc);

                    if (ShowAsBlindTrack == false)
                        MapElements.Add(_personPolyline);
                }

                // An item that is not a Location is added as a null entry by the as cast.
                _personPolyline.Geopath.Add(item as Location);
            },
            (_, _) => { },
            () => { });
    }

    /// <summary>
    /// Mirrors the person handler, but the rebuilt dog polyline is re-added whatever
    /// ShowAsBlindTrack is.
    /// </summary>
    void OnDogTrackCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        e.Apply(
            (item, _, _) =>
            {
                if (_dogPolyline?.Geopath.Count % 10 == 9)
                {
                    if (MapElements.Contains(_dogPolyline))
                        MapElements.Remove(_dogPolyline);

                    var coords = _dogPolyline.Geopath;

                    _dogPolyline = CreateNewDogPolyline();

                    foreach (var loc in coords)
                        _dogPolyline.Geopath.Add(loc);

                    MapElements.Add(_dogPolyline);
                }

                _dogPolyline.Geopath.Add(item as Location);
            },
            (_, _) => { },
            () => { });
    }

    /// <summary>
    /// Each added article gets a pin unless blind. Any removal or reset rebuilds all article pins
    /// from the current Articles, which is passed as both old and new so the subscription stays in
    /// place.
    /// </summary>
    void OnArticlesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        e.Apply(
            (item, _, _) => { if (!ShowAsBlindTrack) Pins.Add(ConvertArticleToPin(item)); },
            (_, _) => OnArticlesPropertyChanged(Articles, Articles),
            () => OnArticlesPropertyChanged(Articles, Articles));
    }

    /// <summary>
    /// convert a given article location to an article pin
    /// </summary>
    /// <param name="item">an ArticleLocation object</param>
    /// <returns>a CustomArticlePin</returns>
    public CustomArticlePin ConvertArticleToPin(object item)
    {
        // An item that is not an ArticleLocation yields null.
        if (item is not ArticleLocation articleLocation)
            return null;

        var lat = articleLocation.Location.Latitude;
        var lon = articleLocation.Location.Longitude;

        var loc = new Location(lat, lon);

        // The found state is fixed when the pin is built; a later IsFound change shows only after
        // the article pins are rebuilt by reassignment, removal or reset.
        var image = articleLocation.IsFound ? "ic_flag_found_light.png" : "ic_flag_notfound_light.png";

        // Each pin carries ArticleId so that a tap can be matched back to its article in
        // ArticlePin_MarkerClicked.
        var pin = new CustomArticlePin
        {
            ArticleId = articleLocation.ArticleId,
            Location = loc,
            Label = string.Empty,
            ImageSource = ImageSource.FromFile(image),
        };

        // hook up events
        pin.MarkerClicked += ArticlePin_MarkerClicked;

        return pin;
    }

    /// <summary>
    /// convert a given track point to a start pin
    /// </summary>
    /// <param name="trackPoint">a Location object</param>
    /// <returns>a CustomPersonStartPin</returns>
    public CustomPersonStartPin ConvertLocationToPersonStartPin(object trackPoint)
    {
        // A point that is not a Location yields null. Otherwise only latitude and longitude are
        // copied, so the pin does not share the track's Location instance.
        if (trackPoint is not Location location)
            return null;

        var lat = location.Latitude;
        var lon = location.Longitude;

        var loc = new Location(lat, lon);

        var image = "ic_person_track_start.png";

        var pin = new CustomPersonStartPin
        {
            Location = loc,
            Label = "Start Person",
            ImageSource = ImageSource.FromFile(image),
        };

        return pin;
    }

    /// <summary>
    /// convert a given track point to a start pin
    /// </summary>
    /// <param name="trackPoint">a Location object</param>
    /// <returns>a CustomDogStartPin</returns>
    public CustomDogStartPin ConvertLocationToDogStartPin(object trackPoint)
    {
        // Same as the person start pin: null for a non-Location, and a fresh Location with only
        // the coordinates otherwise.
        if (trackPoint is not Location location)
            return null;

        var lat = location.Latitude;
        var lon = location.Longitude;

        var loc = new Location(lat, lon);

        var image = "ic_dog_track_start.png";

        var pin = new CustomDogStartPin
        {
            Location = loc,
            Label = "Start Dog",
            ImageSource = ImageSource.FromFile(image),
        };

        return pin;
    }

    /// <summary>
    /// Looks up the tapped pin's article by ArticleId in the current Articles, and if it is no
    /// longer there the parameter becomes null. The article is passed out through
    /// SelectedArticleCommandParameter, set before the command runs, while the command itself is
    /// executed with a null argument.
    /// </summary>
    private void ArticlePin_MarkerClicked(object sender, PinClickedEventArgs e)
    {
        if (sender is not CustomArticlePin articlePin)
            return;

        var model = Articles
            .Where(a => a.ArticleId == articlePin.ArticleId)
            .FirstOrDefault();

        SelectedArticleCommandParameter = model;

        if (SelectedArticleCommand?.CanExecute(null) == true)
            SelectedArticleCommand.Execute(null);
    }
}
