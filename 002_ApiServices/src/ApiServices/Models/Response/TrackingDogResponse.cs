/*
 * Minimal dog summary: id, name and image URL, without owner.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class TrackingDogResponse
    {
        public int Id;

        public string Name;
        public string ImageUrl;
    }
}
