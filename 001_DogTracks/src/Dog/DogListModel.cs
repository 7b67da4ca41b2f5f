/*
 * Observable row data for a dog list: id, name and image path, each raising change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DogTracks.Dog;

public partial class DogListModel : ObservableObject
{
    [ObservableProperty]
    public int dogId;

    [ObservableProperty]
    public string? dogName;

    [ObservableProperty]
    public string? imageUrl;
}
