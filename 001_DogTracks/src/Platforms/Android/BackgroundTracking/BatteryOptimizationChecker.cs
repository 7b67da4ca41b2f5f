/*
 * Reports whether Android exempts this app from battery optimizations, and treats devices older
 * than Android 6.0 as exempt.
 */
#nullable disable
using Android.Content;
using Android.OS;

public static class BatteryOptimizationChecker
{
    public static bool IsIgnoringBatteryOptimizations(Android.Content.Context context)
    {
        if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
        {
            var powerManager = (Android.OS.PowerManager)context.GetSystemService(Android.Content.Context.PowerService)!;
            // If the power service is unavailable, the code falls through to true and reports the
            // app as exempt.
            if (powerManager != null)
            {
                return powerManager.IsIgnoringBatteryOptimizations(context.PackageName);
            }
        }
        return true; // On pre-M devices, no Doze mode
    }
}
