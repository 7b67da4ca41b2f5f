/*
 * Maps a resource key to its text in AppRes.Culture for one-way bindings; ConvertBack throws.
 */
using System.Globalization;
using DogTracks.Resources.Localization;

namespace DogTracks.Converters;

/// <summary>
/// Resource key to its localized text.
/// </summary>
public class LocalizationConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var key = value?.ToString();
        if (string.IsNullOrEmpty(key))
            return string.Empty;

        // A key with no resource entry is shown as the key text itself rather than as blank text.
        // A null or empty key gives an empty string above.
        return AppRes.ResourceManager.GetString(key, AppRes.Culture) ?? key;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
