/*
 * Shared error fields: an HTTP status code plus signed-out, purchase-redirect and internal-error
 * flags.
 */
using System.Net;

namespace BrilaTix.ApiServices.Models.Response
{
    public class ErrorBaseResponse : Response
    {
        public HttpStatusCode StatusCode { get; set; }
        public bool SignedOut { get; set; }
        public bool RedirectToPurchase { get; set; }
        public bool InternalError { get; set; }
    }
}
