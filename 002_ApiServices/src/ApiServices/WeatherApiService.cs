/*
 * Sends weather requests through the injected HTTP service, building every endpoint under the
 * "Weather" path.
 */
using System.Net.Http.Json;
using System.Text.Json;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.ApiServices.Models.Response;

namespace BrilaTix.ApiServices;

public class WeatherApiService(IHttpService httpService)
{
    private readonly IHttpService _httpService = httpService;
    private const string Path = "Weather";

    /// <summary>
    /// Posts the request object to "Weather/Get" and passes the service's response-and-error tuple
    /// back unchanged.
    /// </summary>
    public async Task<(WeatherResponse WeatherResponse, GenericErrorResponse Error)> Get(WeatherRequest request)
        => await _httpService.Post<WeatherResponse, GenericErrorResponse>(
            path: $"{Path}/Get",
            obj: request
        );
}
