// Stand-in for Microsoft.Maui.Controls Element / VisualElement / View: the element tree, resources, styles, behaviors, triggers.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui
{
    public interface IElement { IElementHandler Handler { get; set; } Maui.IElement Parent { get; } }
    public interface IView : IElement { }
    public interface ITextStyle { }
    public interface IImageSource { }
    public interface IAnimatable { void BatchBegin(); void BatchCommit(); }
}

namespace Microsoft.Maui.Controls
{
    /// <summary>Creates bindable properties with the owner's name and type: keeps the control files short.</summary>
    internal static class BP
    {
        public static BindableProperty Create<TOwner, T>(string name, object defaultValue = null, BindingMode mode = BindingMode.OneWay,
            BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(TOwner), defaultValue, mode, propertyChanged: changed);
        public static BindableProperty Attached<TOwner, T>(string name, object defaultValue = null, BindingPropertyChangedDelegate changed = null)
            => BindableProperty.CreateAttached(name, typeof(T), typeof(TOwner), defaultValue, propertyChanged: changed);
    }

    public interface IResourcesProvider { ResourceDictionary Resources { get; set; } bool IsResourcesCreated { get; } }

    public class ElementEventArgs : EventArgs { public ElementEventArgs(Element element) => Element = element; public Element Element { get; } }

    public abstract class Element : BindableObject, Maui.IElement
    {
        Element _parent;
        readonly List<Element> _logicalChildren = new();
        IElementHandler _handler;
        Style _implicitStyle;

        public string StyleId { get; set; }
        public string AutomationId { get; set; }
        public Guid Id { get; } = Guid.NewGuid();

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent = value;
                SetInheritedBindingContext(value?.BindingContext);
                OnParentSet();
                ParentChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        Maui.IElement Maui.IElement.Parent => Parent;

        public event EventHandler ParentChanged;
        public event EventHandler HandlerChanged;
        public event EventHandler<ElementEventArgs> ChildAdded;
        public event EventHandler<ElementEventArgs> ChildRemoved;

        public IElementHandler Handler
        {
            get => _handler;
            set { if (_handler == value) return; _handler = value; OnHandlerChanged(); HandlerChanged?.Invoke(this, EventArgs.Empty); }
        }
        protected virtual void OnHandlerChanged() { }

        /// <summary>The children in the tree (what the phone host walks to show the screen).</summary>
        public IReadOnlyList<Element> LogicalChildren => _logicalChildren;

        internal void AddLogicalChild(Element child)
        {
            if (child == null || _logicalChildren.Contains(child)) return;
            _logicalChildren.Add(child);
            child.Parent = this;
            ChildAdded?.Invoke(this, new ElementEventArgs(child));
        }

        internal void InsertLogicalChild(int index, Element child)
        {
            if (child == null || _logicalChildren.Contains(child)) return;
            _logicalChildren.Insert(Math.Min(index, _logicalChildren.Count), child);
            child.Parent = this;
            ChildAdded?.Invoke(this, new ElementEventArgs(child));
        }

        internal void RemoveLogicalChild(Element child)
        {
            if (child == null || !_logicalChildren.Remove(child)) return;
            if (child.Parent == this) child.Parent = null;
            ChildRemoved?.Invoke(this, new ElementEventArgs(child));
        }

        internal void ClearLogicalChildren() { foreach (var c in _logicalChildren.ToList()) RemoveLogicalChild(c); }

        internal override void PropagateBindingContext()
        {
            foreach (var child in _logicalChildren.ToList()) child.SetInheritedBindingContext(BindingContext);
        }

        protected virtual void OnParentSet()
        {
            RefreshTreeBindings(this);
            if (_parent is VisualElement { IsLoaded: true } && this is VisualElement ve && !ve.IsLoaded)
            {
                ve.SendLoaded();
                Microsoft.Maui.Platform.ElementExtensions.AttachHandlers(this);
            }
        }

        static void RefreshTreeBindings(Element e)
        {
            e.ApplyImplicitStyle();
            e.RefreshRelativeBindings();
            foreach (var c in e._logicalChildren) RefreshTreeBindings(c);
        }

