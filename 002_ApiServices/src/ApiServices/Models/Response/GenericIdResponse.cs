/*
 * Wraps a single integer id as a Response.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class GenericIdResponse : Response
    {
        public int Id { get; set; }
    }
}
