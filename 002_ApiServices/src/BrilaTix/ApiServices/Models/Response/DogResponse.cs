using System.Text.Json.Serialization;

namespace BrilaTix.ApiServices.Models.Response;

public class DogResponse
{
    [JsonPropertyName("name")]
    public string Name { get; set; }
    [JsonPropertyName("id")]
    public int Id { get; set; }
    [JsonPropertyName("imageUrl")]
    public string ImageUrl { get; set; }
    [JsonPropertyName("modified")]
    public DateTime? Modified { get; set; }
    [JsonPropertyName("deleted")]
    public DateTime? Deleted { get; set; }
}
