using System;
using Microsoft.Maui.Devices.Sensors;
using Timer = System.Timers.Timer;

namespace DogTracks.Services;

/// <summary>
/// Polls the device location every second and raises OnLocationChanged only for a reading judged
/// better than the previous one.
/// </summary>
public class LocationService_old
{
    const int TIMER_INTERVAL = 1000; // 1 second
    bool _isBusy;

    private readonly Timer _locationCheckTimer;
    private CancellationTokenSource _cancelTokenSource;

    private Location _prevLocation;
    private bool _isCheckingLocation;
    public event EventHandler<LocationChangedEventArgs> OnLocationChanged;
    public class LocationChangedEventArgs : EventArgs
    {
        public Location Location { get; set; }
    }
    private object _lock = new object();

    public LocationService_old()
    {
        _locationCheckTimer= new Timer(TIMER_INTERVAL);
        _locationCheckTimer.Elapsed += OnTimedEvent;
        // The timer starts here. Ticks that occur while nobody subscribes return at once.
        _locationCheckTimer.Enabled = true;

    }

    private async void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
    {
        // _isBusy drops ticks while a lookup runs. A lookup may take up to 10 s against a 1 s
        // timer, so lookups never overlap.
        lock(_lock)
        {
            if (_isBusy) return;
            if (OnLocationChanged == null) return;
            _isBusy = true;
        }
        
        // get current location
        var loc = await GetCurrentLocation();

        if (IsSignificantlyBetterLocation(loc))
        {
            OnLocationChanged?.Invoke(this, new LocationChangedEventArgs { Location = loc });
        }

        // This is stored even when the event is not raised. A failed lookup stores null, so the
        // next non-null reading is always reported.
        _prevLocation = loc;

        lock(_lock)
        {
            _isBusy = false;
        }
    }

    /// <summary>
    /// effectively if our new location is a few seconds newer than the previous one,
    /// or if it's more accurate than the previous one, then we discard that previous one (return true)
    /// and use the new one
    /// </summary>
    /// <param name="location"></param>
    /// <returns></returns>
    bool IsSignificantlyBetterLocation(Location location)
    {
        // Order matters. A reading more than 5 s newer wins even if less accurate. With a previous
        // accuracy of 10 m, a new one under 8 m wins and one over 11 m loses. Between those, it
        // wins only if it moved more than 2 m. A null accuracy makes both accuracy comparisons
        // false.
        if (location == null) return false;
        if (_prevLocation == null) return true;

        // This is reference equality, so only the identical instance is rejected here.
        if (_prevLocation == location) return false;

        // if reported location is newer than current one a few seconds newer
        // then return true, else false
        if (location.Timestamp > _prevLocation.Timestamp.AddSeconds(5))
            return true;

        // if reported location is more accurate than current
        // then return true, else false
        if (location.Accuracy < _prevLocation.Accuracy * 0.8 && location.Accuracy != null && _prevLocation.Accuracy != null)
            return true;

        // if reported location is less accurate than current
        // then return false
        if (location.Accuracy > _prevLocation.Accuracy * 1.1 && location.Accuracy != null && _prevLocation.Accuracy != null)
            return false;

        // if reported location is more than 2 meters away
        // return true else false
        if ( _prevLocation.CalculateDistance(location, DistanceUnits.Kilometers) * 1000 > 2)
            return true;

        return false;
    }

    /// <summary>
    /// get last location, may be 'cached'
    /// </summary>
    /// <returns></returns>
    public async Task<Location> GetCachedLocation()
    {
        try
        {
            // Any exception yields null, so callers must handle null.
            return await Geolocation.Default.GetLastKnownLocationAsync();
        }
        catch (Exception)
        {
        }
        return null;
    }

    /// <summary>
    /// Get latest location
    /// </summary>
    /// <returns></returns>
    public async Task<Location> GetCurrentLocation()
    {
        try
        {
            _isCheckingLocation = true;
            // Best accuracy, giving up after 10 seconds.
            var request = new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(10));

            _cancelTokenSource = new CancellationTokenSource();

            return await Geolocation.Default.GetLocationAsync(request, _cancelTokenSource.Token);
        }
        catch (Exception)
        {
            // Catch one of the following exceptions:
            //   GPS Hardware Disabled: FeatureNotEnabledException
            //   GPS Permission Denied: PermissionException
            //   GPS Location Unavailable: Exception
        }
        finally
        {
            _isCheckingLocation = false;
        }
        return null;

    }

    public double DistanceBetweenLocations(Location fromLocation, Location toLocation)
    {
        if (fromLocation == null || toLocation == null)
            return 0;

        // CalculateDistance returns kilometres, so 0.0025 km gives 2.5 m. A null endpoint gives 0.
        return Location.CalculateDistance(fromLocation, toLocation, DistanceUnits.Kilometers) * 1000;
    }

}
