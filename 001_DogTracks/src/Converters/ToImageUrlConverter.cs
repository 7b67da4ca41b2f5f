using System.Globalization;

namespace DogTracks.Converters;

/// <summary>
/// URL or local path of an image (may be empty) to an ImageSource; the parameter names the image used
/// when there is none ("light.png|dark.png" picks one by the app theme).
/// </summary>
public class ToImageUrlConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string url && !string.IsNullOrWhiteSpace(url))
            return (ImageSource)url;

        if (parameter is not string fallback || string.IsNullOrEmpty(fallback))
            return null;

        var images = fallback.Split('|');
        var dark = images.Length > 1 && Application.Current?.RequestedTheme == AppTheme.Dark;
        return ImageSource.FromFile(dark ? images[1] : images[0]);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
