// Stand-in for Microsoft.Maui handlers (ElementHandler/ViewHandler, PropertyMapper, CommandMapper, ToolbarHandler, ToHandler, LoadImage): handlers are made when a page is shown and keep their platform objects.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    public interface IMauiContext
    {
        IServiceProvider Services { get; }
        IMauiHandlersFactory Handlers { get; }
    }

    public interface IMauiHandlersFactory { Type GetHandlerType(Type viewType); }

    public sealed class MauiContext : IMauiContext, IMauiHandlersFactory
    {
        public MauiContext(IServiceProvider services) => Services = services;
        public IServiceProvider Services { get; }
        public IMauiHandlersFactory Handlers => this;
        /// <summary>
        /// Searches only the view's class and its base classes, not its interfaces. A type with no
        /// registration gives null.
        /// </summary>
        public Type GetHandlerType(Type viewType) => (Services.GetService<IMauiHandlersCollection>() as MauiHandlersCollection)?.Find(viewType);
    }

    public interface IElementHandler
    {
        void SetMauiContext(IMauiContext mauiContext);
        void SetVirtualView(IElement view);
        void UpdateValue(string property);
        void Invoke(string command, object args = null);
        void DisconnectHandler();
        object PlatformView { get; }
        IElement VirtualView { get; }
        IMauiContext MauiContext { get; }
    }

    public interface IViewHandler : IElementHandler { }

    public interface IPropertyMapper
    {
        Action<IElementHandler, IElement> GetProperty(string key);
        IEnumerable<string> GetKeys();
        void UpdateProperties(IElementHandler elementHandler, IElement virtualView);
        void UpdateProperty(IElementHandler elementHandler, IElement virtualView, string property);
    }

    public interface IPropertyMapper<out TVirtualView, out THandler> : IPropertyMapper
        where TVirtualView : IElement where THandler : IElementHandler
    {
        void Add(string key, Action<THandler, TVirtualView> action);
    }

    /// <summary>Property name → action that pushes the value to the platform view; chained mappers act first, own entries win.</summary>
    public class PropertyMapper : IPropertyMapper
    {
        readonly Dictionary<string, Action<IElementHandler, IElement>> _mapper = new();
        protected readonly IPropertyMapper[] Chained;
        public PropertyMapper(params IPropertyMapper[] chained) => Chained = chained ?? Array.Empty<IPropertyMapper>();

        internal void SetPropertyCore(string key, Action<IElementHandler, IElement> action) => _mapper[key] = action;

        public Action<IElementHandler, IElement> GetProperty(string key)
        {
            if (_mapper.TryGetValue(key, out var a)) return a;
            for (var i = Chained.Length - 1; i >= 0; i--) if (Chained[i]?.GetProperty(key) is { } c) return c;
            return null;
        }

        public IEnumerable<string> GetKeys() => Chained.Where(c => c != null).SelectMany(c => c.GetKeys()).Concat(_mapper.Keys).Distinct();

        public void UpdateProperties(IElementHandler elementHandler, IElement virtualView)
        {
            foreach (var key in GetKeys()) UpdateProperty(elementHandler, virtualView, key);
        }

        public void UpdateProperty(IElementHandler elementHandler, IElement virtualView, string property)
            => GetProperty(property)?.Invoke(elementHandler, virtualView);
    }

    public class PropertyMapper<TVirtualView, THandler> : PropertyMapper, IPropertyMapper<TVirtualView, THandler>
        where TVirtualView : IElement where THandler : IElementHandler
    {
        public PropertyMapper(params IPropertyMapper[] chained) : base(chained) { }

        public Action<THandler, TVirtualView> this[string key]
        {
            get { var a = GetProperty(key); return a == null ? null : (h, v) => a(h, v); }
            set => Add(key, value);
        }

        public void Add(string key, Action<THandler, TVirtualView> action)
            => SetPropertyCore(key, (h, v) => { if (h is THandler th && v is TVirtualView tv) action(th, tv); });
    }

    public static class PropertyMapperExtensions
    {
        /// <summary>Wraps the existing mapping of key: the new action gets the old one to call.</summary>
        public static void ModifyMapping<TVirtualView, THandler>(this IPropertyMapper<TVirtualView, THandler> propertyMapper, string key,
            Action<THandler, TVirtualView, Action<IElementHandler, IElement>> method)
            where TVirtualView : IElement where THandler : IElementHandler
        {
            var previous = propertyMapper.GetProperty(key);
            propertyMapper.Add(key, (h, v) => method(h, v, previous));
        }

        public static void AppendToMapping<TVirtualView, THandler>(this IPropertyMapper<TVirtualView, THandler> propertyMapper, string key,
            Action<THandler, TVirtualView> method) where TVirtualView : IElement where THandler : IElementHandler
            => propertyMapper.ModifyMapping<TVirtualView, THandler>(key, (h, v, previous) => { previous?.Invoke(h, v); method(h, v); });
    }

    public interface ICommandMapper { Action<IElementHandler, IElement, object> GetCommand(string key); }

    public class CommandMapper : ICommandMapper
    {
        readonly Dictionary<string, Action<IElementHandler, IElement, object>> _commands = new();
        readonly ICommandMapper _chained;
        public CommandMapper(ICommandMapper chained = null) => _chained = chained;
        internal void SetCommandCore(string key, Action<IElementHandler, IElement, object> action) => _commands[key] = action;
        public Action<IElementHandler, IElement, object> GetCommand(string key) => _commands.TryGetValue(key, out var a) ? a : _chained?.GetCommand(key);
        public void Invoke(IElementHandler handler, IElement view, string key, object args) => GetCommand(key)?.Invoke(handler, view, args);
    }

    public class CommandMapper<TVirtualView, THandler> : CommandMapper where TVirtualView : IElement where THandler : IElementHandler
    {
        public CommandMapper(ICommandMapper chained = null) : base(chained) { }
        public Action<THandler, TVirtualView, object> this[string key]
        {
            set => SetCommandCore(key, (h, v, a) => { if (h is THandler th && v is TVirtualView tv) value(th, tv, a); });
        }
    }

    public interface IImageSourceServiceResult<out T> : IDisposable { T Value { get; } }

    sealed class ImageSourceServiceResult<T> : IImageSourceServiceResult<T>
    {
        public ImageSourceServiceResult(T value) => Value = value;
        public T Value { get; }
        public void Dispose() { }
    }
}

