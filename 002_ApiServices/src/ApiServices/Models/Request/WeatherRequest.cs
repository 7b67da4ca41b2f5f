/*
 * Carries the coordinates that WeatherService sends to WeatherApiService.Get.
 */
namespace BrilaTix.ApiServices.Models.Request;

public class WeatherRequest
{
    public decimal Latitude { get; set; }
    public decimal Longitude { get; set; }
}
