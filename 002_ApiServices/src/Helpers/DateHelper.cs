/*
 * Converts between strings and DateTime values and shifts between UTC and local time using the
 * framework's kind rules. ToUniversalTime treats Unspecified as local, and ToLocalTime treats it
 * as UTC. Parsers return null for empty or unparsable text, and formatters return null for null
 * input.
 */
using System.Globalization;

namespace BrilaTix.Helpers;
public static class DateHelper
{
	/// <summary>
	/// Returns true only when both values exist and firstDate is at least one second after
	/// secondDate. When both are null, the lifted subtraction gives null and the comparison is
	/// false. Example: 10:00:02 minus 10:00:00 is 2 s, so true; swapped, it is -2 s, so false.
	/// </summary>
	public static bool CompareDates(DateTime? firstDate, DateTime? secondDate)
	{
		if (!firstDate.HasValue && secondDate.HasValue)
		{
			return false;
		}
		if (firstDate.HasValue && !secondDate.HasValue)
		{
			return false;
		}

        var timeSpan = firstDate - secondDate;
        var margin = TimeSpan.FromSeconds(1);
        return timeSpan >= margin;
    }

    public static DateTime? FormatDateTimeZ(string dateTimeUtc)
    {
        if (string.IsNullOrWhiteSpace(dateTimeUtc))
        {
            return null;
        }

        // Appending Z makes DateTime.Parse read the text as UTC rather than as local time.
        if (!dateTimeUtc.EndsWith("Z"))
        {
            dateTimeUtc = $"{dateTimeUtc}Z";
        }

        return FormatDateTime(dateTimeUtc);
    }

    public static DateTime? FormatDateTime(string dateTimeUtc)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(dateTimeUtc))
            {
                return null;
            }
            // Text without an offset parses as Unspecified, which ToUniversalTime treats as local;
            // any parse failure is caught below and gives null.
            var date = DateTime.Parse(dateTimeUtc).ToUniversalTime();
            return date;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static string FormatDateTime(DateTime? dateTime, bool alreadyUtc = false)
    {
        if (dateTime == null)
        {
            return null;
        }
        // alreadyUtc skips the conversion, so the clock value is written as given; the pattern
        // always ends in a literal Z.
        var utc = alreadyUtc ? dateTime.Value : dateTime.Value.ToUniversalTime();
        return utc.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", CultureInfo.InvariantCulture);
    }

    public static string FormatDateTimeSQLite(DateTime? dateTime)
    {
        if (dateTime == null)
        {
            return null;
        }
        // There is no time-zone conversion and fractional seconds are dropped; the invariant
        // culture keeps digits and separators fixed.
        return dateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    public static DateTime UtcDateTimeToLocal(string stringUtc)
    {
        // The parsed clock value is relabelled as UTC without shifting it, and only then converted
        // to local.
        var utc = DateTime.SpecifyKind(DateTime.Parse(stringUtc), DateTimeKind.Utc);
        return utc.ToLocalTime();
    }

    public static DateTime UtcDateTimeToLocal(DateTime dateUtc)
    {
        var utc = DateTime.SpecifyKind(dateUtc, DateTimeKind.Utc);
        return utc.ToLocalTime();
    }

    public static DateTime CUtcToLocal(DateTime dateTime)
    {
        return dateTime.ToLocalTime();
    }

    public static DateTime? CUtcToLocal(DateTime? dateTime)
    {
        if (dateTime == null)
        {
            return null;
        }
        return CUtcToLocal(dateTime.Value);
    }

    public static DateTime CLocalToUtc(DateTime dateTime)
    {
        return dateTime.ToUniversalTime();
    }

    public static DateTime? CLocalToUtc(DateTime? dateTime)
    {
        if (dateTime == null)
        {
            return null;
        }
        return CLocalToUtc(dateTime.Value);
    }

    public static DateTime? SpecifyKind(DateTime? dateTime, DateTimeKind dateTimeKind)
    {
        if (dateTime == null)
        {
            return null;
        }
        return DateTime.SpecifyKind(dateTime.Value, dateTimeKind);
    }

    public static double SecondsDiff(string date1, string date2)
    {
        // The absolute value makes argument order irrelevant; unparsable input throws.
        var timespan = DateTime.Parse(date1) - DateTime.Parse(date2);
        return Math.Abs(timespan.TotalSeconds);
    }
}
