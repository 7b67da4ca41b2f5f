/*
 * Holds only a password, with no e-mail, as request input.
 */
namespace BrilaTix.ApiServices.Models.Request
{
    public class DeleteAccountRequest
    {
        public string Password { get; set; }
    }
}
