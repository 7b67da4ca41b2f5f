using System.Globalization;
using DogTracks.Helper;

namespace DogTracks.Converters;

/// <summary>
/// The parameter (a distance in the user's unit, e.g. "50") to text with the long unit name.
/// </summary>
public class ToFormatDistanceLongConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var distance = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        return DistanceFormatHelper.FormatDistanceInUnitLong(distance);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
