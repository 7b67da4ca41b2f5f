// Stand-in for Microsoft.Maui.Controls Binding / MultiBinding / RelativeSource: paths observed through INotifyPropertyChanged.
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Microsoft.Maui.Controls;

public abstract class BindingBase
{
    public BindingMode Mode { get; set; }
    public string StringFormat { get; set; }
    public object FallbackValue { get; set; }
    public object TargetNullValue { get; set; }
    internal abstract BindingExpressionBase CreateExpression(BindableObject target, BindableProperty property);
}

public sealed class Binding : BindingBase
{
    public Binding() { }
    public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
        string stringFormat = null, object source = null)
    {
        Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
    }
    public string Path { get; set; } = ".";
    public IValueConverter Converter { get; set; }
    public object ConverterParameter { get; set; }
    public object Source { get; set; }
    public static readonly object DoNothing = new();
    internal override BindingExpressionBase CreateExpression(BindableObject target, BindableProperty property) => new BindingExpression(this, target, property);
}

[ContentProperty(nameof(Bindings))]
public sealed class MultiBinding : BindingBase
{
    public IList<BindingBase> Bindings { get; set; } = new List<BindingBase>();
    public IMultiValueConverter Converter { get; set; }
    public object ConverterParameter { get; set; }
    internal override BindingExpressionBase CreateExpression(BindableObject target, BindableProperty property) => new MultiBindingExpression(this, target, property);
}

public enum RelativeBindingSourceMode { TemplatedParent, Self, FindAncestor, FindAncestorBindingContext }

public sealed class RelativeBindingSource
{
    public RelativeBindingSource() { }
    public RelativeBindingSource(RelativeBindingSourceMode mode, Type ancestorType = null, int ancestorLevel = 1)
    { _mode = mode; AncestorType = ancestorType; AncestorLevel = ancestorLevel; }
    RelativeBindingSourceMode? _mode;
    public RelativeBindingSourceMode Mode
    {
        get => _mode ?? (AncestorType != null && !typeof(Element).IsAssignableFrom(AncestorType)
            ? RelativeBindingSourceMode.FindAncestorBindingContext : RelativeBindingSourceMode.FindAncestor);
        set => _mode = value;
    }
    public Type AncestorType { get; set; }
    public int AncestorLevel { get; set; } = 1;
    public static RelativeBindingSource Self { get; } = new(RelativeBindingSourceMode.Self);

    internal object Resolve(BindableObject target, out bool ok)
    {
        ok = true;
        // TemplatedParent gets no case of its own in this stub. With no ancestor type, the loop
        // below stops at once, so ok comes back false and the binding falls back. MAUI instead
        // binds to the control whose ControlTemplate holds the target.
        if (Mode == RelativeBindingSourceMode.Self) return target;
        var level = 0;
        for (var e = (target as Element)?.Parent; e != null; e = e.Parent)
        {
            if (AncestorType == null) break;
            if (Mode == RelativeBindingSourceMode.FindAncestorBindingContext)
            {
                if (AncestorType.IsInstanceOfType(e.BindingContext) && ++level >= AncestorLevel) return e.BindingContext;
            }
            else if (AncestorType.IsInstanceOfType(e) && ++level >= AncestorLevel) return e;
        }
        ok = false;
        return null;
    }
}

/// <summary>{x:Reference Name}: the named element, looked up when the binding is applied.</summary>
internal sealed class ReferenceSource
{
    public string Name; public Xaml.NameScope Scope;
    public object Resolve() => Scope?.Find(Name);
}

internal abstract class BindingExpressionBase
{
    public abstract BindingBase Binding { get; }
    public abstract void Apply();
    public abstract void Detach();
    public virtual void OnTargetChanged(object value) { }
    internal virtual bool UsesRelativeSource => false;
}

/// <summary>Walks a path ("A.B[0].C") from a source, watching every object on the way.</summary>
internal sealed class PathObserver
{
    readonly string[] _parts;
    readonly Action _changed;
    readonly List<(INotifyPropertyChanged obj, PropertyChangedEventHandler h)> _subs = new();

    public PathObserver(string path, Action changed)
    {
        _changed = changed;
        path = (path ?? ".").Trim();
        var parts = new List<string>();
        foreach (var raw in path.Split('.'))
        {
            var p = raw.Trim();
            if (p.Length == 0) continue;
            var b = p.IndexOf('[');
            if (b > 0) { parts.Add(p[..b]); p = p[b..]; }
            while (p.StartsWith('['))
            {
                var e = p.IndexOf(']');
                parts.Add(p[..(e + 1)]);
                p = p[(e + 1)..];
            }
            if (p.Length > 0) parts.Add(p);
        }
        _parts = parts.ToArray();
    }

    public void Unsubscribe()
    {
        foreach (var (o, h) in _subs) o.PropertyChanged -= h;
        _subs.Clear();
    }

