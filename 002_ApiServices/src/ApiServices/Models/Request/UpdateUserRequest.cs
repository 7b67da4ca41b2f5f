/*
 * Request body carrying a user's new first and last name.
 */
namespace BrilaTix.ApiServices.Models.Request
{
    public class UpdateUserRequest
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