        internal Xaml.NameScope NameScope { get; set; }

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.NameScope != null) return e.NameScope.Find(name);
            return null;
        }

        /// <summary>Resources of this element, then its parents, then the application.</summary>
        internal bool TryGetResource(string key, out object value)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e is IResourcesProvider { IsResourcesCreated: true } p && p.Resources.TryGetValue(key, out value)) return true;
            value = null;
            var app = Application.Current;
            return app != null && app != this && app.Resources.TryGetValue(key, out value);
        }

        void ApplyImplicitStyle()
        {
            if (_implicitStyle != null || this is not VisualElement) return;
            for (var t = GetType(); t != null && t != typeof(Element); t = t.BaseType)
            {
                if (TryGetResource(t.FullName, out var s) && s is Style style && (t == GetType() || style.ApplyToDerivedTypes))
                {
                    _implicitStyle = style;
                    style.Apply(this);
                    (this as VisualElement)?.Style?.Apply(this);
                    return;
                }
            }
        }
    }

    public class NavigableElement : Element
    {
        /// <summary>
        /// Every element here shares the current Shell's navigation, or an empty proxy when there
        /// is no Shell. MAUI gives each element its own navigation proxy, which reaches its page's
        /// navigation stack with or without a Shell.
        /// </summary>
        public INavigation Navigation => Shell.Current?.Navigation ?? NavigationProxy.Empty;
    }

    public class VisualElement : NavigableElement, IResourcesProvider, Maui.IView, IAnimatable
    {
        public static readonly BindableProperty BackgroundColorProperty = BP.Create<VisualElement, Color>(nameof(BackgroundColor));
        public static readonly BindableProperty BackgroundProperty = BP.Create<VisualElement, Brush>(nameof(Background));
        public static readonly BindableProperty IsVisibleProperty = BP.Create<VisualElement, bool>(nameof(IsVisible), true);
        public static readonly BindableProperty IsEnabledProperty = BP.Create<VisualElement, bool>(nameof(IsEnabled), true);
        public static readonly BindableProperty HeightRequestProperty = BP.Create<VisualElement, double>(nameof(HeightRequest), -1d);
        public static readonly BindableProperty WidthRequestProperty = BP.Create<VisualElement, double>(nameof(WidthRequest), -1d);
        public static readonly BindableProperty MinimumWidthRequestProperty = BP.Create<VisualElement, double>(nameof(MinimumWidthRequest), -1d);
        public static readonly BindableProperty MaximumWidthRequestProperty = BP.Create<VisualElement, double>(nameof(MaximumWidthRequest), double.PositiveInfinity);
        public static readonly BindableProperty MaximumHeightRequestProperty = BP.Create<VisualElement, double>(nameof(MaximumHeightRequest), double.PositiveInfinity);
        public static readonly BindableProperty OpacityProperty = BP.Create<VisualElement, double>(nameof(Opacity), 1d);
        public static readonly BindableProperty InputTransparentProperty = BP.Create<VisualElement, bool>(nameof(InputTransparent));
        public static readonly BindableProperty ZIndexProperty = BP.Create<VisualElement, int>(nameof(ZIndex));
        public static readonly BindableProperty TranslationXProperty = BP.Create<VisualElement, double>(nameof(TranslationX));
        public static readonly BindableProperty TranslationYProperty = BP.Create<VisualElement, double>(nameof(TranslationY));
        public static readonly BindableProperty ClipProperty = BP.Create<VisualElement, Shapes.Geometry>(nameof(Clip));
        public static readonly BindableProperty ShadowProperty = BP.Create<VisualElement, Shadow>(nameof(Shadow));
        public static readonly BindableProperty StyleProperty = BP.Create<VisualElement, Style>(nameof(Style), changed: (b, o, n) =>
        {
            (o as Style)?.Unapply(b);
            (n as Style)?.Apply(b);
        });

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double MaximumWidthRequest { get => (double)GetValue(MaximumWidthRequestProperty); set => SetValue(MaximumWidthRequestProperty, value); }
        public double MaximumHeightRequest { get => (double)GetValue(MaximumHeightRequestProperty); set => SetValue(MaximumHeightRequestProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public int ZIndex { get => (int)GetValue(ZIndexProperty); set => SetValue(ZIndexProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public Shapes.Geometry Clip { get => (Shapes.Geometry)GetValue(ClipProperty); set => SetValue(ClipProperty, value); }
        public Shadow Shadow { get => (Shadow)GetValue(ShadowProperty); set => SetValue(ShadowProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

        /// <summary>No layout happens: the size is what was requested, -1 when nothing was.</summary>
        public double Height => HeightRequest;
        public double Width => WidthRequest;

        ResourceDictionary _resources;
        public ResourceDictionary Resources { get => _resources ??= new ResourceDictionary(); set => _resources = value; }
        bool IResourcesProvider.IsResourcesCreated => _resources != null;

        public IList<TriggerBase> Triggers { get; }
        public IList<Behavior> Behaviors { get; }

        public VisualElement()
        {
            Triggers = new AttachedCollection<TriggerBase>(t => t.AttachTo(this), t => t.DetachFrom(this));
            Behaviors = new AttachedCollection<Behavior>(b => b.AttachTo(this), b => b.DetachFrom(this));
        }

        public bool IsLoaded { get; private set; }
        public event EventHandler Loaded;
        public event EventHandler Unloaded;
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public bool IsFocused { get; private set; }

        /// <summary>
        /// Here Focus always returns true and raises Focused at once, with no platform view
        /// involved. In MAUI the result depends on whether the platform view actually takes focus,
        /// so it can be false.
        /// </summary>
        public bool Focus() { IsFocused = true; Focused?.Invoke(this, new FocusEventArgs(this, true)); return true; }
        public void Unfocus() { IsFocused = false; Unfocused?.Invoke(this, new FocusEventArgs(this, false)); }

        /// <summary>Raised when the element's page is first shown, or when it joins a shown tree.</summary>
        internal void SendLoaded()
        {
            if (IsLoaded) return;
            IsLoaded = true;
            Loaded?.Invoke(this, EventArgs.Empty);
            foreach (var c in LogicalChildren.OfType<VisualElement>().ToList()) c.SendLoaded();
        }

        internal void SendUnloaded()
        {
            if (!IsLoaded) return;
            IsLoaded = false;
            foreach (var c in LogicalChildren.OfType<VisualElement>().ToList()) c.SendUnloaded();
            Unloaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Both batch methods are empty in this stub. MAUI's VisualElement keeps a nesting count in
        /// them and raises BatchCommitted when the outermost BatchCommit closes the batch.
        /// </summary>
        void IAnimatable.BatchBegin() { }
        void IAnimatable.BatchCommit() { }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BP.Create<View, LayoutOptions>(nameof(HorizontalOptions), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BP.Create<View, LayoutOptions>(nameof(VerticalOptions), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BP.Create<View, Thickness>(nameof(Margin));

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }

        public IList<IGestureRecognizer> GestureRecognizers { get; }

        public View()
        {
            GestureRecognizers = new AttachedCollection<IGestureRecognizer>(g => AddLogicalChild(g as Element), g => RemoveLogicalChild(g as Element));
        }
    }

    /// <summary>A list that tells its owner when items come and go (behaviors, triggers, gestures, children).</summary>
    public class AttachedCollection<T> : ObservableCollection<T>
    {
        readonly Action<T> _added, _removed;
        public AttachedCollection(Action<T> added, Action<T> removed) { _added = added; _removed = removed; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _added?.Invoke(item); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); _removed?.Invoke(item); }
        protected override void SetItem(int index, T item) { var old = this[index]; base.SetItem(index, item); _removed?.Invoke(old); _added?.Invoke(item); }
        protected override void ClearItems() { var items = this.ToList(); base.ClearItems(); foreach (var i in items) _removed?.Invoke(i); }
    }
}
