// Stand-in for MAUI Essentials Connectivity (Microsoft.Maui.Networking): the phone is online unless the host says otherwise.
namespace Microsoft.Maui.Networking;

public enum NetworkAccess
{
    Unknown = 0,
    None = 1,
    Local = 2,
    ConstrainedInternet = 3,
    Internet = 4
}

public partial interface IConnectivity
{
    NetworkAccess NetworkAccess { get; }
}

public partial class ConnectivityImplementation : IConnectivity
{
    public NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
}

public static partial class Connectivity
{
    public static IConnectivity Current { get; } = new ConnectivityImplementation();
}
