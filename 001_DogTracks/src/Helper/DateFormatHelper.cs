/*
 * Turns second counts or time spans into localized duration text in a long and a short form, and
 * turns optional UTC dates into local date-time text. Each duration form shows only the two
 * largest units: days and hours, hours and minutes, or minutes and seconds.
 */
using DogTracks.Resources.Localization;

namespace DogTracks.Helper;

public static class DateFormatHelper
{
    public static string FormatDuration(int seconds)
    {
        // For example, 3725 seconds becomes 1 hour, 2 minutes and 5 seconds, which prints as 1 and
        // 2 with the hour and minute labels.
        return FormatDuration(new TimeSpan(0, 0, seconds));
    }

    public static string FormatDuration(TimeSpan duration)
    {
        if (duration.Days > 0)
        {
            return $"{duration:%d}{AppRes.Date_DayShort} {duration:%h}{AppRes.Date_Hour}";
        }
        else if (duration.Hours > 0)
        {
            return $"{duration:%h}{AppRes.Date_HourShort} {duration:%m}{AppRes.Date_Minute}";
        }
        else
        {
            // Under one hour, seconds use the two-digit ss pattern, so 65 seconds shows minutes 1
            // and seconds 05.
            return $"{duration:%m}{AppRes.Date_Minute} {duration:ss}{AppRes.Date_Second}";
        }
    }

    public static string FormatDurationShort(int seconds)
    {
        return FormatDurationShort(new TimeSpan(0, 0, seconds));
    }

    public static string FormatDurationShort(TimeSpan duration)
    {
        if (duration.Days > 0)
        {
            return $"{duration:%d}{AppRes.Date_DayShort} {duration:%h}{AppRes.Date_HourShort}";
        }
        else if (duration.Hours > 0)
        {
            return $"{duration:%h}{AppRes.Date_HourShort} {duration:%m}{AppRes.Date_MinuteShort}";
        }
        else
        {
            // The short form under an hour is clock-style, so 125 seconds gives 2:05.
            return $"{duration:%m}:{duration:ss}";
        }
    }

    /// <summary>
    /// Returns null when there is no value. ToLocalTime treats a value of unspecified kind as UTC,
    /// and "g" uses the current culture's short date and short time.
    /// </summary>
    internal static string FormatDate(DateTime? dateTimeUtc)
    {
        if (!dateTimeUtc.HasValue)
            return null;

        DateTime localTime = dateTimeUtc.Value.ToLocalTime();
        return localTime.ToString("g");
    }
}