namespace Microsoft.Maui.Handlers
{
    public abstract class ElementHandler : IElementHandler
    {
        public static IPropertyMapper<IElement, IElementHandler> ElementMapper = new PropertyMapper<IElement, IElementHandler>();
        public static CommandMapper<IElement, IElementHandler> ElementCommandMapper = new();

        protected ElementHandler(IPropertyMapper mapper, CommandMapper commandMapper = null)
        {
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _commandMapper = commandMapper;
        }

        protected IPropertyMapper _mapper;
        protected CommandMapper _commandMapper;

        public IMauiContext MauiContext { get; private set; }
        public IServiceProvider Services => MauiContext?.Services;
        public IElement VirtualView { get; private protected set; }
        public object PlatformView { get; private protected set; }

        public virtual void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;

        public virtual void SetVirtualView(IElement view)
        {
            VirtualView = view;
            if (PlatformView == null)
            {
                PlatformView = CreatePlatformElementCore();
                ConnectHandlerCore(PlatformView);
            }
            if (view.Handler != this) view.Handler = this;
            _mapper.UpdateProperties(this, view);
        }

        private protected abstract object CreatePlatformElementCore();
        private protected abstract void ConnectHandlerCore(object platformView);

        public virtual void UpdateValue(string property) { if (VirtualView != null) _mapper.UpdateProperty(this, VirtualView, property); }
        public virtual void Invoke(string command, object args = null) { if (VirtualView != null) _commandMapper?.Invoke(this, VirtualView, command, args); }
        /// <summary>
        /// Does nothing here, so handlers built directly on ElementHandler, such as ToolbarHandler,
        /// keep their platform object and virtual view after disconnecting.
        /// </summary>
        public virtual void DisconnectHandler() { }
    }

    public abstract class ElementHandler<TVirtualView, TPlatformView> : ElementHandler where TVirtualView : class, IElement where TPlatformView : class
    {
        protected ElementHandler(IPropertyMapper mapper, CommandMapper commandMapper = null) : base(mapper, commandMapper) { }
        public new TVirtualView VirtualView => (TVirtualView)base.VirtualView;
        public new TPlatformView PlatformView => (TPlatformView)base.PlatformView;
        protected abstract TPlatformView CreatePlatformElement();
        protected virtual void ConnectHandler(TPlatformView platformView) { }
        private protected override object CreatePlatformElementCore() => CreatePlatformElement();
        private protected override void ConnectHandlerCore(object platformView) => ConnectHandler((TPlatformView)platformView);
    }

    public abstract class ViewHandler<TVirtualView, TPlatformView> : ElementHandler, IViewHandler where TVirtualView : class, IView where TPlatformView : class
    {
        public static IPropertyMapper<IView, IViewHandler> ViewMapper = new PropertyMapper<IView, IViewHandler>(ElementMapper);
        public static CommandMapper<IView, IViewHandler> ViewCommandMapper = new(ElementCommandMapper);

