// Stand-in for Microsoft.Maui.Controls BindableObject / BindableProperty: plain property store with bindings, styles and triggers.
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Dispatching;

namespace Microsoft.Maui.Controls;

public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
public delegate object CoerceValueDelegate(BindableObject bindable, object value);
public delegate object CreateDefaultValueDelegate(BindableObject bindable);

public interface IValueConverter
{
    object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
}

public interface IMultiValueConverter
{
    object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
    object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);
}

public sealed class BindableProperty
{
    public string PropertyName { get; }
    public Type ReturnType { get; }
    public Type DeclaringType { get; }
    public object DefaultValue { get; }
    public BindingMode DefaultBindingMode { get; }
    public bool IsAttached { get; init; }
    internal BindingPropertyChangedDelegate PropertyChanged { get; init; }
    internal CoerceValueDelegate CoerceValue { get; init; }
    internal CreateDefaultValueDelegate DefaultValueCreator { get; init; }
    internal bool Inherited { get; init; }

    BindableProperty(string name, Type returnType, Type declaringType, object defaultValue, BindingMode mode)
    {
        PropertyName = name;
        ReturnType = returnType;
        DeclaringType = declaringType;
        if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
            defaultValue = Activator.CreateInstance(returnType);
        else if (defaultValue != null && !returnType.IsInstanceOfType(defaultValue) && ValueConversion.TryConvert(defaultValue, returnType, out var c))
            defaultValue = c;
        DefaultValue = defaultValue;
        DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
    }

    /// <summary>
    /// validateValue and propertyChanging are dropped: MAUI throws ArgumentException when
    /// validateValue rejects a value, and it calls propertyChanging before each change.
    /// </summary>
    public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
        BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
        BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangedDelegate propertyChanging = null,
        CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        => new(propertyName, returnType, declaringType, defaultValue, defaultBindingMode)
        { PropertyChanged = propertyChanged, CoerceValue = coerceValue, DefaultValueCreator = defaultValueCreator };

    public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
        BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
        BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangedDelegate propertyChanging = null,
        CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        => new(propertyName, returnType, declaringType, defaultValue, defaultBindingMode)
        { PropertyChanged = propertyChanged, CoerceValue = coerceValue, DefaultValueCreator = defaultValueCreator, IsAttached = true };

    public override string ToString() => DeclaringType.Name + "." + PropertyName;
}

/// <summary>Where a stored value came from: a higher source wins over a lower one.</summary>
internal enum ValueSource { Default, Style, Trigger, Local }

public abstract class BindableObject : INotifyPropertyChanged
{
    internal sealed class Slot
    {
        public object Value;
        public ValueSource Source;
        public BindingExpressionBase Binding;
        public object BeforeTrigger; public ValueSource BeforeTriggerSource; public int TriggerDepth;
    }

    readonly Dictionary<BindableProperty, Slot> _values = new();
    object _inheritedContext;
    bool _contextSet;

