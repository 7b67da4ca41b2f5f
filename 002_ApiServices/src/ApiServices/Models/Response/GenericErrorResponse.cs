/*
 * Adds a list of ErrorResponse entries to the shared error fields.
 */
using System.Collections.Generic;

namespace BrilaTix.ApiServices.Models.Response
{
    public class GenericErrorResponse : ErrorBaseResponse
    {
        public List<ErrorResponse> Errors { get; set; }
    }
}
