/*
 * Turns a comment count into its display text through TrackHelper.
 */
using System.Globalization;
using DogTracks.Helper;

namespace DogTracks.Converters;

/// <summary>
/// Number of comments to text ("1 comment", "3 comments").
/// </summary>
public class IntToCommentsFormatConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Anything that isn't a boxed int, such as null or a long, counts as 0.
        return TrackHelper.FormatSocialCommentsCount(value is int count ? count : 0);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
