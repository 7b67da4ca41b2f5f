namespace BrilaTix.ApiServices.Models.Response
{
    /// <summary>
    /// Holds comment and like counts for one tracking session, plus the ILikeIt flag.
    /// </summary>
    public class SocialCountResponse : Response
    {
        public int TrackingSessionId;
        public int CommentCount;
        public int LikeCount;
        public bool ILikeIt;
    }
}
