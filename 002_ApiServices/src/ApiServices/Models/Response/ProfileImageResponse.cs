/*
 * Holds only an image URL as the reply.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class ProfileImageResponse : Response
    {
        public string ImageUrl { get; set; }
    }
}
