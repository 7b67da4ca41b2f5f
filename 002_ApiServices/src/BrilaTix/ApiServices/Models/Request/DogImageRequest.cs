using System.Text.Json.Serialization;

namespace BrilaTix.ApiServices.Models.Request;

public class DogImageRequest
{
    [JsonPropertyName("dogId")]
    public int DogId { get; set; }

    [JsonPropertyName("imageName")]
    public string ImageName { get; set; }

    [JsonPropertyName("imageData")]
    public byte[] ImageData { get; set; }
}
