/*
 * Flips a bool in both directions so a two-way binding can use it; null or a non-bool gives true
 * either way.
 */
using System.Globalization;

namespace DogTracks.Converters;

/// <summary>
/// Bool to its inverse.
/// </summary>
public class InvertedBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is not true;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is not true;
    }
}
