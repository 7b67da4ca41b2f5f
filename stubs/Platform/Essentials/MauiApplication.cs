// Stand-in for the MAUI Android application base (Microsoft.Maui.MauiApplication): the running app and its DI services.
namespace Microsoft.Maui;

public abstract partial class MauiApplication
{
    protected MauiApplication() => Current = this;

    public static MauiApplication Current { get; private set; }

    public IServiceProvider Services { get; protected set; }
}
