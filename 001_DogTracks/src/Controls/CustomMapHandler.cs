/*
 * Android map handler that replaces how pins are drawn. Each pin change removes every tracked
 * marker and rebuilds the set from the map's pins. The three custom pin types first load their
 * image asynchronously, set it as the marker icon, and only then add the marker. A version counter
 * stops image loads from an older pin set from adding markers. ConnectHandler asks for the native
 * map through a callback object. RotateMap needs NativeMap to be set first.
 */
#pragma warning disable IDISP006
#pragma warning disable IDE1006

using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics.Drawables;
using DogTracks.Platforms.Android;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Maps.Handlers;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Storage;

namespace DogTracks.Controls;

public class CustomMapHandler : MapHandler
{
	public List<Marker> Markers { get; } = new List<Marker>();
	/// <summary>
	/// Counts pin rebuilds. Each pending image callback captures the value from its own rebuild.
	/// </summary>
	private int _pinsVersion;
	
    /// <summary>
    /// Starts from the base mapper and overrides only the "Pins" key, so pin updates go to MapPins.
    /// </summary>
    public static readonly IPropertyMapper<IMap, IMapHandler> CustomMapper = new PropertyMapper<IMap, IMapHandler>(Mapper)
    {
#pragma warning disable CS0618 // Type or member is obsolete
        ["Pins"] = MapPins,
#pragma warning restore CS0618 // Type or member is obsolete
    };

    public CustomMapHandler()
        : base(CustomMapper, CommandMapper)
    {
    }
    
    public bool HasManuallyPanned { get; set; } = false;
    public GoogleMap NativeMap {get; internal set;}


    /// <summary>
    /// Keeps the current zoom, sets tilt to 0 and bearing to the given degrees, and animates over
    /// 1000 ms. If NativeMap is not set yet, this throws.
    /// </summary>
    public void RotateMap(double lat, double lng, float degrees)
    {
        var currentZoom = NativeMap.CameraPosition.Zoom;
        var rotatedCameraUpdate = CameraUpdateFactory.NewCameraPosition(new CameraPosition(new LatLng(lat, lng), currentZoom, 0, degrees));
        NativeMap.AnimateCamera(rotatedCameraUpdate, 1000, null);
    }
    	
    protected override void ConnectHandler(MapView platformView)
    {
        base.ConnectHandler(platformView);
		
	    platformView.SetLayerType(Android.Views.LayerType.Hardware, null);
		
		var handler = new MapCallbackHandler(this);
        PlatformView.GetMapAsync(handler);
    }
	
	private static void MapPins(IMapHandler handler, IMap map)
    {
        // Only this handler type tracks Markers, so other handlers ignore pin changes here.
        if (handler is CustomMapHandler platformHandler)
        {
            foreach (var marker in platformHandler.Markers)
            {
                // Markers must be removed from the native map before the list is cleared.
                // Otherwise they would stay drawn with no reference left to remove them.
                marker.Remove();
            }
            platformHandler.Markers.Clear();

            platformHandler.AddPins(map.Pins);
        }
    }
	
    void AddPins(IEnumerable<IMapPin> mapPins)
    {
        // Pins that arrive before the native map or context exist are skipped, not queued.
        if (Map == null || MauiContext == null)
        {
            return;
        }
		
        var pinsVersion = ++_pinsVersion; // a later pins change drops the image loads of this one
        foreach (var pin in mapPins)
        { 
            var markerHandler = pin.ToHandler(MauiContext) as IMapPinHandler;

            if(markerHandler != null)
            {
                var markerOption = markerHandler.PlatformView as MarkerOptions;

                // Custom pins are added only when their image load completes, so they can appear
                // after plain pins and in any order.
                if (pin is CustomArticlePin customArticlePin)
                {
                    customArticlePin.ImageSource.LoadImage(MauiContext, result =>
                    {
                        if (result?.Value is BitmapDrawable drawable)
                        {
                            // Change the icon
                            markerOption.SetIcon(BitmapDescriptorFactory.FromBitmap(drawable.Bitmap));
                            // Anchor (0.1, 1.0) puts the pin position 10% in from the icon's left
                            // edge, at its bottom.
                            markerOption.Anchor(0.100f, 1.0f); // Moves arrow so it displays the correct pin
                        }

                        // Example: two quick pin changes raise the counter 1→2. A round-1 load
                        // that finishes later sees 1 ≠ 2 and adds nothing.
                        if (pinsVersion == _pinsVersion)
                            AddMarker(Map, pin, Markers, markerOption);
                    });
                    
	            } 
	            else if (pin is CustomPersonStartPin customPersonStartPin) 
	            {
					
	                customPersonStartPin.ImageSource.LoadImage(MauiContext, result =>
	                {				
	                    // If loading fails or gives no bitmap, the marker is still added with the
	                    // default icon.
	                    if (result?.Value is BitmapDrawable drawable)
	                    {
	                        // Change the icon
	                        markerOption.SetIcon(BitmapDescriptorFactory.FromBitmap(drawable.Bitmap));
	                    }

	                    if (pinsVersion == _pinsVersion)
	                        AddMarker(Map, pin, Markers, markerOption);
	                });
	                
	            }
	            else if (pin is CustomDogStartPin customDogStartPin)
	            {			
	                customDogStartPin.ImageSource.LoadImage(MauiContext, result =>
	                {				
	                    if (result?.Value is BitmapDrawable drawable)
	                    {
	                        // Change the icon
	                        markerOption.SetIcon(BitmapDescriptorFactory.FromBitmap(drawable.Bitmap));
	                    }

	                    if (pinsVersion == _pinsVersion)
	                        AddMarker(Map, pin, Markers, markerOption);
	                });
	                
	            }					
	            else
                {
	                // Plain pins are added right away, with their default options.
	                AddMarker(Map, pin, Markers, markerOption);
                }
            }
        }
    }

	/// <summary>
	/// Stores the native marker id on the pin and tracks the marker so the next MapPins call can
	/// remove it.
	/// </summary>
	private static void AddMarker(GoogleMap map, IMapPin pin, List<Marker> markers, MarkerOptions markerOption)
	{
		var marker = map.AddMarker(markerOption);
		pin.MarkerId = marker.Id;

		markers.Add(marker);
	}
}
