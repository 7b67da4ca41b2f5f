// Stand-in for Microsoft.Maui.Hosting (MauiApp, MauiAppBuilder, handler registration, lifecycle events) and the Android app/activity bases.
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;

namespace Microsoft.Maui.Hosting
{
    public interface IMauiHandlersCollection : IList<HandlerRegistration> { }

    public sealed record HandlerRegistration(Type ViewType, Type HandlerType);

    internal sealed class MauiHandlersCollection : List<HandlerRegistration>, IMauiHandlersCollection
    {
        /// <summary>The handler for a view type: its own registration, else its nearest base type's.</summary>
        public Type Find(Type viewType)
        {
            for (var t = viewType; t != null; t = t.BaseType)
            {
                var r = this.LastOrDefault(h => h.ViewType == t);
                if (r != null) return r.HandlerType;
            }
            return null;
        }
    }

    public static class MauiHandlersCollectionExtensions
    {
        public static IMauiHandlersCollection AddHandler<TType, THandler>(this IMauiHandlersCollection handlers)
            where TType : IElement where THandler : IElementHandler
        { handlers.Add(new HandlerRegistration(typeof(TType), typeof(THandler))); return handlers; }

        public static IMauiHandlersCollection AddHandler(this IMauiHandlersCollection handlers, Type viewType, Type handlerType)
        { handlers.Add(new HandlerRegistration(viewType, handlerType)); return handlers; }
    }

    public interface IFontCollection { IFontCollection AddFont(string filename, string alias = null); }

    internal sealed class FontCollection : IFontCollection
    {
        public readonly Dictionary<string, string> Fonts = new();
        /// <summary>
        /// The font is only recorded under its alias, or under its file name when no alias is
        /// given. No font file is opened or registered for rendering.
        /// </summary>
        public IFontCollection AddFont(string filename, string alias = null) { Fonts[alias ?? filename] = filename; return this; }
    }

    public sealed class MauiAppBuilder
    {
        internal readonly MauiHandlersCollection Handlers = new();
        internal readonly LifecycleBuilder Lifecycle = new();
        internal readonly FontCollection Fonts = new();
        internal Type ApplicationType;

        internal MauiAppBuilder()
        {
            Services.AddLogging();
            Logging = new LoggingBuilder(Services);
        }

        public IServiceCollection Services { get; } = new ServiceCollection();

        /// <summary>Logging is on, as in MAUI's default builder (the localizer needs it).</summary>
        public Microsoft.Extensions.Logging.ILoggingBuilder Logging { get; }

        sealed class LoggingBuilder : Microsoft.Extensions.Logging.ILoggingBuilder
        {
            public LoggingBuilder(IServiceCollection services) => Services = services;
            public IServiceCollection Services { get; }
        }

        public MauiAppBuilder ConfigureMauiHandlers(Action<IMauiHandlersCollection> configure) { configure?.Invoke(Handlers); return this; }
        public MauiAppBuilder ConfigureFonts(Action<IFontCollection> configure) { configure?.Invoke(Fonts); return this; }
        public MauiAppBuilder ConfigureLifecycleEvents(Action<ILifecycleBuilder> configure) { configure?.Invoke(Lifecycle); return this; }

        public MauiApp Build()
        {
            Services.AddSingleton<IMauiHandlersCollection>(Handlers);
            Services.AddSingleton<ILifecycleEventService>(Lifecycle);
            Services.AddSingleton<Dispatching.IDispatcher>(_ => Dispatching.Dispatcher.GetForCurrentThread());
            Services.AddSingleton<IMauiContext>(sp => new MauiContext(sp));
            return new MauiApp(Services.BuildServiceProvider(), ApplicationType);
        }
    }

    public sealed class MauiApp : IDisposable, IAsyncDisposable
    {
        internal MauiApp(IServiceProvider services, Type applicationType) { Services = services; ApplicationType = applicationType; }
        public IServiceProvider Services { get; }
        internal Type ApplicationType { get; }
        /// <summary>
        /// useDefaults is ignored, so none of the built-in handlers, fonts or services that MAUI's
        /// builder adds by default are registered. Every handler the app needs must come through
        /// ConfigureMauiHandlers.
        /// </summary>
        public static MauiAppBuilder CreateBuilder(bool useDefaults = true) => new();
        public void Dispose() => (Services as IDisposable)?.Dispose();
        public ValueTask DisposeAsync() { Dispose(); return ValueTask.CompletedTask; }
    }
}

namespace Microsoft.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>The app class: made once, through the app's services (like MAUI's IApplication).</summary>
        public static MauiAppBuilder UseMauiApp<TApp>(this MauiAppBuilder builder) where TApp : class, IApplication
        {
            builder.ApplicationType = typeof(TApp);
            builder.Services.AddSingleton<TApp>();
            builder.Services.AddSingleton<IApplication>(sp => sp.GetRequiredService<TApp>());
            return builder;
        }

        /// <summary>Maps: Map/Pin handlers (the app may replace the map's handler with its own).</summary>
        public static MauiAppBuilder UseMauiMaps(this MauiAppBuilder builder)
            => builder.ConfigureMauiHandlers(h =>
            {
                h.AddHandler(typeof(Microsoft.Maui.Controls.Maps.Map), typeof(Microsoft.Maui.Maps.Handlers.MapHandler));
                h.AddHandler(typeof(Microsoft.Maui.Controls.Maps.Pin), typeof(Microsoft.Maui.Maps.Handlers.MapPinHandler));
            });
    }
}

