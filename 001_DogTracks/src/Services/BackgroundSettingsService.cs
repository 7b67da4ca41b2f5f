/*
 * Checks and requests what background tracking on Android depends on: always-on location
 * permission and exemption from battery optimisation, plus a policy popup shown until accepted.
 * NeedsAdjustment combines both checks, and the Update methods send the user to the system request
 * or settings screen.
 */
using Android.App;
using Android.Content;
using Android.Net;
using BrilaTix.Helpers;

namespace DogTracks.Services;

public class BackgroundSettingsService
{
    private readonly IMessageService _messageService;
    
    /// <summary>
    /// Returns true without asking once the popup was accepted; declining keeps the flag set, so it
    /// is shown again next time.
    /// </summary>
    public async Task<bool> ShowAndConfirmPolicy()
    {
        if (!SettingsHelper.ShowBackgroundPolicyPopup)
        {
            return true;
        }
        
        var result = await _messageService.BackgroundPolicyAsync();

        SettingsHelper.ShowBackgroundPolicyPopup = !result;

        return result;
    }

    public bool HasBatteryOptimization => true;


    public bool BatteryOptimizationIsOk()
    {
        return BatteryOptimizationChecker.IsIgnoringBatteryOptimizations(global::Android.App.Application.Context);
    }

    public void UpdateBatteryOptimization()
    {
        var context = global::Android.App.Application.Context; 
        if (!BatteryOptimizationChecker.IsIgnoringBatteryOptimizations(context))
        {
            var intent = new Intent();
            // System action asking to exempt this package, named by the package: URI, from battery
            // optimisation.
            intent.SetAction("android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS");
            intent.SetData(Android.Net.Uri.Parse("package:" + context.PackageName));
            // NewTask is needed because the application context, not an activity, starts the
            // screen.
            intent.AddFlags(ActivityFlags.NewTask);

            try
            {
                context.StartActivity(intent);
            }
            catch (ActivityNotFoundException e)
            {

            }
        }
    }

    public BackgroundSettingsService(IMessageService messageService)
    {
        _messageService = messageService;
    }

 

    public async Task<bool> NeedsAdjustment()
    {
        return !await LocationPermissionIsOk() || !BatteryOptimizationIsOk();
    }

    public async Task<bool> LocationPermissionIsOk()
    {
        var status = await Permissions.CheckStatusAsync<Permissions.LocationAlways>();
        return status == PermissionStatus.Granted;
    }

    public async Task UpdateLocationPermission()
    {
        // If the request is not granted, the app's settings page opens so the user can grant it
        // there.
        var status = await Permissions.RequestAsync<Permissions.LocationAlways>();

        if (status != PermissionStatus.Granted)
        {
            AppInfo.Current.ShowSettingsUI();
        }
    }
}
