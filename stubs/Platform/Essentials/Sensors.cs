// Stand-in for MAUI Essentials Location (Microsoft.Maui.Devices.Sensors): a GPS position and the haversine distance between two.
namespace Microsoft.Maui.Devices.Sensors;

public enum DistanceUnits
{
    Kilometers,
    Miles
}

public partial class Location
{
    private const double EarthRadiusKm = 6371;
    private const double KmPerMile = 1.609344;

    public Location() { }

    public Location(double latitude, double longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
        Timestamp = DateTimeOffset.UtcNow;
    }

    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double? Altitude { get; set; }
    public double? Accuracy { get; set; }
    public double? Course { get; set; }
    public double? Speed { get; set; }
    public DateTimeOffset Timestamp { get; set; }

    public static double CalculateDistance(double latitudeStart, double longitudeStart, Location locationEnd, DistanceUnits units) =>
        CalculateDistance(latitudeStart, longitudeStart, locationEnd.Latitude, locationEnd.Longitude, units);

    public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
    {
        double Rad(double degrees) => degrees * Math.PI / 180;
        var dLat = Rad(latitudeEnd - latitudeStart);
        var dLon = Rad(longitudeEnd - longitudeStart);
        var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                Math.Cos(Rad(latitudeStart)) * Math.Cos(Rad(latitudeEnd)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        var km = EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        return units == DistanceUnits.Miles ? km / KmPerMile : km;
    }
}