        protected ViewHandler(IPropertyMapper mapper, CommandMapper commandMapper = null) : base(mapper, commandMapper) { }
        public new TVirtualView VirtualView => (TVirtualView)base.VirtualView;
        public new TPlatformView PlatformView => (TPlatformView)base.PlatformView;
        protected abstract TPlatformView CreatePlatformView();
        protected virtual void ConnectHandler(TPlatformView platformView) { }
        protected virtual void DisconnectHandler(TPlatformView platformView) { }
        private protected override object CreatePlatformElementCore() => CreatePlatformView();
        private protected override void ConnectHandlerCore(object platformView) => ConnectHandler((TPlatformView)platformView);
        /// <summary>
        /// Only calls the typed overload. PlatformView and VirtualView stay set afterwards, unlike
        /// MAUI, which drops the platform view on disconnect, so a later SetVirtualView here reuses
        /// the old platform view.
        /// </summary>
        public override void DisconnectHandler() { if (base.PlatformView is TPlatformView p) DisconnectHandler(p); }
    }

    public interface IToolbarHandler : IElementHandler { }

    /// <summary>The navigation bar: its mapper is kept (the app modifies it); nothing is drawn.</summary>
    public class ToolbarHandler : ElementHandler<IToolbar, object>, IToolbarHandler
    {
        /// <summary>
        /// Both entries do nothing, so the title and toolbar items never reach a platform view. In
        /// MAUI on Android these entries update a MaterialToolbar.
        /// </summary>
        public static IPropertyMapper<IToolbar, IToolbarHandler> Mapper = new PropertyMapper<IToolbar, IToolbarHandler>(ElementMapper)
        {
            ["Title"] = (_, _) => { },
            ["ToolbarItems"] = (_, _) => { },
        };
        public static CommandMapper<IToolbar, IToolbarHandler> CommandMapper = new(ElementCommandMapper);
        public ToolbarHandler() : base(Mapper, CommandMapper) { }
        /// <summary>
        /// A bare object stands in for the platform view, where MAUI on Android creates a
        /// MaterialToolbar.
        /// </summary>
        protected override object CreatePlatformElement() => new object();
    }
}

namespace Microsoft.Maui.Platform
{
    public static class ElementExtensions
    {
        /// <summary>The element's handler: the registered one is made (and connected) when the element has none yet.</summary>
        public static IElementHandler ToHandler(this IElement view, IMauiContext context)
        {
            if (view.Handler != null) return view.Handler;
            var type = context.Handlers.GetHandlerType(view.GetType());
            // Gives null when no handler is registered for the type or its base types, where
            // MAUI's ToHandler throws HandlerNotFoundException, so callers here must check the
            // result.
            if (type == null) return null;
            var handler = (IElementHandler)ActivatorUtilities.CreateInstance(context.Services, type);
            handler.SetMauiContext(context);
            handler.SetVirtualView(view);
            return handler;
        }

        /// <summary>Gives every element of a shown tree that has a registered handler its handler.</summary>
        internal static void AttachHandlers(Element root)
        {
            var services = Application.Current?.Services;
            var context = services?.GetService<IMauiContext>();
            if (context == null) return;
            Attach(root);

            void Attach(Element e)
            {
                if (e.Handler == null && e is IView && context.Handlers.GetHandlerType(e.GetType()) != null) e.ToHandler(context);
                foreach (var c in e.LogicalChildren) Attach(c);
            }
        }
    }

    public static class ImageSourceExtensions
    {
        /// <summary>Loads an image the way Android does: a file from the app's folder; the result's value is null when there is none.</summary>
        public static void LoadImage(this IImageSource source, IMauiContext mauiContext, Action<IImageSourceServiceResult<Java.Lang.Object>> finished = null)
        {
            Java.Lang.Object value = null;
            // Only file sources are read, and a relative name resolves against
            // AppContext.BaseDirectory rather than the app's drawable resources. Stream, URI and
            // font sources give a null value, though MAUI's image source services load them.
            if (source is FileImageSource { File: { } file })
            {
                var path = Path.IsPathRooted(file) ? file : Path.Combine(AppContext.BaseDirectory, file);
                if (File.Exists(path) && Android.Graphics.BitmapFactory.DecodeFile(path) is { } bitmap)
                    value = new Android.Graphics.Drawables.BitmapDrawable(bitmap);
            }
            // The callback runs synchronously, before LoadImage returns.
            finished?.Invoke(new ImageSourceServiceResult<Java.Lang.Object>(value));
        }
    }
}
