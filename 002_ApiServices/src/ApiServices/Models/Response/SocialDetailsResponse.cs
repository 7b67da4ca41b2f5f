/*
 * Holds full comment and like lists, where SocialCountResponse holds only their counts.
 */
using System.Collections.Generic;

namespace BrilaTix.ApiServices.Models.Response
{
    public class SocialDetailsResponse : Response
    {
        public List<CommentResponse> Comments { get; set; }
        public List<LikeResponse> Likes { get; set; }
    }
}
