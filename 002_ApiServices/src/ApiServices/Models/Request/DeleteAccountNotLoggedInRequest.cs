/*
 * Holds an e-mail and password together as one request's input.
 */
namespace BrilaTix.ApiServices.Models.Request
{
    public class DeleteAccountNotLoggedInRequest
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
