/*
 * Holds one article's position on a track, its distances and whether it has been found.
 */
using Microsoft.Maui.Controls.Maps;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DogTracks.Track;

public partial class ArticleLocation : ObservableObject
{
    public long? ArticleId;
    public Location Location;
    /// <summary>
    /// ObservableProperty generates DistanceFromPrevArticle, DistanceFromStart and IsFound, which
    /// raise change notifications; ArticleId and Location stay plain fields without notification.
    /// </summary>
    [ObservableProperty]
    public double distanceFromPrevArticle;
    [ObservableProperty]
    public double distanceFromStart;
    [ObservableProperty]
    public bool isFound;

    public ArticleLocation(long? articleId, Location location, double distanceFromPrevArticle, double distanceFromStart, bool isFound = false)
    {
        ArticleId = articleId;
        Location = location;
        DistanceFromPrevArticle = distanceFromPrevArticle;
        DistanceFromStart = distanceFromStart;
        IsFound = isFound;
    }
}
