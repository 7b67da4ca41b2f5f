/*
 * Builds a WeatherRequest from the given coordinates and sends it through the injected
 * WeatherApiService, which returns a result paired with an error.
 */
using BrilaTix.ApiServices;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.ApiServices.Models.Response;

namespace BrilaTix.Services;

public class WeatherService(WeatherApiService weatherApiService)
{
    private readonly WeatherApiService _weatherApiService = weatherApiService;

    public async Task<WeatherResponse> GetWeather(
        decimal latitude,
        decimal longitude
    )
    {
        (WeatherResponse weatherResponse, GenericErrorResponse errorResponse) = await _weatherApiService.Get(
            new WeatherRequest()
            {
                Latitude = latitude,
                Longitude = longitude,
            }
        );

        // A non-null error yields null, so callers must null-check the result.
        return errorResponse is null ? weatherResponse : null;
    }
}
