/*
 * Turns a TimeSpan into short duration text through DateFormatHelper.
 */
using System.Globalization;
using DogTracks.Helper;

namespace DogTracks.Converters;

/// <summary>
/// TimeSpan to a short duration text.
/// </summary>
public class ToFormatDurationShortConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null or any value that isn't a TimeSpan gives empty text.
        if (value is not TimeSpan duration)
            return string.Empty;

        return DateFormatHelper.FormatDurationShort(duration);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
