/*
 * Uses the shared error fields unchanged, adding nothing of its own.
 */
namespace BrilaTix.ApiServices.Models.Response
{
    public class RegisterErrorResponse : ErrorBaseResponse
    {
    }
}
