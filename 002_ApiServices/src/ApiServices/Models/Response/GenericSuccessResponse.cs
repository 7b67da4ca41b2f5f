/*
 * Wraps a single success flag as a Response.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class GenericSuccessResponse : Response
    {
        public bool Success { get; set; }
    }
}
