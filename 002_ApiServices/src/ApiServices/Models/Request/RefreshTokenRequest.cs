/*
 * Holds the current token, its refresh token and a device string together.
 */
namespace BrilaTix.ApiServices.Models.Request
{
    public class RefreshTokenRequest
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public string Device { get; set; }
    }
}
