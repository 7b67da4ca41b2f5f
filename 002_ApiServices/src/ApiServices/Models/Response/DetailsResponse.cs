/*
 * API response with a user's id, first and last name, and image URL.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class DetailsResponse : Response
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ImageUrl { get; set; }
    }
}
