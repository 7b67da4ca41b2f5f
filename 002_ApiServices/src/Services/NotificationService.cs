/*
 * Registers this device's push token with the backend. The parameterless RegisterDevice runs only
 * on Android and iOS, gets the Firebase Cloud Messaging token and hands it to the token overload,
 * which sends the device name, token and platform tag.
 */
using BrilaTix.ApiServices;
using Plugin.Firebase.CloudMessaging;
using static BrilaTix.ApiServices.Models.Request.AddDeviceRequest;

namespace BrilaTix.Services;

public class NotificationService
{
    private readonly IFirebaseCloudMessaging _firebaseCloudMessaging;
    private readonly NotificationApiService _notificationApiService;

    public NotificationService(NotificationApiService notificationApiService, 
        IFirebaseCloudMessaging firebaseCloudMessaging)
    {
        _notificationApiService = notificationApiService;
        _firebaseCloudMessaging = firebaseCloudMessaging;
    }

    public async Task<bool> RegisterDevice()
    {
        // Only register device tokens for iOS and Android
        if (Microsoft.Maui.Devices.DeviceInfo.Current.Platform != Microsoft.Maui.Devices.DevicePlatform.Android &&
            Microsoft.Maui.Devices.DeviceInfo.Current.Platform != Microsoft.Maui.Devices.DevicePlatform.iOS)
        {
            // Other platforms get false without any token request or API call.
            return false;
        }

        var token = await _firebaseCloudMessaging.GetTokenAsync();
        if (string.IsNullOrEmpty(token))
        {
            // A null or empty token is not sent.
            return false;
        }
        
        return await RegisterDevice(token);
    }
    
    /// <summary>
    /// Any platform other than Android is reported as Apple. Returns true only when a response
    /// exists and reports Success; the error value is ignored.
    /// </summary>
    public async Task<bool> RegisterDevice(string token)
    {
        var (addDeviceResponse, error) = await _notificationApiService.RegisterDevice(
            Microsoft.Maui.Devices.DeviceInfo.Name, 
            token, 
            Microsoft.Maui.Devices.DeviceInfo.Current.Platform == Microsoft.Maui.Devices.DevicePlatform.Android ? DeviceTypeApi.Android : DeviceTypeApi.Apple);
        return addDeviceResponse?.Success ?? false;
    }
}
