/*
 * Holds the data of an account registration: first and last name, email, password and country
 * code.
 */
namespace BrilaTix.ApiServices.Models.Request
{
    public class RegisterRequest
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string CountryCode { get; set; }
    }
}
