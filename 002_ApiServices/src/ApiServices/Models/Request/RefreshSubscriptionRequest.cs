/*
 * Holds a token and product id together with a PurchaseType from BrilaTix.Models.
 */
using BrilaTix.Models;

namespace BrilaTix.ApiServices.Models.Request
{
    public class RefreshSubscriptionRequest
    {
        public string Token { get; set; }
        public string ProductId { get; set; }
        public PurchaseType Type { get; set; }
    }
}
