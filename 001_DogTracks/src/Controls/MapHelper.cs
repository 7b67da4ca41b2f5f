using Microsoft.Maui.Maps;

namespace DogTracks.Controls;

/// <summary>
/// Builds map viewports from locations, with spans in degrees around a central point.
/// </summary>
public static class MapHelper
{
    public static MapSpan? CreateMapSpan(List<Microsoft.Maui.Devices.Sensors.Location> locations)
    {
        // An empty list returns null rather than a span, so the caller must handle that before
        // setting the map region.
        if (!locations.Any())
        {
            return null;
        }

        // Calculate the bounding box for all the pins (locations)
        double minLatitude = locations.Min(x => x.Latitude);
        double minLongitude = locations.Min(y => y.Longitude);
        double maxLatitude = locations.Max(x => x.Latitude);
        double maxLongitude = locations.Max(y => y.Longitude);
		
		// Corners come from the minimum and maximum of each axis separately, so they need not
		// match any recorded point.
		var SouthWest = new Microsoft.Maui.Devices.Sensors.Location(minLatitude, minLongitude);
		var NorthEast = new Microsoft.Maui.Devices.Sensors.Location(maxLatitude, maxLongitude);
		
        return CreateMapSpan(SouthWest, NorthEast, 1.2);
    }

    public static MapSpan CreateMapSpan(Microsoft.Maui.Devices.Sensors.Location location1, Microsoft.Maui.Devices.Sensors.Location location2, double padding)
    {
        // calculate center of map from given points
        double centerLatitude = (location1.Latitude + location2.Latitude) / 2;
        double centerLongitude = (location1.Longitude + location2.Longitude) / 2;

        // calculate the distance (in degrees) between the two points
        double distanceLatitude = Math.Abs(location1.Latitude - location2.Latitude);
        // Absolute differences give the same span whichever point is passed first.
        double distanceLongitude = Math.Abs(location1.Longitude - location2.Longitude);

        // apply a padding to the distance to ensure that the markers are not at the edge of the map
        double paddedDistanceLatitude = distanceLatitude * padding * padding;
        double paddedDistanceLongitude = distanceLongitude * padding;

        return new MapSpan(new Microsoft.Maui.Devices.Sensors.Location(centerLatitude, centerLongitude), paddedDistanceLatitude, paddedDistanceLongitude);
    }
	
    internal static MapSpan CreateMapSpan(Microsoft.Maui.Devices.Sensors.Location location, Distance distance)
    {
        // Here the extent is a radius around the point rather than degrees between two corners.
        return MapSpan.FromCenterAndRadius(
            new Microsoft.Maui.Devices.Sensors.Location(location.Latitude, location.Longitude),
            distance);
    }
}