    /// <summary>Evaluates the path and (re)subscribes to each step. ok=false when a step could not be reached.</summary>
    public object Evaluate(object source, out bool ok, out object owner, out string lastPart)
    {
        Unsubscribe();
        owner = null; lastPart = null;
        var current = source;
        for (var i = 0; i < _parts.Length; i++)
        {
            if (current == null) { ok = false; return null; }
            var part = _parts[i];
            if (current is INotifyPropertyChanged npc)
            {
                var name = part.StartsWith('[') ? "Item" : part;
                PropertyChangedEventHandler h = (_, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || e.PropertyName == "Item[]" ||
                        (name == "Item" && e.PropertyName.StartsWith("Item"))) _changed();
                };
                npc.PropertyChanged += h;
                _subs.Add((npc, h));
            }
            owner = current; lastPart = part;
            if (!TryGet(current, part, out current)) { ok = false; return null; }
        }
        ok = true;
        return current;
    }

    internal static bool TryGet(object obj, string part, out object value)
    {
        value = null;
        if (part.StartsWith('['))
        {
            var key = part[1..^1].Trim();
            if (obj is IList list && int.TryParse(key, out var index))
            {
                if (index < 0 || index >= list.Count) return false;
                value = list[index]; return true;
            }
            if (obj is IDictionary dict) { value = dict.Contains(key) ? dict[key] : null; return true; }
            var indexer = obj.GetType().GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1);
            if (indexer == null) return false;
            var pt = indexer.GetIndexParameters()[0].ParameterType;
            if (!ValueConversion.TryConvert(key, pt, out var k)) return false;
            try { value = indexer.GetValue(obj, new[] { k }); return true; } catch { return false; }
        }
        var prop = FindProperty(obj.GetType(), part);
        if (prop == null)
        {
            var field = obj.GetType().GetField(part, BindingFlags.Public | BindingFlags.Instance);
            if (field == null) return false;
            value = field.GetValue(obj); return true;
        }
        value = prop.GetValue(obj);
        return true;
    }

    internal static PropertyInfo FindProperty(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (p != null && p.GetIndexParameters().Length == 0) return p;
        }
        foreach (var i in type.GetInterfaces())
        {
            var p = i.GetProperty(name);
            if (p != null) return p;
        }
        return null;
    }

    internal static bool TrySet(object owner, string part, object value)
    {
        if (owner == null || part == null || part.StartsWith('[')) return false;
        var prop = FindProperty(owner.GetType(), part);
        if (prop == null || !prop.CanWrite) return false;
        if (value != null && !prop.PropertyType.IsInstanceOfType(value) && ValueConversion.TryConvert(value, prop.PropertyType, out var c)) value = c;
        if (value == null && prop.PropertyType.IsValueType && Nullable.GetUnderlyingType(prop.PropertyType) == null) return false;
        prop.SetValue(owner, value);
        return true;
    }

    public bool IsSelf => _parts.Length == 0;
}

internal sealed class BindingExpression : BindingExpressionBase
{
    readonly Binding _binding;
    readonly BindableObject _target;
    readonly BindableProperty _property;
    readonly PathObserver _path;
    object _owner; string _lastPart; bool _updatingSource, _updatingTarget;
    bool _detached;

    public BindingExpression(Binding binding, BindableObject target, BindableProperty property)
    {
        _binding = binding; _target = target; _property = property;
        _path = new PathObserver(binding.Path, () => { if (!_detached) Apply(); });
    }

    public override BindingBase Binding => _binding;
    internal override bool UsesRelativeSource => _binding.Source is RelativeBindingSource;

    BindingMode Mode => _binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : _binding.Mode;

    internal object ResolveSource(out bool ok)
    {
        ok = true;
        return _binding.Source switch
        {
            RelativeBindingSource r => r.Resolve(_target, out ok),
            ReferenceSource x => x.Resolve(),
            null => _property == BindableObject.BindingContextProperty ? _target.InheritedBindingContext : _target.BindingContext,
            var s => s,
        };
    }

    public override void Apply()
    {
        if (_detached || _updatingSource) return;
        var source = ResolveSource(out var ok);
        var value = ok ? _path.Evaluate(source, out ok, out _owner, out _lastPart) : null;
        if (Mode == BindingMode.OneWayToSource)
        {
            if (ok) OnTargetChanged(_target.GetValue(_property));
            return;
        }
        if (!ok && source == null && _binding.Source == null && _binding.FallbackValue == null)
        {
            // No context yet: MAUI leaves the target on its default.
            SetTarget(_property.DefaultValue);
            return;
        }
        SetTarget(ok ? Convert(value) : _binding.FallbackValue ?? _property.DefaultValue);
    }

    object Convert(object value)
    {
        if (_binding.Converter != null)
            value = _binding.Converter.Convert(value, _property.ReturnType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
        if (value == Microsoft.Maui.Controls.Binding.DoNothing) return _target.GetValue(_property);
        if (value == null) return _binding.TargetNullValue ?? null;
        if (_binding.StringFormat != null) value = string.Format(CultureInfo.CurrentCulture, _binding.StringFormat, value);
        return value;
    }

