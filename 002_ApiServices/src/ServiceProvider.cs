using Microsoft.Extensions.DependencyInjection;

namespace BrilaTix;

// Helper class for getting services using DI in non-DI classes.
public static class ServiceProvider
{
    public static TService? GetService<TService>()
    {
        // Returns null when TService is not registered.
        return Current.GetService<TService>();
    }

    public static IServiceProvider Current
    {
        get
        {
            // Read on each call, so only works once the MAUI app is running.
            return Microsoft.Maui.MauiApplication.Current.Services;
        }
    }
}
