/*
 * Formats a temperature in °C through TemperatureFormatHelper and passes null through unchanged.
 */
using System.Globalization;
using DogTracks.Helper;

namespace DogTracks.Converters;

/// <summary>
/// Temperature in °C to text in the user's unit.
/// </summary>
public class TemperatureConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A numeric string such as "21.5" is read with the invariant culture; text that isn't a
        // number throws FormatException.
        return TemperatureFormatHelper.Format(value == null ? null : System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