    void SetTarget(object value)
    {
        if (value != null && !_property.ReturnType.IsInstanceOfType(value))
            value = ValueConversion.TryConvert(value, _property.ReturnType, out var c) ? c : _property.DefaultValue;
        _updatingTarget = true;
        try { _target.SetValueFromBinding(_property, value); }
        finally { _updatingTarget = false; }
    }

    public override void OnTargetChanged(object value)
    {
        if (_detached || _updatingTarget) return;
        var mode = Mode;
        if (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource) return;
        if (_owner == null) { var s = ResolveSource(out var ok); if (ok) _path.Evaluate(s, out _, out _owner, out _lastPart); }
        if (_binding.Converter != null)
        {
            var prop = _owner == null ? null : PathObserver.FindProperty(_owner.GetType(), _lastPart ?? "");
            value = _binding.Converter.ConvertBack(value, prop?.PropertyType ?? typeof(object), _binding.ConverterParameter, CultureInfo.CurrentUICulture);
        }
        _updatingSource = true;
        try { PathObserver.TrySet(_owner, _lastPart, value); }
        finally { _updatingSource = false; }
    }

    public override void Detach() { _detached = true; _path.Unsubscribe(); }
}

internal sealed class MultiBindingExpression : BindingExpressionBase
{
    readonly MultiBinding _binding;
    readonly BindableObject _target;
    readonly BindableProperty _property;
    readonly List<(Binding b, PathObserver path)> _parts = new();
    bool _detached;

    public MultiBindingExpression(MultiBinding binding, BindableObject target, BindableProperty property)
    {
        _binding = binding; _target = target; _property = property;
        foreach (var b in binding.Bindings.OfType<Binding>())
            _parts.Add((b, new PathObserver(b.Path, () => { if (!_detached) Apply(); })));
    }

    public override BindingBase Binding => _binding;
    internal override bool UsesRelativeSource => _parts.Any(p => p.b.Source is RelativeBindingSource);

    public override void Apply()
    {
        if (_detached) return;
        var values = new object[_parts.Count];
        for (var i = 0; i < _parts.Count; i++)
        {
            var (b, path) = _parts[i];
            var ok = true;
            var source = b.Source switch
            {
                RelativeBindingSource r => r.Resolve(_target, out ok),
                ReferenceSource x => x.Resolve(),
                null => _target.BindingContext,
                var s => s,
            };
            var v = ok ? path.Evaluate(source, out ok, out _, out _) : null;
            if (ok && b.Converter != null) v = b.Converter.Convert(v, typeof(object), b.ConverterParameter, CultureInfo.CurrentUICulture);
            if (ok && b.StringFormat != null && v != null) v = string.Format(b.StringFormat, v);
            values[i] = ok ? v : b.FallbackValue;
        }
        object value;
        if (_binding.Converter != null)
            value = _binding.Converter.Convert(values, _property.ReturnType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
        else if (_binding.StringFormat != null)
            value = string.Format(CultureInfo.CurrentCulture, _binding.StringFormat, values);
        else value = values;
        if (_binding.Converter != null && _binding.StringFormat != null && value != null)
            value = string.Format(_binding.StringFormat, value);
        if (value != null && !_property.ReturnType.IsInstanceOfType(value))
            value = ValueConversion.TryConvert(value, _property.ReturnType, out var c) ? c : _property.DefaultValue;
        _target.SetValueFromBinding(_property, value ?? _binding.TargetNullValue);
    }

    /// <summary>
    /// This class never overrides OnTargetChanged, so a TwoWay or OneWayToSource MultiBinding never
    /// writes back here and IMultiValueConverter.ConvertBack is never called. MAUI does push target
    /// changes back to each source through ConvertBack.
    /// </summary>
    public override void Detach() { _detached = true; foreach (var p in _parts) p.path.Unsubscribe(); }
}

/// <summary>Type conversions used by bindings, setters and the XAML reader.</summary>
internal static class ValueConversion
{
    public static bool TryConvert(object value, Type type, out object result)
    {
        result = value;
        if (value == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        if (type.IsInstanceOfType(value)) return true;
        var under = Nullable.GetUnderlyingType(type) ?? type;
        try
        {
            if (under == typeof(string)) { result = value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString(); return true; }
            if (value is string s) return Xaml.XamlTypeConversion.TryFromString(s, under, out result);
            if (under.IsEnum)
            {
                if (value.GetType().IsPrimitive) { result = Enum.ToObject(under, value); return true; }
                return false;
            }
            if (value is IConvertible && (under.IsPrimitive || under == typeof(decimal)))
            {
                result = System.Convert.ChangeType(value, under, CultureInfo.InvariantCulture);
                return true;
            }
            var op = under.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == under &&
                    m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (op != null) { result = op.Invoke(null, new[] { value }); return true; }
        }
        catch (Exception) { }
        result = null;
        return false;
    }
}
