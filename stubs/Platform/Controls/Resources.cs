// Stand-in for Microsoft.Maui.Controls ResourceDictionary, Style/Setter, DataTrigger, Behavior and DataTemplate.
using System.Collections;
using System.Collections.ObjectModel;

namespace Microsoft.Maui.Controls
{
    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> _inner = new();
        readonly ObservableCollection<ResourceDictionary> _merged = new();

        public ICollection<ResourceDictionary> MergedDictionaries => _merged;

        /// <summary>Where a XAML dictionary was loaded from (set by the XAML reader for Source="…").</summary>
        public Uri Source { get; set; }

        public void Add(string key, object value) => _inner[key] = value;

        /// <summary>An implicit style: keyed by its target type.</summary>
        public void Add(Style style) => _inner[style.TargetType.FullName] = style;

        public void Add(ResourceDictionary mergedResourceDictionary) => _merged.Add(mergedResourceDictionary);

        public bool TryGetValue(string key, out object value)
        {
            if (_inner.TryGetValue(key, out value)) return true;
            for (var i = _merged.Count - 1; i >= 0; i--)
                if (_merged[i].TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public object this[string key]
        {
            get => TryGetValue(key, out var v) ? v : throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            set => _inner[key] = value;
        }

        public bool ContainsKey(string key) => TryGetValue(key, out _);
        public bool Remove(string key) => _inner.Remove(key);
        public ICollection<string> Keys => _inner.Keys;
        public ICollection<object> Values => _inner.Values;
        public int Count => _inner.Count;
        public bool IsReadOnly => false;
        public void Add(KeyValuePair<string, object> item) => _inner[item.Key] = item.Value;
        public void Clear() => _inner.Clear();
        public bool Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_inner).Contains(item);
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)_inner).CopyTo(array, arrayIndex);
        public bool Remove(KeyValuePair<string, object> item) => _inner.Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public string TargetName { get; set; }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Style(Type targetType) => TargetType = targetType;
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public Style BasedOn { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public bool CanCascade { get; set; }
        /// <summary>
        /// This stub only stores the key. MAUI looks the key up in the resources and uses the style
        /// it finds there as the base style.
        /// </summary>
        public string BaseResourceKey { get; set; }
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();

        internal void Apply(BindableObject target)
        {
            BasedOn?.Apply(target);
            foreach (var s in Setters)
                if (s.Property != null) target.ApplyStyleValue(s.Property, s.Value);
            if (target is VisualElement ve) foreach (var t in Triggers) t.AttachTo(ve);
        }

        internal void Unapply(BindableObject target)
        {
            foreach (var s in Setters) if (s.Property != null) target.UnapplyStyleValue(s.Property);
            if (target is VisualElement ve) foreach (var t in Triggers) t.DetachFrom(ve);
            BasedOn?.Unapply(target);
        }
    }

    public abstract class TriggerBase : BindableObject
    {
        protected TriggerBase(Type targetType) => TargetType = targetType;
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        internal abstract void AttachTo(VisualElement element);
        internal abstract void DetachFrom(VisualElement element);

        internal void Enter(BindableObject target) { foreach (var s in Setters) if (s.Property != null) target.EnterTrigger(s.Property, s.Value); }
        internal void Leave(BindableObject target) { foreach (var s in Setters) if (s.Property != null) target.LeaveTrigger(s.Property); }
    }

    /// <summary>Applies its setters while the bound value equals Value.</summary>
    [ContentProperty(nameof(Setters))]
    public sealed class DataTrigger : TriggerBase
    {
        public DataTrigger(Type targetType) : base(targetType) { }
        public BindingBase Binding { get; set; }
        public object Value { get; set; }

        readonly Dictionary<VisualElement, (BindableProperty probe, bool active)> _attached = new();

        internal override void AttachTo(VisualElement element)
        {
            if (_attached.ContainsKey(element) || Binding == null) return;
            BindableProperty probe = null;
            probe = BindableProperty.CreateAttached("DataTrigger", typeof(object), typeof(DataTrigger), null,
                propertyChanged: (b, _, n) => Evaluate((VisualElement)b, n));
            _attached[element] = (probe, false);
            element.SetBinding(probe, Binding);
            Evaluate(element, element.GetValue(probe));
        }

        void Evaluate(VisualElement element, object value)
        {
            if (!_attached.TryGetValue(element, out var state)) return;
            var match = Equals(value, Value) || (value != null && Value != null &&
                string.Equals(value.ToString(), Value.ToString(), StringComparison.OrdinalIgnoreCase));
            if (match == state.active) return;
            _attached[element] = (state.probe, match);
            if (match) Enter(element); else Leave(element);
        }

        internal override void DetachFrom(VisualElement element)
        {
            if (!_attached.Remove(element, out var state)) return;
            element.RemoveBinding(state.probe);
            if (state.active) Leave(element);
        }
    }

    public abstract class Behavior : BindableObject
    {
        protected Behavior(Type associatedType) => AssociatedType = associatedType;
        protected Behavior() : this(typeof(BindableObject)) { }
        protected Type AssociatedType { get; }
        /// <summary>
        /// The object is not checked against AssociatedType here. MAUI throws
        /// InvalidOperationException when the object is not of that type. Behavior&lt;T&gt; still
        /// fails here, but through its cast.
        /// </summary>
        internal void AttachTo(BindableObject bindable) => OnAttachedTo(bindable);
        internal void DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);
        protected virtual void OnAttachedTo(BindableObject bindable) { }
        protected virtual void OnDetachingFrom(BindableObject bindable) { }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T)) { }
        protected override void OnAttachedTo(BindableObject bindable) { base.OnAttachedTo(bindable); OnAttachedTo((T)bindable); }
        protected override void OnDetachingFrom(BindableObject bindable) { OnDetachingFrom((T)bindable); base.OnDetachingFrom(bindable); }
        protected virtual void OnAttachedTo(T bindable) { }
        protected virtual void OnDetachingFrom(T bindable) { }
    }

    public class ElementTemplate
    {
        readonly Func<object> _loadTemplate;
        protected ElementTemplate(Func<object> loadTemplate) => _loadTemplate = loadTemplate;
        internal Type Type { get; init; }
        public Func<object> LoadTemplate => _loadTemplate;
        public object CreateContent() => _loadTemplate();
    }

    /// <summary>Makes the views of a list row or a shell page; a template of a page type asks the app's services first.</summary>
    public class DataTemplate : ElementTemplate
    {
        public DataTemplate() : base(() => null) { }
        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }
        public DataTemplate(Type type) : base(() => CreateFromType(type)) => Type = type;

        internal static object CreateFromType(Type type)
        {
            var services = Application.Current?.Services;
            return services != null
                ? Microsoft.Extensions.DependencyInjection.ActivatorUtilities.GetServiceOrCreateInstance(services, type)
                : Activator.CreateInstance(type);
        }
    }

    public abstract class Cell : Element { }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View _view;
        public View View
        {
            get => _view;
            set { RemoveLogicalChild(_view); _view = value; AddLogicalChild(value); }
        }
    }
}
