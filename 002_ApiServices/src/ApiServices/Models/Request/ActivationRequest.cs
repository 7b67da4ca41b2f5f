/*
 * Holds an e-mail, token and device string as one request body.
 */
namespace BrilaTix.ApiServices.Models.Request
{
    public class ActivationRequest
    {
        public string Email { get; set; }
        public string Token { get; set; }
        public string Device { get; set; }
    }
}
