/*
 * Holds the weather result that WeatherService returns when WeatherApiService.Get reports no
 * error.
 */
namespace BrilaTix.ApiServices.Models.Response;

public class WeatherResponse : Response
{
    public string Weather { get; set; }
    public string WindStrength { get; set; }
    public string WindDirection { get; set; }
    public decimal Temperature { get; set; }
}
