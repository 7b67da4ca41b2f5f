/*
 * Turns a like count into its display text through TrackHelper.
 */
using System.Globalization;
using DogTracks.Helper;

namespace DogTracks.Converters;

/// <summary>
/// Number of likes to text ("1 like", "3 likes").
/// </summary>
public class IntToLikesFormatConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null or any value that isn't an int counts as 0.
        return TrackHelper.FormatSocialLikesCount(value is int count ? count : 0);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
