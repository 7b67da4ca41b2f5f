/*
 * Holds an id, author id, name, avatar URL and friend status; the toolkit generates a public
 * property for each field that raises change notifications for bindings.
 */
namespace DogTracks.Track.CompletedTrack
{
    using BrilaTix.Models;
    using global::CommunityToolkit.Mvvm.ComponentModel;

    // ReSharper disable once ClassNeverInstantiated.Global
    public partial class LikeNameViewModel : ObservableObject
    {
        [ObservableProperty] private int id;
        [ObservableProperty] private string? authorId;
        [ObservableProperty] private string? name;
        [ObservableProperty] private string? avatarUrl;
        [ObservableProperty] private FriendStatus friendStatus;
    }
}
