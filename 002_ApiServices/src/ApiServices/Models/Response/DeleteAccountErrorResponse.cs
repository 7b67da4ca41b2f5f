/*
 * Adds a wrong-credentials flag to the shared error response fields.
 */
using BrilaTix.ApiServices.Models.Response;

namespace BrilaTix.ApiServices.Models.Response
{
    public class DeleteAccountErrorResponse : ErrorBaseResponse
    {
        public bool WrongCredentials { get; set; }
    }
}
