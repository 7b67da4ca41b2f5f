/*
 * Holds only an access token string as the request's input.
 */
namespace BrilaTix.ApiServices.Models.Request
{
    public class SignOutRequest
    {
        public string AccessToken { get; set; }
    }
}
