using System;
using BrilaTix.ApiServices.Models.Response;

namespace BrilaTix.ApiServices.Models.Response
{
    public class SubscriptionInformationResponse : Response
    {
        /// <summary>
        /// If a free or bought subscription is still valid
        /// </summary>
        public bool ValidSubscription { get; set; }

        /// <summary>
        /// Timestamp that the subscription expires
        /// </summary>
        public DateTime? SubscriptionExpiration { get; set; }
    }
}
