/*
 * Adds no members to Response; an instance carries no data of its own.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class EmptyResponse : Response
    {
    }
}
