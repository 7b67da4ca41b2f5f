/*
 * Reuses UserResponse unchanged, adding no members of its own.
 */
namespace BrilaTix.ApiServices.Models.Response
{
  public  class FriendResponse : UserResponse
    {
    }
}
