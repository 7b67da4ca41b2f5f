/*
 * Holds only an e-mail address as the request's input.
 */
namespace BrilaTix.ApiServices.Models.Request
{
    public class ForgotPasswordRequest
    {
        public string Email { get; set; }
    }
}
