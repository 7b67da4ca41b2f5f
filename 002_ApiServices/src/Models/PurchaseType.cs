namespace BrilaTix.Models;

// Store of a purchase; the numbers match AddDeviceRequest.DeviceTypeApi (Apple = 0, Android = 1)
public enum PurchaseType
{
    /// <summary>
    /// The aliases share values, so ToString on any of them may return any of the names with that
    /// value.
    /// </summary>
    AppleAppStore = 0,
    Apple = AppleAppStore,
    Ios = AppleAppStore,
    GooglePlay = 1,
    Android = GooglePlay
}
