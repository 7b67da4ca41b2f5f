/*
 * Holds e-mail, password and device as one request's input fields.
 */
namespace BrilaTix.ApiServices.Models.Request
{
    public class SignInRequest
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string Device { get; set; }
    }
}
