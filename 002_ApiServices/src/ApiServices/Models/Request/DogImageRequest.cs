/*
 * Carries raw image bytes and a name for the dog with DogId.
 */
namespace BrilaTix.ApiServices.Models.Request
{
    public class DogImageRequest
    {
        public int DogId { get; set; }
        public string ImageName { get; set; }
        public byte[] ImageData { get; set; }
    }
}
