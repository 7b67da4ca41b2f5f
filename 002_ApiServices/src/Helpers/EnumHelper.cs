/*
 * Maps track, weather and wind enums to upper-case strings and back. Parsing ignores case, so the
 * upper-case output round-trips. Text that fails to parse, including null, falls back to a fixed
 * member: Normal, NA, N or Completed.
 */
using BrilaTix.Enums;

namespace BrilaTix.Helpers;

public static class EnumHelper
{
    public static string ParseVisibility(eTrackVisibility visibility)
    {
        return visibility.ToString().ToUpper();
    }

    public static eTrackVisibility ParseVisibility(string visibility)
    {
        if(!Enum.TryParse(visibility, true, out eTrackVisibility result))
        {
            result = eTrackVisibility.Normal;
        }
        return result;
    }

    public static string ParseWeather(eWeather? weather)
    {
        // A null value is written as NA; wind direction likewise defaults to N.
        return (weather ?? eWeather.NA).ToString().ToUpper();
    }

    public static eWeather? ParseWeather(string weather)
    {
        // Enum.TryParse also accepts numeric text, which can yield a value outside the named
        // members.
        return Enum.TryParse(weather, true, out eWeather result) ? result : eWeather.NA;
    }

    public static string ParseWind(eWind? wind)
    {
        return (wind ?? eWind.NA).ToString().ToUpper();
    }

    public static eWind? ParseWind(string wind)
    {
        return Enum.TryParse(wind, true, out eWind result) ? result : eWind.NA;
    }

    public static string ParseWindDirection(eWindDirection? windDirection)
    {
        return (windDirection ?? eWindDirection.N).ToString().ToUpper();
    }

    public static eWindDirection? ParseWindDirection(string windDirection)
    {
        return Enum.TryParse(windDirection, true, out eWindDirection result) ? result : eWindDirection.N;
    }

    public static eTrackState ParseState(string value)
    {
        if (!Enum.TryParse(value, true, out eTrackState result))
        {
            result = eTrackState.Completed;
        }
        return result;
    }

    public static string ParseState(eTrackState state)
    {
        return state.ToString().ToUpper();
    }
}
