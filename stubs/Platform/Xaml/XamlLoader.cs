// Stand-in for the MAUI runtime XAML reader (Microsoft.Maui.Controls.Xaml): builds the element tree of an embedded .xaml onto its x:Class object.
using System.Collections;
using System.Reflection;
using System.Xml.Linq;

namespace Microsoft.Maui.Controls.Xaml
{
    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception inner = null) : base(message, inner) { }
    }

    /// <summary>x:Name registrations of one XAML file (templates get a child scope).</summary>
    public sealed class NameScope
    {
        readonly Dictionary<string, object> _names = new();
        readonly NameScope _parent;
        public NameScope(NameScope parent = null) => _parent = parent;
        /// <summary>
        /// Registering a name again silently overwrites the earlier entry here. MAUI's NameScope
        /// throws an ArgumentException for a duplicate name.
        /// </summary>
        public void Register(string name, object value) => _names[name] = value;
        public object Find(string name) => _names.TryGetValue(name, out var v) ? v : _parent?.Find(name);
    }

    public static class Extensions
    {
        /// <summary>Loads the embedded XAML whose x:Class is the calling type onto the view.</summary>
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            XamlLoader.Load(view, callingType.Assembly, XamlLoader.FindResourceFor(callingType));
            return view;
        }

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            XamlLoader.LoadText(view, xaml, view.GetType().Assembly, "");
            return view;
        }
    }

    public static class XamlLoader
    {
        const string MauiNs = "http://schemas.microsoft.com/dotnet/2021/maui";
        const string ToolkitNs = "http://schemas.microsoft.com/dotnet/2022/maui/toolkit";
        internal const string XNs = "http://schemas.microsoft.com/winfx/2009/xaml";

        static readonly string[] MauiNamespaces =
        {
            "Microsoft.Maui.Controls", "Microsoft.Maui.Controls.Shapes", "Microsoft.Maui.Graphics", "Microsoft.Maui",
            "Microsoft.Maui.Controls.Maps", "Microsoft.Maui.Maps",
        };
        static readonly string[] ToolkitNamespaces =
        {
            "CommunityToolkit.Maui.Views", "CommunityToolkit.Maui.Behaviors", "CommunityToolkit.Maui.Converters", "CommunityToolkit.Maui",
        };

        static readonly Dictionary<(string, string), Type> _typeCache = new();

        /// <summary>The embedded resource (logical name) whose XAML declares x:Class = type.</summary>
        internal static string FindResourceFor(Type type)
        {
            foreach (var name in type.Assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
            {
                using var stream = type.Assembly.GetManifestResourceStream(name);
                using var reader = new StreamReader(stream);
                var text = reader.ReadToEnd();
                // This matches the first .xaml resource whose text contains the quoted full type
                // name anywhere, not only as x:Class. MAUI maps a type to its resource through the
                // assembly's XamlResourceId attributes.
                if (text.Contains($"\"{type.FullName}\"")) return name;
            }
            throw new XamlParseException($"No embedded XAML has x:Class=\"{type.FullName}\"");
        }

        /// <summary>Called by the generated InitializeComponent: builds the XAML resource onto root.</summary>
        public static NameScope Load(object root, Assembly assembly, string resourceName) => Load(root, assembly, resourceName, null);

        /// <summary>outer: the dictionaries around a Source= dictionary (its StaticResources may name their keys).</summary>
        static NameScope Load(object root, Assembly assembly, string resourceName, List<ResourceDictionary> outer)
        {
            using var stream = assembly.GetManifestResourceStream(resourceName)
                ?? throw new XamlParseException($"XAML resource '{resourceName}' not found in {assembly.GetName().Name}");
            using var reader = new StreamReader(stream);
            return LoadText(root, reader.ReadToEnd(), assembly, resourceName, outer);
        }

        static readonly HashSet<Assembly> _referencesLoaded = new();

        /// <summary>XAML names types of assemblies that may not be loaded yet (Graphics, the core library): load the references once.</summary>
        static void LoadReferences(Assembly assembly)
        {
            lock (_referencesLoaded)
            {
                if (!_referencesLoaded.Add(assembly)) return;
                foreach (var name in assembly.GetReferencedAssemblies())
                {
                    try { LoadReferences(Assembly.Load(name)); } catch (Exception) { }
                }
            }
        }

        internal static NameScope LoadText(object root, string xaml, Assembly assembly, string resourceName, List<ResourceDictionary> outer = null)
        {
            LoadReferences(typeof(XamlLoader).Assembly);
            LoadReferences(assembly);
            var doc = XDocument.Parse(xaml);
            var ctx = new Context { Assembly = assembly, ResourcePath = resourceName, Root = root, Scope = new NameScope() };
            if (outer != null) ctx.Resources.AddRange(outer);
            if (root is Element e) e.NameScope = ctx.Scope;
            try
            {
                Build(doc.Root, ctx, root);
                foreach (var action in ctx.Deferred) action();
            }
            catch (Exception ex) when (ex is not XamlParseException)
            {
                throw new XamlParseException($"{resourceName}: {ex.Message}", ex);
            }
            return ctx.Scope;
        }

        internal sealed class Context
        {
            public Assembly Assembly;
            public string ResourcePath;
            public object Root;
            public NameScope Scope;
            public List<Action> Deferred = new();
            public List<ResourceDictionary> Resources = new();
            public Type TargetType;

            public Context Child(NameScope scope = null) => new()
            {
                Assembly = Assembly, ResourcePath = ResourcePath, Root = Root, Scope = scope ?? Scope,
                Deferred = scope != null ? new List<Action>() : Deferred, Resources = new List<ResourceDictionary>(Resources), TargetType = TargetType,
            };
        }

        // ---------------- types ----------------

        internal static Type ResolveType(XName name, bool throwIfMissing = true)
        {
            var ns = name.NamespaceName;
            var local = name.LocalName;
            lock (_typeCache)
            {
                if (_typeCache.TryGetValue((ns, local), out var cached)) return cached;
                Type found = null;
                // Only these eight x: type names are known here. Other XAML 2009 language types,
                // such as x:Char, x:Decimal or x:DateTime, give null, and then a
                // XamlParseException when throwIfMissing is set.
                if (ns == XNs)
                    found = local switch
                    {
                        "String" => typeof(string), "Int32" => typeof(int), "Double" => typeof(double), "Boolean" => typeof(bool),
                        "Int64" => typeof(long), "Single" => typeof(float), "Object" => typeof(object), "TimeSpan" => typeof(TimeSpan),
                        _ => null,
                    };
                else
                {
                    IEnumerable<string> namespaces = ns switch
                    {
                        MauiNs => MauiNamespaces,
                        ToolkitNs => ToolkitNamespaces,
                        _ when ns.StartsWith("clr-namespace:") => new[] { ns["clr-namespace:".Length..].Split(';')[0].Trim() },
                        _ when ns.StartsWith("using:") => new[] { ns["using:".Length..].Trim() },
                        _ => Array.Empty<string>(),
                    };
                    foreach (var n in namespaces)
                    {
                        found = FindType(n + "." + local);
                        if (found != null) break;
                    }
                }
                if (found == null && throwIfMissing) throw new XamlParseException($"Type {local} not found in xmlns {ns}");
                if (found != null) _typeCache[(ns, local)] = found;
                return found;
            }
        }

        static Type FindType(string fullName)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                var t = asm.GetType(fullName, false);
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>"prefix:Type" or "Type" in the scope of an element.</summary>
        internal static Type ResolveTypeName(string qualified, XElement scope)
        {
            qualified = qualified.Trim();
            var colon = qualified.IndexOf(':');
            XNamespace ns = colon < 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(qualified[..colon]);
            if (ns == null) throw new XamlParseException($"Unknown xmlns prefix in {qualified}");
            return ResolveType(ns + (colon < 0 ? qualified : qualified[(colon + 1)..]));
        }

        // ---------------- elements ----------------

        static bool IsDirective(XAttribute a) =>
            a.IsNamespaceDeclaration || a.Name.Namespace == XNs ||
            (a.Name.Namespace != XNamespace.None && a.Name.NamespaceName.StartsWith("http://schemas.openxmlformats.org/markup-compatibility"));

        internal static object Build(XElement el, Context ctx, object instance = null)
        {
            var type = instance?.GetType() ?? ResolveType(el.Name);
            var factory = el.Attribute(XName.Get("FactoryMethod", XNs))?.Value;
            var argsEl = el.Element(XName.Get("Arguments", XNs));

            // Plain values written as text: <Color>#fff</Color>, <x:Double>4</x:Double>, <KeyboardFlags>a,b</KeyboardFlags>.
            if (instance == null && factory == null && argsEl == null && !el.HasElements && !string.IsNullOrWhiteSpace(el.Value)
                && GetContentProperty(type) == null)
            {
                if (!XamlTypeConversion.TryFromString(el.Value, type, out var v)) throw new XamlParseException($"Cannot convert '{el.Value}' to {type.Name}");
                RegisterName(el, v, ctx);
                return v;
            }

            if (type == typeof(DataTemplate) && instance == null) return BuildTemplate(el, ctx);

            var obj = instance;
            if (obj == null)
            {
                if (factory != null || argsEl != null)
                {
                    var args = argsEl?.Elements().Select(a => Build(a, ctx)).ToArray() ?? Array.Empty<object>();
                    obj = factory != null
                        ? type.GetMethods(BindingFlags.Public | BindingFlags.Static).First(m => m.Name == factory && m.GetParameters().Length == args.Length).Invoke(null, args)
                        : Activator.CreateInstance(type, args);
                }
                else if (type == typeof(Style) || typeof(TriggerBase).IsAssignableFrom(type))
                {
                    var target = ResolveTypeName(el.Attribute("TargetType")?.Value ?? throw new XamlParseException($"{type.Name} needs TargetType"), el);
                    obj = Activator.CreateInstance(type, target);
                }
                else obj = Activator.CreateInstance(type);
            }

            RegisterName(el, obj, ctx);
            if (obj is Style or TriggerBase) { ctx = ctx.Child(); ctx.TargetType = obj is Style s ? s.TargetType : ((TriggerBase)obj).TargetType; }

            // A dictionary loaded from another file.
            if (obj is ResourceDictionary rdSource && el.Attribute("Source") is { } src)
            {
                rdSource.Source = new Uri(src.Value, UriKind.Relative);
                var path = ResolvePath(ctx.ResourcePath, src.Value);
                var merged = new ResourceDictionary();
                Load(merged, ctx.Assembly, path, ctx.Resources);
                rdSource.MergedDictionaries.Add(merged);
            }

            if (obj is ResourceDictionary rdSelf) ctx = WithResources(ctx, rdSelf);

            // Resources first, so that StaticResource finds them whatever the order in the file.
            var propertyElements = el.Elements().Where(c => c.Name.LocalName.Contains('.')).ToList();
            foreach (var pe in propertyElements.Where(p => p.Name.LocalName.EndsWith(".Resources")))
            {
                SetPropertyElement(obj, pe, ctx);
                if (obj is IResourcesProvider rp) ctx = WithResources(ctx, rp.Resources);
            }

            foreach (var attr in el.Attributes())
            {
                if (IsDirective(attr) || (obj is ResourceDictionary && attr.Name.LocalName == "Source")) continue;
                if ((obj is Style || obj is TriggerBase) && attr.Name.LocalName == "TargetType") continue;
                SetMember(obj, attr.Name.LocalName, attr.Value, el, ctx);
            }

            foreach (var pe in propertyElements.Where(p => !p.Name.LocalName.EndsWith(".Resources")))
                SetPropertyElement(obj, pe, ctx);

            var content = el.Nodes().Where(n => n is XElement x ? !x.Name.LocalName.Contains('.') && x.Name != XName.Get("Arguments", XNs) : n is XText t && !string.IsNullOrWhiteSpace(t.Value)).ToList();
            if (content.Count > 0)
            {
                if (obj is ResourceDictionary rd)
                {
                    foreach (var c in content.OfType<XElement>()) AddResource(rd, c, ctx);
                }
                else
                {
                    var cp = GetContentProperty(obj.GetType()) ?? throw new XamlParseException($"{obj.GetType().Name} has no content property");
                    AssignContent(obj, cp, content, el, ctx);
                }
            }
            return obj;
        }

        static Context WithResources(Context ctx, ResourceDictionary rd)
        {
            var c = ctx.Child();
            c.Resources.Add(rd);
            return c;
        }

        static void RegisterName(XElement el, object obj, Context ctx)
        {
            var name = el.Attribute(XName.Get("Name", XNs))?.Value;
            if (name == null) return;
            ctx.Scope.Register(name, obj);
            if (obj is Element e) e.StyleId ??= name;
        }

        static string ResolvePath(string current, string source)
        {
            if (source.StartsWith('/')) return source.TrimStart('/');
            var dir = current.Contains('/') ? current[..current.LastIndexOf('/')] : "";
            var parts = new List<string>(dir.Length == 0 ? Array.Empty<string>() : dir.Split('/'));
            foreach (var p in source.Split('/'))
            {
                if (p == "..") { if (parts.Count > 0) parts.RemoveAt(parts.Count - 1); }
                else if (p != ".") parts.Add(p);
            }
            return string.Join('/', parts);
        }

        static DataTemplate BuildTemplate(XElement el, Context ctx)
        {
            var body = el.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains('.'));
            return new DataTemplate(() =>
            {
                if (body == null) return null;
                var tctx = ctx.Child(new NameScope(ctx.Scope));
                var content = Build(body, tctx);
                if (content is Element e) e.NameScope = tctx.Scope;
                foreach (var a in tctx.Deferred) a();
                return content;
            });
        }

        static void AddResource(ResourceDictionary rd, XElement c, Context ctx)
        {
            var key = c.Attribute(XName.Get("Key", XNs))?.Value;
            var value = Build(c, ctx);
            if (key != null) rd.Add(key, value);
            else if (value is Style style) rd.Add(style);
            else if (value is ResourceDictionary merged) rd.MergedDictionaries.Add(merged);
            else throw new XamlParseException($"A resource {c.Name.LocalName} needs x:Key");
        }

        internal static string GetContentProperty(Type type)
            => type.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;

        static void AssignContent(object obj, string propertyName, List<XNode> nodes, XElement scope, Context ctx)
        {
            var prop = PathObserver.FindProperty(obj.GetType(), propertyName) ?? throw new XamlParseException($"{obj.GetType().Name}.{propertyName} not found");
            var bp = FindBindableProperty(obj.GetType(), propertyName);
            var current = prop.GetValue(obj);
            var elements = nodes.OfType<XElement>().ToList();

            if (elements.Count == 0)
            {
                var text = string.Concat(nodes.OfType<XText>().Select(t => t.Value)).Trim();
                SetMember(obj, propertyName, text, scope, ctx);
                return;
            }

            var isCollection = current is IList || current is ResourceDictionary || IsGenericCollection(current);
            if (elements.Count == 1 && (!isCollection || (prop.CanWrite && prop.PropertyType.IsAssignableFrom(ResolveType(elements[0].Name, false) ?? typeof(void)))))
            {
                var value = Build(elements[0], ctx);
                Assign(obj, prop, bp, value, ctx);
                return;
            }
            if (current is ResourceDictionary rd) { foreach (var e in elements) AddResource(rd, e, ctx); return; }
            if (!isCollection) throw new XamlParseException($"{obj.GetType().Name}.{propertyName} takes one element");
            foreach (var e in elements) AddToCollection(current, Build(e, ctx));
        }

        static bool IsGenericCollection(object o) => o != null && o.GetType().GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>));

        static void AddToCollection(object collection, object item)
        {
            if (collection is IList list) { list.Add(item); return; }
            var add = collection.GetType().GetMethods().First(m => m.Name == "Add" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(item));
            add.Invoke(collection, new[] { item });
        }

        static void SetPropertyElement(object obj, XElement pe, Context ctx)
        {
            var dot = pe.Name.LocalName.IndexOf('.');
            var ownerName = pe.Name.LocalName[..dot];
            var propName = pe.Name.LocalName[(dot + 1)..];
            var owner = ResolveType(pe.Name.Namespace + ownerName);
            var nodes = pe.Nodes().Where(n => n is XElement || n is XText t && !string.IsNullOrWhiteSpace(t.Value)).ToList();

            if (!owner.IsInstanceOfType(obj) || PathObserver.FindProperty(obj.GetType(), propName) == null)
            {
                // An attached property written as an element, e.g. <Shell.Behaviors> on a derived root.
                var abp = FindBindableProperty(owner, propName) ?? throw new XamlParseException($"{pe.Name.LocalName} not found");
                var value = nodes.Count == 1 && nodes[0] is XElement x ? Build(x, ctx) : string.Concat(nodes.OfType<XText>().Select(t => t.Value)).Trim();
                ApplyValue((BindableObject)obj, abp, value, ctx);
                return;
            }
            AssignContent(obj, propName, nodes, pe, ctx);
        }

        static void Assign(object obj, PropertyInfo prop, BindableProperty bp, object value, Context ctx)
        {
            if (bp != null && obj is BindableObject b) { ApplyValue(b, bp, value, ctx); return; }
            if (value is AppThemeValue atv) value = atv.Pick();
            if (value is ReferenceSource r && obj is not Binding) value = r.Resolve();
            if (value is string s && prop.PropertyType != typeof(string) && prop.PropertyType != typeof(object))
                value = Convert(s, prop.PropertyType, prop.Name);
            prop.SetValue(obj, value);
        }

        static void ApplyValue(BindableObject target, BindableProperty bp, object value, Context ctx)
        {
            switch (value)
            {
                case BindingBase binding when bp.ReturnType != typeof(BindingBase):
                    if (binding is Binding { Source: ReferenceSource } || (binding is MultiBinding mb && mb.Bindings.OfType<Binding>().Any(x => x.Source is ReferenceSource)))
                        ctx.Deferred.Add(() => target.SetBinding(bp, binding));
                    else target.SetBinding(bp, binding);
                    return;
                case AppThemeValue atv: value = atv.Pick(); break;
                case ReferenceSource r:
                    ctx.Deferred.Add(() => target.SetValue(bp, r.Resolve()));
                    return;
            }
            if (value is string s && bp.ReturnType != typeof(string) && bp.ReturnType != typeof(object)) value = Convert(s, bp.ReturnType, bp.PropertyName);
            target.SetValue(bp, value);
        }

        static object Convert(string s, Type type, string what)
        {
            if (XamlTypeConversion.TryFromString(s, type, out var v)) return v;
            throw new XamlParseException($"Cannot convert \"{s}\" into {type.Name} for {what}");
        }

        internal static BindableProperty FindBindableProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (f?.GetValue(null) is BindableProperty bp) return bp;
                var p = t.GetProperty(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (p?.GetValue(null) is BindableProperty bp2) return bp2;
            }
            return null;
        }

        // ---------------- attributes ----------------

        static void SetMember(object obj, string name, string value, XElement el, Context ctx)
        {
            if (obj is Setter setter) { SetSetterMember(setter, name, value, el, ctx); return; }

            object parsed = value;
            if (value.StartsWith("{}")) parsed = value[2..];
            else if (value.StartsWith('{')) parsed = MarkupExtensions.Evaluate(value, el, ctx);

            var dot = name.IndexOf('.');
            if (dot > 0)
            {
                var owner = ResolveTypeName(name[..dot], el);
                var member = name[(dot + 1)..];
                if (owner.IsInstanceOfType(obj) && PathObserver.FindProperty(obj.GetType(), member) is { } pi)
                {
                    Assign(obj, pi, FindBindableProperty(obj.GetType(), member), parsed, ctx);
                    return;
                }
                var abp = FindBindableProperty(owner, member) ?? throw new XamlParseException($"Attached property {name} not found");
                ApplyValue((BindableObject)obj, abp, parsed, ctx);
                return;
            }

            var ev = obj.GetType().GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
            if (ev != null)
            {
                var handler = FindHandler(ctx.Root, value) ?? throw new XamlParseException($"Handler {value} for {name} not found on {ctx.Root?.GetType().Name}");
                ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, handler.IsStatic ? null : ctx.Root, handler));
                return;
            }

            var bp = FindBindableProperty(obj.GetType(), name);
            var prop = PathObserver.FindProperty(obj.GetType(), name);
            if (prop == null && bp == null) throw new XamlParseException($"No property, bindable property, or event found for '{name}' on {obj.GetType().Name}");
            if (bp != null && obj is BindableObject b) ApplyValue(b, bp, parsed, ctx);
            else if (parsed is BindingBase && prop.PropertyType != typeof(BindingBase)) throw new XamlParseException($"{name} on {obj.GetType().Name} is not bindable");
            else Assign(obj, prop, null, parsed, ctx);
        }

        static MethodInfo FindHandler(object root, string name)
        {
            for (var t = root?.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (m != null) return m;
            }
            return null;
        }

        static void SetSetterMember(Setter setter, string name, string value, XElement el, Context ctx)
        {
            if (name == "Property")
            {
                var dot = value.IndexOf('.');
                setter.Property = dot > 0
                    ? FindBindableProperty(ResolveTypeName(value[..dot], el), value[(dot + 1)..])
                    : FindBindableProperty(ctx.TargetType ?? typeof(VisualElement), value);
                if (setter.Property == null) throw new XamlParseException($"Setter property {value} not found on {ctx.TargetType?.Name}");
                if (setter.Value is string pending) setter.Value = Convert(pending, setter.Property.ReturnType, value);
                return;
            }
            if (name == "TargetName") { setter.TargetName = value; return; }
            object v = value.StartsWith('{') && !value.StartsWith("{}") ? MarkupExtensions.Evaluate(value, el, ctx) : value;
            if (v is AppThemeValue atv) v = atv.Pick();
            if (v is string s && setter.Property != null && setter.Property.ReturnType != typeof(string) && setter.Property.ReturnType != typeof(object))
                v = Convert(s, setter.Property.ReturnType, setter.Property.PropertyName);
            setter.Value = v;
        }

        internal static object FindStaticResource(string key, XElement el, Context ctx)
        {
            for (var i = ctx.Resources.Count - 1; i >= 0; i--)
                if (ctx.Resources[i].TryGetValue(key, out var v)) return v;
            if (ctx.Root is Element root && root.TryGetResource(key, out var rv)) return rv;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var av)) return av;
            throw new XamlParseException($"StaticResource not found for key {key}");
        }
    }
}
