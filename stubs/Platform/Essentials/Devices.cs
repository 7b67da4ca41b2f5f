// Stand-in for MAUI Essentials DeviceInfo (Microsoft.Maui.Devices): this phone is an Android device.
namespace Microsoft.Maui.Devices;

public readonly partial struct DevicePlatform : IEquatable<DevicePlatform>
{
    private readonly string _name;

    private DevicePlatform(string name) => _name = name;

    /// <summary>
    /// Only Android and iOS exist here; MAUI's DevicePlatform also defines WinUI, MacCatalyst,
    /// Tizen and Unknown.
    /// </summary>
    public static DevicePlatform Android { get; } = new("Android");
    public static DevicePlatform iOS { get; } = new("iOS");

    public bool Equals(DevicePlatform other) => _name == other._name;
    public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
    public override int GetHashCode() => _name?.GetHashCode() ?? 0;
    public override string ToString() => _name ?? string.Empty;
    public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
    public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
}

public partial interface IDeviceInfo
{
    DevicePlatform Platform { get; }
    string Name { get; }
}

public partial class DeviceInfoImplementation : IDeviceInfo
{
    /// <summary>
    /// Always Android, whatever the host runs on.
    /// </summary>
    public DevicePlatform Platform => DevicePlatform.Android;
    public string Name { get; set; } = Environment.MachineName;
}

public static partial class DeviceInfo
{
    public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();
    public static string Name => Current.Name;
}
