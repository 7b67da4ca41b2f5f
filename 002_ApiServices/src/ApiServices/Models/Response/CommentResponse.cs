/*
 * One comment in an API response, with author, text, deletion flag and times; Modified is
 * nullable.
 */
using System;

namespace BrilaTix.ApiServices.Models.Response
{
    public class CommentResponse : Response
    {
        public int Id { get; set; }
        public OwnerResponse Author { get; set; }
        public string Comment { get; set; }
        public DateTime Created { get; set; }
        public DateTime? Modified { get; set; }
        public bool IsDeleted { get; set; }
    }
}
