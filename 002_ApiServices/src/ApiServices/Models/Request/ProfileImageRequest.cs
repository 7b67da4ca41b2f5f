/*
 * Carries raw image bytes and a name, without any dog id.
 */
namespace BrilaTix.ApiServices.Models.Request
{
    public class ProfileImageRequest
    {
        public string ImageName { get; set; }
        public byte[] ImageData { get; set; }
    }
}
