using System.Text.Json.Serialization;

namespace BrilaTix.ApiServices.Models.Request;

public class DogRequest
{
    [JsonPropertyName("id")]
    public int? Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("deleted")]
    public DateTime? Deleted { get; set; }

    [JsonPropertyName("modified")]
    public DateTime? Modified { get; set; }
}
