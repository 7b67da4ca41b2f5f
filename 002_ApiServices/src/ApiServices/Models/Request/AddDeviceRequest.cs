/*
 * Request body for registering a push device: its display name, push token and platform, under
 * camelCase JSON property names.
 */
using System.Text.Json.Serialization;

namespace BrilaTix.ApiServices.Models.Request;

public class AddDeviceRequest
{
    public enum DeviceTypeApi
    {
        Apple = 0,
        Android = 1
    }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("token")]
    public string Token { get; set; }

    [JsonPropertyName("deviceType")]
    public DeviceTypeApi DeviceType { get; set; }
}
