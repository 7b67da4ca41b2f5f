/*
 * Formats an optional Celsius reading in the unit chosen in settings and returns an empty string
 * when there is no value.
 */
namespace DogTracks.Helper;

public static class TemperatureFormatHelper
{
    public static string Format(double? valueInCentigrades)
    {
        if (!valueInCentigrades.HasValue)
        {
            return string.Empty;
        }

        // Determine unit
        var unit = BrilaTix.Helpers.SettingsHelper.UseCentigrades ? "°C" : "°F";

        // Convert
        var valueInCentigradesDecimal = (decimal)valueInCentigrades.Value;
        // Converts in decimal and then rounds, so 21.5 °C becomes 70.7 and shows as 71 °F.
        decimal valueInUnit = Math.Round(BrilaTix.Helpers.SettingsHelper.UseCentigrades ? valueInCentigradesDecimal : valueInCentigradesDecimal * 9 / 5 + 32);

        // Combine
        return $"{valueInUnit} {unit}";
    }
}
