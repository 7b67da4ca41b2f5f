/*
 * Sorts a GPS accuracy reading into one of four levels: none (exactly 0), good (above 0 and under
 * 6), low (6 up to 11) or bad (11 and above).
 */
namespace DogTracks.Helper;

public static class GpsHelper
{
    public static bool NoGps(double accuracy)
    {
        return accuracy == 0;
    }

    public static bool GoodGps(double accuracy)
    {
        return accuracy > 0 && accuracy < 6;
    }

    public static bool LowGps(double accuracy)
    {
        return accuracy >= 6 && accuracy < 11;
    }

    public static bool BadGps(double accuracy)
    {
        return accuracy >= 11;
    }
}
