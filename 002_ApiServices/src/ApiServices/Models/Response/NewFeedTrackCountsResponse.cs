/*
 * Holds one nullable count of new tracks; it stays null until set.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class NewFeedTrackCountsResponse : Response
    {
        public int? NewTracks;
    }
}
