/*
 * Turns a duration held as an int number of seconds into short text through DateFormatHelper.
 */
using System.Globalization;
using DogTracks.Helper;

namespace DogTracks.Converters;

/// <summary>
/// Duration in seconds to a short duration text.
/// </summary>
public class IntToFormatDurationShortConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null or any other type, a long included, gives empty text rather than a zero duration.
        if (value is not int seconds)
            return string.Empty;

        return DateFormatHelper.FormatDurationShort(seconds);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
