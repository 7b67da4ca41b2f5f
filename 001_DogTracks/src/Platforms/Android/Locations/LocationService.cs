/*
 * Turns raw GPS fixes into filtered location events for the app. InitLocations starts a foreground
 * service and subscribes this object to GPS updates; each fix arriving in OnLocationChanged is
 * converted to a MAUI Location, screened by GetNewLocationToUse against the last accepted fix, and
 * raised through OnLocationChangedEvent with a HasMoved flag. Dispose stops the service and the
 * subscription. GetCachedLocation, GetCurrentLocation and DistanceBetweenLocations are standalone
 * helpers over MAUI Geolocation.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Extensions;
using Android.Locations;
using Android.OS;
using Android.Views;
using AndroidX.Core.Content;
using DogTracks.Services;
using BrilaTix.Services;
using Microsoft.Maui.ApplicationModel;
using MLocation = Microsoft.Maui.Devices.Sensors.Location;

namespace DogTracks.Locations;

public class LocationService : Java.Lang.Object, ILocationListener, IDisposable
{
	LocationManager _locationManager;
	Intent _foregroundService;
	private readonly IMessageService _messageService;
	private readonly ILocalizer _localizer;

	CancellationTokenSource _cancelTokenSource;

	/// <summary>
	/// Last fix passed on to listeners; the baseline for the accuracy and time comparisons in
	/// GetNewLocationToUse.
	/// </summary>
	MLocation _prevLocation;

	/// <summary>
	/// Last fix judged to be real movement; HasMoved is measured from here rather than from
	/// _prevLocation, so small steps add up until they pass the threshold.
	/// </summary>
	MLocation _prevMovedLocation;

	/// <summary>
	/// Best fix, meaning lowest Accuracy value, seen while waiting out a run of worse-accuracy
	/// fixes; paired with _bestTimeoutStart, when that wait began.
	/// </summary>
	private MLocation _bestTimeoutLocation;
	private DateTimeOffset? _bestTimeoutStart;
	
	public event EventHandler<LocationChangedEventArgs> OnLocationChangedEvent;

	public LocationService(IMessageService messageService, ILocalizer localizer)
	{
		_messageService = messageService;
		_localizer = localizer;
	}
	
	public void InitLocations()
	{
		_locationManager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
		
		_foregroundService = new Intent(Android.App.Application.Context, typeof(ForegroundService));
		_foregroundService.SetAction(ForegroundService.STARTFOREGROUND_ACTION);
		Android.App.Application.Context.StartForegroundService(_foregroundService);

		// GPS provider only, at most one update every 100 ms and only after 0.5 m of movement;
		// callbacks arrive in OnLocationChanged.
		_locationManager.RequestLocationUpdates(LocationManager.GpsProvider, 100L, 0.5f, this);
    }

	private void StopLocationManager()
	{
		if (_foregroundService != null)
		{
            Android.App.Application.Context.StopService(_foregroundService);
        }
		
        if (_locationManager == null)
            return;

        _locationManager.RemoveUpdates(this);

        _locationManager = null;
    }

    public void OnProviderDisabled(string provider)
    {
    }

    public void OnProviderEnabled(string provider)
    {
    }

    public void OnStatusChanged(string provider, Availability status, Bundle extras)
    {
    }

    public void OnLocationChanged(global::Android.Locations.Location newLocation)
    {
		MLocation result = new MLocation
		{
			Latitude = newLocation.Latitude,
			Longitude = newLocation.Longitude,
			Altitude = newLocation.Altitude,
			Accuracy = newLocation.Accuracy,
			Course = newLocation.Bearing,
			Speed = newLocation.Speed,
			Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(newLocation.Time)
		};
		
		HandleNewLocation(result);
	}

    public async Task<MLocation> GetCachedLocation()
	{
		try
		{
			return await Geolocation.Default.GetLastKnownLocationAsync();
		}
		catch (Exception ex)
		{
			return null;
		}
	}

	/// <summary>
	/// Waits up to 10 seconds for a best-accuracy fix; any exception yields null. Each call
	/// replaces _cancelTokenSource with a new source.
	/// </summary>
	public async Task<MLocation> GetCurrentLocation()
	{
		try
		{
			var request = new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(10)); 

			_cancelTokenSource = new CancellationTokenSource();

			return await Geolocation.Default.GetLocationAsync(request, _cancelTokenSource.Token);
		}
		catch (Exception ex)
		{
			return null;
		}
	}

	/// <summary>
	/// Returns metres, e.g. 0.25 km becomes 250; a null on either side gives 0.
	/// </summary>
	public static double DistanceBetweenLocations(MLocation fromLocation, MLocation toLocation)
	{
		if (fromLocation == null || toLocation == null)
		    return 0;

		var result = MLocation.CalculateDistance(fromLocation, toLocation, DistanceUnits.Kilometers);

		return result * 1000; //Need in meter
	}

	#region Helpers

	private void HandleNewLocation(MLocation location)
	{
		// With no subscribers the fix is dropped before filtering, so _prevLocation and
		// _prevMovedLocation do not advance.
		if (OnLocationChangedEvent == null) return;

		var newLocation = GetNewLocationToUse(location);

		if (newLocation != null)
		{
			// Threshold is half the reported accuracy radius but at least 1 m: accuracy 10 m needs
			// more than 5 m from _prevMovedLocation, accuracy 1 m needs more than 1 m. The first
			// accepted fix always counts as moved.
			var hasMoved = _prevMovedLocation == null || newLocation.CalculateDistance(_prevMovedLocation, DistanceUnits.Kilometers) * 1000 > Math.Max(1, newLocation.Accuracy.Value / 2);

			if (hasMoved)
			{
				_prevMovedLocation = newLocation;
			}
			
			OnLocationChangedEvent?.Invoke(this, new LocationChangedEventArgs()
			{ Location = newLocation, HasMoved = hasMoved });

			_prevLocation = newLocation;

			Console.WriteLine($@"New location update: Lat:{ newLocation.Latitude}, Long:{ newLocation.Longitude}, Alt:{ newLocation.Altitude}, Acc:{ newLocation.Accuracy}");
		}
    }

	/// <summary>
	/// Returns the fix to publish, or null to drop it. The very first fix is accepted whatever its
	/// accuracy; later fixes worse than 30 m are dropped. Fixes more than 5 s after the last
	/// accepted one take the stale-time branch, others the accuracy comparison.
	/// </summary>
	private MLocation GetNewLocationToUse(MLocation location)
	{
		if (location == null)
			return null;

		if (_prevLocation == null)
			return location;

        // sort out dodgy location values
        if (location.Accuracy > 30) //Too low accuracy
            return null; 
		
		if (_prevLocation == location)
			return null;

        bool updateAccepted = false;
        // Example: last fix 10 m at t=0, new fix at t=6 with 12 m (over 11) becomes the candidate
        // and starts the wait at t=6; a worse fix at t=6.5 is still held, and the first worse fix
        // at t>=7 publishes the best candidate seen. A fix within 1.1 times the old accuracy is
        // returned at once and clears the wait.
        if (location.Timestamp > _prevLocation.Timestamp.AddSeconds(5))
        {
            if (location.Accuracy > _prevLocation.Accuracy * 1.1) // Switching position with worse accuracy
            {
                if (_bestTimeoutLocation == null || location.Accuracy < _bestTimeoutLocation.Accuracy)
                {
                    _bestTimeoutLocation = location;
                }

                if (_bestTimeoutStart == null)
                {
                    _bestTimeoutStart = location.Timestamp;
                }

                if (location.Timestamp < _bestTimeoutStart.Value.AddSeconds(1))
                {
                    return null;
                }
                location = _bestTimeoutLocation;
            }
            
            _bestTimeoutLocation = null;
            _bestTimeoutStart = null;

            return location;
        }

        // The middle band is accepted too, so in effect only fixes worse than 110% are rejected:
        // with a last accuracy of 10 m, 11 m passes and 11.5 m is dropped.
        if (location.Accuracy < _prevLocation.Accuracy * 0.8)//accept as better position
        {
            updateAccepted = true;
        }
        else if (location.Accuracy > _prevLocation.Accuracy * 1.1) // Switching position with worse accuracy
        {
            updateAccepted = false;
        }
        else
        {
            updateAccepted = true;
        }

        if (!updateAccepted)
        {
            return null; // go back to waiting for a good fix
        }

        return location;
    }
    #endregion

    /// <summary>
    /// Stops the foreground service and GPS updates before releasing the Java peer.
    /// </summary>
    public void Dispose()
    {
	    StopLocationManager();
        base.Dispose();
    }
}

/// <summary>
/// Location is the accepted fix; HasMoved is true when it passed the movement threshold or is the
/// first accepted fix.
/// </summary>
public class LocationChangedEventArgs : EventArgs
{
    public bool HasMoved { get; set; }

    public MLocation Location { get; set; }
}
