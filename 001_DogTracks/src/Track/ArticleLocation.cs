using Microsoft.Maui.Controls.Maps;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DogTracks.Track;

public partial class ArticleLocation : ObservableObject
{
    public long? ArticleId;
    public Location Location;
    [ObservableProperty]
    public double distanceFromPrevArticle;
    [ObservableProperty]
    public double distanceFromStart;
    [ObservableProperty]
    public bool isFound;

    public ArticleLocation(long? articleId2, Location location2, double distanceFromPrevArticle2, double distanceFromStart2, bool isFound2 = false)
    {
        ArticleId = articleId2;
        Location = location2;
        DistanceFromPrevArticle = distanceFromPrevArticle2;
        DistanceFromStart = distanceFromStart2;
        IsFound = isFound2;
    }
}
