// Stand-in for the MAUI XAML markup extensions: {Binding}, {StaticResource}, {x:Static}, {x:Reference}, {x:Type}, {x:Null}, {AppThemeBinding}, {DataTemplate}, {RelativeSource}, {OnPlatform}.
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Maui.Controls.Xaml
{
    /// <summary>{AppThemeBinding}: the value for the theme the app runs (light unless the app asks for dark).</summary>
    internal sealed class AppThemeValue
    {
        public object Light, Dark, Default;
        /// <summary>
        /// The theme is read once, when the value is assigned, so a later theme change leaves the
        /// value as it is. MAUI's AppThemeBinding updates its target when the app theme changes.
        /// </summary>
        public object Pick() => Application.Current?.RequestedTheme == ApplicationModel.AppTheme.Dark ? Dark ?? Default ?? Light : Light ?? Default ?? Dark;
    }

    internal static class MarkupExtensions
    {
        /// <summary>Splits "{Name a, K=V, K2={Nested x}}" into its name, positional and named arguments.</summary>
        static (string name, List<string> positional, List<(string key, string value)> named) Parse(string text)
        {
            text = text.Trim();
            if (!text.StartsWith('{') || !text.EndsWith('}')) throw new XamlParseException($"Bad markup extension {text}");
            var body = text[1..^1].Trim();
            var sp = 0;
            while (sp < body.Length && !char.IsWhiteSpace(body[sp]) && body[sp] != ',') sp++;
            var name = body[..sp];
            var rest = body[sp..].Trim();
            var positional = new List<string>();
            var named = new List<(string, string)>();
            foreach (var part in SplitTopLevel(rest))
            {
                var eq = IndexOfTopLevel(part, '=');
                if (eq > 0 && !part.TrimStart().StartsWith('{')) named.Add((part[..eq].Trim(), Unquote(part[(eq + 1)..].Trim())));
                else positional.Add(Unquote(part.Trim()));
            }
            return (name, positional, named);
        }

        /// <summary>A quoted value is literal text, even when it starts with a brace (kept as "{}…", the literal escape).</summary>
        static string Unquote(string s) => s.Length >= 2 && (s[0] == '\'' && s[^1] == '\'' || s[0] == '"' && s[^1] == '"')
            ? (s[1] == '{' && !s[1..].StartsWith("{}") ? "{}" : "") + s[1..^1] : s;

        static IEnumerable<string> SplitTopLevel(string s)
        {
            var depth = 0; var quote = '\0'; var sb = new StringBuilder();
            foreach (var c in s)
            {
                if (quote != '\0') { if (c == quote) quote = '\0'; sb.Append(c); continue; }
                if (c == '\'' ) { quote = c; sb.Append(c); continue; }
                if (c == '{') depth++;
                if (c == '}') depth--;
                if (c == ',' && depth == 0) { if (sb.ToString().Trim().Length > 0) yield return sb.ToString(); sb.Clear(); continue; }
                sb.Append(c);
            }
            if (sb.ToString().Trim().Length > 0) yield return sb.ToString();
        }

        static int IndexOfTopLevel(string s, char ch)
        {
            var depth = 0;
            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
                else if (s[i] == ch && depth == 0) return i;
            }
            return -1;
        }

        static object Value(string v, XElement el, XamlLoader.Context ctx) =>
            v.StartsWith('{') && !v.StartsWith("{}") ? Evaluate(v, el, ctx) : v.StartsWith("{}") ? v[2..] : v;

        public static object Evaluate(string text, XElement el, XamlLoader.Context ctx)
        {
            var (name, positional, named) = Parse(text);
            var colon = name.IndexOf(':');
            var ns = colon < 0 ? el.GetDefaultNamespace() : el.GetNamespaceOfPrefix(name[..colon]);
            var local = colon < 0 ? name : name[(colon + 1)..];
            if (local.EndsWith("Extension")) local = local[..^"Extension".Length];
            var isX = ns?.NamespaceName == XamlLoader.XNs;
            string Arg(string key) => named.FirstOrDefault(n => n.key == key).value ?? (positional.Count > 0 && key == "__0" ? positional[0] : null);

            switch (local)
            {
                case "Binding":
                {
                    var b = new Binding(positional.FirstOrDefault() ?? ".");
                    foreach (var (k, v) in named)
                    {
                        switch (k)
                        {
                            case "Path": b.Path = v; break;
                            case "Mode": b.Mode = Enum.Parse<BindingMode>(v, true); break;
                            case "Converter": b.Converter = (IValueConverter)Value(v, el, ctx); break;
                            case "ConverterParameter": b.ConverterParameter = Value(v, el, ctx); break;
                            case "StringFormat": b.StringFormat = (string)Value(v, el, ctx); break;
                            case "Source": b.Source = Value(v, el, ctx); break;
                            case "FallbackValue": b.FallbackValue = Value(v, el, ctx); break;
                            case "TargetNullValue": b.TargetNullValue = Value(v, el, ctx); break;
                            case "x:DataType": case "DataType": break;
                            default: throw new XamlParseException($"Binding has no {k}");
                        }
                    }
                    return b;
                }
                case "StaticResource":
                case "DynamicResource":
                    // DynamicResource is resolved once here, like StaticResource, and a missing
                    // key throws. In MAUI a DynamicResource follows later changes to the resource
                    // and leaves the property unset while the key is missing.
                    return XamlLoader.FindStaticResource(Arg("Key") ?? positional[0], el, ctx);
                case "Static" when isX:
                {
                    var member = Arg("Member") ?? positional[0];
                    var dot = member.LastIndexOf('.');
                    var type = XamlLoader.ResolveTypeName(member[..dot], el);
                    var m = member[(dot + 1)..];
                    var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy;
                    if (type.GetProperty(m, flags) is { } p) return p.GetValue(null);
                    if (type.GetField(m, flags) is { } f) return f.GetValue(null);
                    throw new XamlParseException($"x:Static {member} not found");
                }
                case "Reference" when isX:
                    return new ReferenceSource { Name = Arg("Name") ?? positional[0], Scope = ctx.Scope };
                case "Type" when isX:
                    return XamlLoader.ResolveTypeName(Arg("TypeName") ?? positional[0], el);
                case "Null" when isX:
                    return null;
                case "AppThemeBinding":
                    return new AppThemeValue
                    {
                        Light = Arg("Light") is { } l ? Value(l, el, ctx) : null,
                        Dark = Arg("Dark") is { } d ? Value(d, el, ctx) : null,
                        Default = Arg("Default") is { } df ? Value(df, el, ctx) : null,
                    };
                case "DataTemplate":
                    return new DataTemplate(XamlLoader.ResolveTypeName(Arg("TypeName") ?? positional[0], el));
                case "RelativeSource":
                {
                    var r = new RelativeBindingSource();
                    var mode = Arg("Mode") ?? positional.FirstOrDefault();
                    if (Arg("AncestorType") is { } at) r.AncestorType = (Type)Value(at, el, ctx);
                    if (Arg("AncestorLevel") is { } al) r.AncestorLevel = int.Parse(al);
                    if (mode != null) r.Mode = Enum.Parse<RelativeBindingSourceMode>(mode, true);
                    return r;
                }
                case "OnPlatform":
                    // This always takes the Android value, falling back to Default and then to
                    // empty text, and reads only named arguments. MAUI picks the entry for the
                    // platform the app runs on.
                    return Value(Arg("Android") ?? Arg("Default") ?? "", el, ctx);
                default:
                    // Markup extension classes defined by the app land here and throw. MAUI
                    // instead creates any IMarkupExtension type found under the name and uses the
                    // result of its ProvideValue.
                    throw new XamlParseException($"Markup extension {name} is not supported");
            }
        }
    }
}