namespace Microsoft.Maui.LifecycleEvents
{
    public interface ILifecycleBuilder { void AddEvent<TDelegate>(string eventName, TDelegate action) where TDelegate : Delegate; }
    public interface ILifecycleEventService { IEnumerable<TDelegate> GetEventDelegates<TDelegate>(string eventName) where TDelegate : Delegate; }

    internal sealed class LifecycleBuilder : ILifecycleBuilder, ILifecycleEventService
    {
        readonly List<(string name, Delegate action)> _events = new();
        public void AddEvent<TDelegate>(string eventName, TDelegate action) where TDelegate : Delegate => _events.Add((eventName, action));
        public IEnumerable<TDelegate> GetEventDelegates<TDelegate>(string eventName) where TDelegate : Delegate
            => _events.Where(e => e.name == eventName).Select(e => e.action).OfType<TDelegate>().ToList();
    }

    public static class AndroidLifecycle
    {
        public delegate void OnCreate(Android.App.Activity activity, Android.OS.Bundle savedInstanceState);
        public delegate void OnNewIntent(Android.App.Activity activity, Android.Content.Intent intent);
        public delegate void OnResume(Android.App.Activity activity);
        /// <summary>
        /// Nothing here raises OnResume or OnPause, and no extension adds them. The activity below
        /// runs only OnCreate and OnNewIntent events.
        /// </summary>
        public delegate void OnPause(Android.App.Activity activity);
    }

    public interface IAndroidLifecycleBuilder : ILifecycleBuilder { }

    sealed class AndroidLifecycleBuilder : IAndroidLifecycleBuilder
    {
        readonly ILifecycleBuilder _inner;
        public AndroidLifecycleBuilder(ILifecycleBuilder inner) => _inner = inner;
        public void AddEvent<TDelegate>(string eventName, TDelegate action) where TDelegate : Delegate => _inner.AddEvent(eventName, action);
    }

    public static class AndroidLifecycleExtensions
    {
        public static IAndroidLifecycleBuilder OnCreate(this IAndroidLifecycleBuilder lifecycle, AndroidLifecycle.OnCreate del)
        { lifecycle.AddEvent(nameof(AndroidLifecycle.OnCreate), del); return lifecycle; }
        public static IAndroidLifecycleBuilder OnNewIntent(this IAndroidLifecycleBuilder lifecycle, AndroidLifecycle.OnNewIntent del)
        { lifecycle.AddEvent(nameof(AndroidLifecycle.OnNewIntent), del); return lifecycle; }
    }

    public static class LifecycleBuilderExtensions
    {
        public static ILifecycleBuilder AddAndroid(this ILifecycleBuilder builder, Action<IAndroidLifecycleBuilder> configure)
        { configure?.Invoke(new AndroidLifecycleBuilder(builder)); return builder; }
    }

    public static class LifecycleHostingExtensions
    {
        public static MauiAppBuilder ConfigureLifecycleEvents(MauiAppBuilder builder, Action<ILifecycleBuilder> configure) => builder.ConfigureLifecycleEvents(configure);
    }
}

namespace Microsoft.Maui
{
    /// <summary>The Android application class: builds the MauiApp, then the app's Application (as MAUI does in OnCreate).</summary>
    public abstract partial class MauiApplication : Android.App.Application
    {
        /// <summary>
        /// The handle and ownership are ignored and the parameterless constructor runs, where the
        /// Android binding passes them on to the Java object.
        /// </summary>
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : this() { }

        protected abstract MauiApp CreateMauiApp();

        /// <summary>The app's Application object, made in OnCreate.</summary>
        public IApplication Application { get; private set; }

        public override void OnCreate()
        {
            // a new app process: the earlier start in this process is gone (sent to sleep, its background work
            // stopped) and none of its message recipients remain
            Controls.Application.Current?.SendSleep();
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Reset();
            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            var app = (Controls.Application)Services.GetRequiredService<IApplication>();
            app.Services = Services;
            Controls.Application.Current = app;
            Application = app;
            base.OnCreate();
        }
    }

    /// <summary>The activity that shows the app: runs the registered OnCreate lifecycle events, then shows the main page.</summary>
    public partial class MauiAppCompatActivity : Android.App.Activity
    {
        /// <summary>
        /// Derives from Android.App.Activity, not from AppCompatActivity as in MAUI, and the window
        /// is made by calling CreateWindow on Controls.Application.Current directly.
        /// </summary>
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var services = MauiApplication.Current?.Services;
            var lifecycle = services?.GetService<ILifecycleEventService>();
            if (lifecycle != null)
                foreach (var del in lifecycle.GetEventDelegates<AndroidLifecycle.OnCreate>(nameof(AndroidLifecycle.OnCreate)))
                    del(this, savedInstanceState);
            Controls.Application.Current?.CreateWindow();
        }

        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);
            var lifecycle = MauiApplication.Current?.Services?.GetService<ILifecycleEventService>();
            if (lifecycle != null)
                foreach (var del in lifecycle.GetEventDelegates<AndroidLifecycle.OnNewIntent>(nameof(AndroidLifecycle.OnNewIntent)))
                    del(this, intent);
        }
    }
}
