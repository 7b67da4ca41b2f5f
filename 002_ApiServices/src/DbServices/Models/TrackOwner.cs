/*
 * A plain data holder for a track owner's id, names and image URL.
 */
namespace BrilaTix.DbServices.Models
{
    public class TrackOwner
    {
        public string Id;
        public string FirstName;
        public string LastName;
        public string ImageUrl;
    }
}
