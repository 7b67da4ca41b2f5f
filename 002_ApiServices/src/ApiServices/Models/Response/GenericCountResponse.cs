/*
 * Wraps a single integer count as a Response.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class GenericCountResponse : Response
    {
        public int Count { get; set; }
    }
}
