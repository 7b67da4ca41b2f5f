/*
 * Holds a dog's name, image and track statistics as observable fields. The toolkit's source
 * generator turns each [ObservableProperty] field into a public property that raises change
 * notifications, so bound views update whenever one is set.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DogTracks.Dog;

public partial class DogEditModel : ObservableObject
{
    [ObservableProperty]
    int? dogId;

    [ObservableProperty]
    string dogName;

    [ObservableProperty]
    string imageUrl;

    [ObservableProperty]
    double totalNofTracks;

    [ObservableProperty]
    double totalLength;

    [ObservableProperty]
    double averageLength;

    [ObservableProperty]
    TimeSpan totalTime;

    [ObservableProperty]
    TimeSpan averageTime;

    [ObservableProperty]
    int totalFlags;

    [ObservableProperty]
    int foundFlags;

    [ObservableProperty]
    int averageFlags;

    [ObservableProperty]
    int averageFlagsFound;
}
