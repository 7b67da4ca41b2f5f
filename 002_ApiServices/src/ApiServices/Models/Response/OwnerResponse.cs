/*
 * Owner data from an API answer; FullName trims the joined names, so a null LastName gives just
 * the first name.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class OwnerResponse
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ImageUrl { get; set; }
        public string FullName => $"{FirstName} {LastName}".Trim();
    }
}
