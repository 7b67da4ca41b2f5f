/*
 * Holds a password reset: the email, a token and the new password entered twice.
 */
namespace BrilaTix.ApiServices.Models.Request
{
    public class ResetPasswordRequest
    {
        public string Email { get; set; }
        public string Token { get; set; }
        public string NewPassword { get; set; }
        public string NewPassword2 { get; set; }
    }
}