    public static readonly BindableProperty BindingContextProperty =
        BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null);

    public event PropertyChangedEventHandler PropertyChanged;
    public event PropertyChangingEventHandler PropertyChanging;
    public event EventHandler BindingContextChanged;

    public IDispatcher Dispatcher => Dispatching.Dispatcher.GetForCurrentThread();

    public object BindingContext
    {
        get => _contextSet ? GetValue(BindingContextProperty) : _inheritedContext;
        set => SetValue(BindingContextProperty, value);
    }

    internal object InheritedBindingContext => _inheritedContext;

    public object GetValue(BindableProperty property)
    {
        if (property == null) throw new ArgumentNullException(nameof(property));
        if (_values.TryGetValue(property, out var slot) && slot.Source != ValueSource.Default) return slot.Value;
        if (property == BindingContextProperty) return _inheritedContext;
        if (property.DefaultValueCreator != null)
        {
            slot = GetSlot(property);
            if (slot.Value == null) slot.Value = property.DefaultValueCreator(this);
            return slot.Value;
        }
        return property.DefaultValue;
    }

    public bool IsSet(BindableProperty property) => _values.TryGetValue(property, out var s) && s.Source != ValueSource.Default;

    public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, ValueSource.Local, fromBinding: false);

    public void ClearValue(BindableProperty property)
    {
        if (!_values.TryGetValue(property, out var slot) || slot.Source == ValueSource.Default) return;
        var old = slot.Value;
        slot.Source = ValueSource.Default;
        slot.Value = null;
        if (property == BindingContextProperty) { _contextSet = false; ApplyBindingContext(old); return; }
        var now = GetValue(property);
        if (!Equals(old, now)) Changed(property, old, now);
    }

    internal Slot GetSlot(BindableProperty property)
    {
        if (!_values.TryGetValue(property, out var slot)) _values[property] = slot = new Slot { Source = ValueSource.Default };
        return slot;
    }

    internal void SetValueCore(BindableProperty property, object value, ValueSource source, bool fromBinding)
    {
        if (property == null) throw new ArgumentNullException(nameof(property));
        value = Coerce(property, value);
        var slot = GetSlot(property);
        if (source < slot.Source && !fromBinding) return; // e.g. a style setter under a local value
        if (slot.TriggerDepth > 0 && source == ValueSource.Local && !fromBinding)
        { slot.BeforeTrigger = value; slot.BeforeTriggerSource = source; return; }
        var old = GetValue(property);
        slot.Value = value;
        slot.Source = source == ValueSource.Default ? ValueSource.Local : source;
        if (property == BindingContextProperty)
        {
            _contextSet = true;
            if (!ReferenceEquals(old, value)) ApplyBindingContext(old);
            return;
        }
        if (Equals(old, value)) return;
        if (!fromBinding) slot.Binding?.OnTargetChanged(value); // the source first (a SelectionChangedCommand reads the VM)
        Changed(property, old, value);
    }

    /// <summary>
    /// Only the type is converted; the property's coerceValue delegate is never called here, while
    /// MAUI passes each set value through it.
    /// </summary>
    static object Coerce(BindableProperty property, object value)
    {
        var type = property.ReturnType;
        if (value == null)
        {
            // Null for a non-nullable value type becomes the default here; MAUI refuses such a
            // value and keeps the old one.
            if (type.IsValueType && Nullable.GetUnderlyingType(type) == null) value = property.DefaultValue;
        }
        else if (!type.IsInstanceOfType(value) && ValueConversion.TryConvert(value, type, out var converted)) value = converted;
        return value;
    }

    void Changed(BindableProperty property, object old, object value)
    {
        // PropertyChanging fires here after the new value is stored and bypasses
        // OnPropertyChanging; MAUI calls OnPropertyChanging before storing, so an override of it
        // is never reached from a property change in this stub.
        PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(property.PropertyName));
        OnPropertyChanged(property.PropertyName);
        property.PropertyChanged?.Invoke(this, old, value);
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

    /// <summary>Called by the parent element: the context this object sees when it has none of its own.</summary>
    internal void SetInheritedBindingContext(object context)
    {
        var old = BindingContext;
        _inheritedContext = context;
        if (_values.TryGetValue(BindingContextProperty, out var s) && s.Binding != null) s.Binding.Apply();
        if (_contextSet) return;
        if (!ReferenceEquals(old, context)) ApplyBindingContext(old);
    }

    void ApplyBindingContext(object old)
    {
        foreach (var slot in _values.Values.ToList())
            if (slot.Binding != null && slot != _values.GetValueOrDefault(BindingContextProperty)) slot.Binding.Apply();
        OnPropertyChanged(nameof(BindingContext));
        OnBindingContextChanged();
    }

    protected virtual void OnBindingContextChanged()
    {
        BindingContextChanged?.Invoke(this, EventArgs.Empty);
        PropagateBindingContext();
    }

    /// <summary>Elements pass the context on to their children.</summary>
    internal virtual void PropagateBindingContext() { }

    /// <summary>
    /// A null binding ends in NullReferenceException here; MAUI throws ArgumentNullException.
    /// </summary>
    public void SetBinding(BindableProperty targetProperty, BindingBase binding)
    {
        if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
        RemoveBinding(targetProperty);
        var slot = GetSlot(targetProperty);
        slot.Binding = binding.CreateExpression(this, targetProperty);
        slot.Binding.Apply();
    }

    public void RemoveBinding(BindableProperty property)
    {
        if (_values.TryGetValue(property, out var slot) && slot.Binding != null)
        {
            slot.Binding.Detach();
            slot.Binding = null;
        }
    }

    public BindingBase GetBinding(BindableProperty property) =>
        _values.TryGetValue(property, out var slot) ? slot.Binding?.Binding : null;

    internal void RefreshRelativeBindings()
    {
        foreach (var s in _values.Values.ToList()) if (s.Binding?.UsesRelativeSource == true) s.Binding.Apply();
    }

    internal void SetValueFromBinding(BindableProperty property, object value) =>
        SetValueCore(property, value, ValueSource.Local, fromBinding: true);

    // Triggers: keep what was there, restore it when the trigger leaves.
    internal void EnterTrigger(BindableProperty property, object value)
    {
        var slot = GetSlot(property);
        if (slot.TriggerDepth++ == 0) { slot.BeforeTrigger = slot.Value; slot.BeforeTriggerSource = slot.Source; }
        var old = GetValue(property);
        slot.Value = Coerce(property, value); slot.Source = ValueSource.Trigger;
        if (!Equals(old, slot.Value)) Changed(property, old, slot.Value);
    }

    internal void LeaveTrigger(BindableProperty property)
    {
        var slot = GetSlot(property);
        if (slot.TriggerDepth == 0 || --slot.TriggerDepth > 0) return;
        var old = GetValue(property);
        slot.Value = slot.BeforeTrigger; slot.Source = slot.BeforeTriggerSource;
        var now = GetValue(property);
        if (!Equals(old, now)) Changed(property, old, now);
    }

    internal void ApplyStyleValue(BindableProperty property, object value)
    {
        if (value is BindingBase b) { SetBinding(property, b); return; }
        SetValueCore(property, value, ValueSource.Style, fromBinding: false);
    }

    internal void UnapplyStyleValue(BindableProperty property)
    {
        if (_values.TryGetValue(property, out var slot) && slot.Source == ValueSource.Style) ClearValue(property);
    }

    public static void SetInheritedBindingContext(BindableObject bindable, object value) => bindable.SetInheritedBindingContext(value);
}

public static class BindableObjectExtensions
{
    public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
        IValueConverter converter = null, string stringFormat = null)
        => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));

    /// <summary>The light value is used: the stand-in phone runs the light theme unless the app asks for dark.</summary>
    public static void SetAppTheme<T>(this BindableObject self, BindableProperty targetProperty, T light, T dark)
        => self.SetValue(targetProperty, Application.Current?.RequestedTheme == ApplicationModel.AppTheme.Dark ? dark : light);

    /// <summary>
    /// Sets the value once for the current theme; MAUI keeps it following later theme changes.
    /// </summary>
    public static void SetAppThemeColor(this BindableObject self, BindableProperty targetProperty, Graphics.Color light, Graphics.Color dark)
        => self.SetAppTheme(targetProperty, light, dark);
}
