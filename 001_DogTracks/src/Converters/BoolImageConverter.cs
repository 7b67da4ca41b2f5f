using System.Globalization;

namespace DogTracks.Converters;

/// <summary>
/// Bool to an image name: the parameter "on.png|off.png" gives the image for true and for false.
/// </summary>
public class BoolImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var images = (parameter as string ?? string.Empty).Split('|');
        var image = value is true ? images[0] : images[^1];
        return ImageSource.FromFile(image);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
