/*
 * Converts distances stored in meters into the unit chosen in settings and formats them with a
 * localized unit label. The settings are checked in order: paces first, then meters, otherwise
 * yards. Converted values are rounded to whole numbers.
 */
using DogTracks.Resources.Localization;

namespace DogTracks.Helper;

public static class DistanceFormatHelper
{
    private const double MetersToYards = 1.09361;
    /// <summary>
    /// Paces per meter, so 100 m shows as 152 paces.
    /// </summary>
    private const double MetersToPaces = 1.52;

    public static string FormatLength(double valueInMetric)
    {
        // Determine unit
        string units = BrilaTix.Helpers.SettingsHelper.UsePaces ? AppRes.General_DistanceUnitPaces :
                        BrilaTix.Helpers.SettingsHelper.UseMetric ? AppRes.General_DistanceUnitMeter : AppRes.General_DistanceUnitYard;

        // Format
        double valueInUnit = DistanceInUnit(valueInMetric);

        // Combine
        return $"{valueInUnit}{units}";
    }

    /// <summary>
    /// Expects a value already in the display unit, unlike FormatLength, and puts the long unit
    /// name after a space.
    /// </summary>
    public static string FormatDistanceInUnitLong(double valueInUnit)
    {
        // Determine unit
        string units = BrilaTix.Helpers.SettingsHelper.UsePaces ? AppRes.General_DistanceUnitPacesLong :
                        BrilaTix.Helpers.SettingsHelper.UseMetric ? AppRes.General_DistanceUnitMeterLong : AppRes.General_DistanceUnitYardLong;

        // Combine
        return $"{valueInUnit} {units}";
    }

    public static double DistanceInUnit(double valueInMetric)
    {
        // Math.Round rounds halves to even, so 2.5 gives 2. For example, 10 m in yards is 10.9361,
        // which rounds to 11.
        return Math.Round(BrilaTix.Helpers.SettingsHelper.UsePaces ? valueInMetric * MetersToPaces :
                        BrilaTix.Helpers.SettingsHelper.UseMetric ? valueInMetric : valueInMetric * MetersToYards);
    }
}
