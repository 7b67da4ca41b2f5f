/*
 * Describes one like: its id, author and creation time.
 */
using System;

namespace BrilaTix.ApiServices.Models.Response
{
    public class LikeResponse : Response
    {
        public int Id { get; set; }
        public OwnerResponse Author { get; set; }
        public DateTime Created { get; set; }
    }
}
