/*
 * API response describing a user: id, first and last name, image URL and a FriendStatus value.
 */
using BrilaTix.Models;

namespace BrilaTix.ApiServices.Models.Response
{
    public class UserResponse : Response
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ImageUrl { get; set; }
        public FriendStatus FriendStatus { get; set; }
    }
}
