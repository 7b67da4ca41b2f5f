/*
 * Adds no members to Response, so this reply carries no data.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class RegisterResponse : Response
    {
    }
}
