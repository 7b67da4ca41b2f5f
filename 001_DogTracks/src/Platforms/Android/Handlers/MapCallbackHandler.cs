/*
 * Receives the Google Map once it is ready, hands it to the custom map handler and marks the
 * handler when the user moves the camera. OnMapReady requests a pin update, stores the native map,
 * then registers this object as camera listener, so camera callbacks start only after readiness.
 */
namespace DogTracks.Platforms.Android;

using DogTracks.Controls;
using Microsoft.Maui.Maps.Handlers;
using Microsoft.Maui.Platform;
using global::Android.Gms.Maps;
using Microsoft.Maui.Controls.Platform.Compatibility;
using GMap = global::Android.Gms.Maps.GoogleMap;
using Map = Microsoft.Maui.Controls.Maps.Map;

internal class MapCallbackHandler : Java.Lang.Object, IOnMapReadyCallback, GMap.IOnCameraMoveStartedListener
{
	private readonly CustomMapHandler mapHandler;
	
	public MapCallbackHandler(IMapHandler mapHandler)
	{
		this.mapHandler = mapHandler as CustomMapHandler;
	}

	public void OnMapReady(GMap googleMap)
	{
		mapHandler.UpdateValue(nameof(Map.Pins));
		mapHandler.NativeMap = googleMap;
		googleMap.SetOnCameraMoveStartedListener(this);
	}

	public void OnCameraMoveStarted(int reason)
	{
		// Only camera moves caused by a user gesture count; moves started by code or animations
		// leave HasManuallyPanned unchanged.
		if (reason == GMap.OnCameraMoveStartedListener.ReasonGesture)
		{
			mapHandler.HasManuallyPanned = true;
        }
    }
}
