/*
 * Formats a length in metres through DistanceFormatHelper and shows nothing for null.
 */
using System.Globalization;
using DogTracks.Helper;

namespace DogTracks.Converters;

/// <summary>
/// Length in metres to text in the user's unit.
/// </summary>
public class ToFormatLengthConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
            return string.Empty;

        // With the invariant culture, "12.5" gives 12.5, but "12,5" reads as 125 because the comma
        // is taken as a thousands separator.
        return DistanceFormatHelper.FormatLength(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
