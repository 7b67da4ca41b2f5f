/*
 * Pairs an error code with its description; it does not extend Response.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class ErrorResponse
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
