using System.Globalization;
using DogTracks.Helper;

namespace DogTracks.Converters;

/// <summary>
/// UTC date and time to local date and time text.
/// </summary>
public class ToFormattedDateTimeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return DateFormatHelper.FormatDate(value as DateTime?);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
