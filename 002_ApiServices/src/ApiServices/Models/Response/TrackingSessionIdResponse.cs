/*
 * Holds a session id and its nullable last modified time.
 */
using System;

namespace BrilaTix.ApiServices.Models.Response
{
    public class TrackingSessionIdResponse : Response
    {
        public int Id;

        public DateTime? Modified { get; set; }
    }
}
