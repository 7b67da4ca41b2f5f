/*
 * Holds an access token and a refresh token returned together.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class SignInResponse : Response
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
    }
}
