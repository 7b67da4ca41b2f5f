/*
 * Weather and wind choices; eWeather and eWind each keep NA (0) and None as separate values.
 */
namespace BrilaTix.Enums;

public enum eWeather
{
    NA,
    Sun,
    Cloud,
    Rain,
    Snow,
    None
}

public enum eWind
{
    NA,
    Calm,
    Medium,
    Strong,
    None
}

public enum eWindDirection
{
    N,
    NE,
    E,
    SE,
    S,
    SW,
    W,
    NW,
    None
}
