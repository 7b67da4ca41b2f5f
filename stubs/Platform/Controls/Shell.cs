// Stand-in for Microsoft.Maui.Controls Shell: items, tabs, flyout, routes, GoToAsync with query parameters, a navigation stack per tab.
using System.Collections;
using System.Collections.ObjectModel;
using System.Reflection;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui
{
    public interface IToolbar : IElement { }
    public interface IToolbarElement { IToolbar Toolbar { get; } }
}

namespace Microsoft.Maui.Controls
{
    public static class Routing
    {
        static readonly Dictionary<string, Type> _routes = new();
        /// <summary>
        /// Any route string is stored, and registering the same route again replaces the earlier
        /// type. MAUI validates the route and throws for an empty one.
        /// </summary>
        public static void RegisterRoute(string route, Type type) { lock (_routes) _routes[route] = type; }
        public static void UnRegisterRoute(string route) { lock (_routes) _routes.Remove(route); }
        public static void Clear() { lock (_routes) _routes.Clear(); }
        internal static Type GetRouteType(string route) { lock (_routes) return _routes.GetValueOrDefault(route); }
    }

    public enum ShellNavigationSource { Unknown, Push, Pop, PopToRoot, Insert, Remove, ShellItemChanged, ShellSectionChanged, ShellContentChanged }

    public class ShellNavigationState
    {
        public ShellNavigationState() { }
        public ShellNavigationState(string location) => Location = new Uri(location, UriKind.RelativeOrAbsolute);
        public ShellNavigationState(Uri location) => Location = location;
        public Uri Location { get; }
        public static implicit operator ShellNavigationState(string value) => new(value);
        public static implicit operator ShellNavigationState(Uri uri) => new(uri);
        public override string ToString() => Location?.OriginalString;
    }

    public class ShellNavigatingEventArgs : EventArgs
    {
        public ShellNavigatingEventArgs(ShellNavigationState current, ShellNavigationState target, ShellNavigationSource source, bool canCancel)
        { Current = current; Target = target; Source = source; CanCancel = canCancel; }
        public ShellNavigationState Current { get; }
        public ShellNavigationState Target { get; }
        public ShellNavigationSource Source { get; }
        public bool CanCancel { get; }
        public bool Cancelled { get; private set; }
        public bool Cancel() { if (!CanCancel) return false; Cancelled = true; return true; }
    }

    public class ShellNavigatedEventArgs : EventArgs
    {
        public ShellNavigatedEventArgs(ShellNavigationState previous, ShellNavigationState current, ShellNavigationSource source)
        { Previous = previous; Current = current; Source = source; }
        public ShellNavigationState Previous { get; }
        public ShellNavigationState Current { get; }
        public ShellNavigationSource Source { get; }
    }

    public class BaseShellItem : NavigableElement
    {
        static int _routeCounter;
        public static readonly BindableProperty TitleProperty = BP.Create<BaseShellItem, string>(nameof(Title));
        public static readonly BindableProperty IconProperty = BP.Create<BaseShellItem, ImageSource>(nameof(Icon));
        public static readonly BindableProperty IsVisibleProperty = BP.Create<BaseShellItem, bool>(nameof(IsVisible), true);
        public static readonly BindableProperty IsEnabledProperty = BP.Create<BaseShellItem, bool>(nameof(IsEnabled), true);
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public ImageSource FlyoutIcon { get => Icon; set => Icon = value; }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        string _route;
        public string Route { get => _route ??= $"D_FAULT_{GetType().Name}{Interlocked.Increment(ref _routeCounter)}"; set => _route = value; }
    }

    public class ShellGroupItem : BaseShellItem { }

    /// <summary>A list that parents its items to the owner and wraps loose children the way Shell does.</summary>
    public sealed class ShellElementCollection<T> : ObservableCollection<T>, IList where T : Element
    {
        readonly Element _owner;
        readonly Func<object, T> _wrap;
        internal ShellElementCollection(Element owner, Func<object, T> wrap) { _owner = owner; _wrap = wrap; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _owner.AddLogicalChild(item); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); _owner.RemoveLogicalChild(item); }
        protected override void ClearItems() { foreach (var i in this.ToList()) _owner.RemoveLogicalChild(i); base.ClearItems(); }
        int IList.Add(object value) { Add(value as T ?? _wrap(value)); return Count - 1; }
    }

    [ContentProperty(nameof(Items))]
    public class ShellItem : ShellGroupItem
    {
        ShellSection _current;
        public ShellItem() => Items = new ShellElementCollection<ShellSection>(this, o => (ShellSection)o);
        public ShellElementCollection<ShellSection> Items { get; }

        internal void SetCurrentSilently(ShellSection section) => _current = section;

        public ShellSection CurrentItem
        {
            get => _current ?? Items.FirstOrDefault();
            set
            {
                if (CurrentItem == value) return;
                var shell = Parent as Shell;
                if (shell != null && shell.CurrentItem == this) shell.SwitchTo(() => _current = value, ShellNavigationSource.ShellSectionChanged);
                else _current = value;
                OnPropertyChanged();
            }
        }
    }

    public class TabBar : ShellItem { }
    public class FlyoutItem : ShellItem { }

    /// <summary>A flyout menu entry that is not a page.</summary>
    public sealed class MenuShellItem : ShellItem
    {
        internal MenuShellItem(MenuItem menuItem) { MenuItem = menuItem; AddLogicalChild(menuItem); }
        public MenuItem MenuItem { get; }
    }

    [ContentProperty(nameof(Items))]
    public class ShellSection : ShellGroupItem
    {
        ShellContent _current;
        internal readonly List<Page> Stack = new();
        ShellNavigation _navigation;

        public ShellSection() => Items = new ShellElementCollection<ShellContent>(this, o => o as ShellContent);
        public ShellElementCollection<ShellContent> Items { get; }

        public ShellContent CurrentItem
        {
            get => _current ?? Items.FirstOrDefault();
            set { _current = value; OnPropertyChanged(); }
        }

        /// <summary>The root page (from the current content) and the pages pushed on it.</summary>
        public IReadOnlyList<Page> Pages => new[] { CurrentItem?.GetOrCreatePage() }.Where(p => p != null).Concat(Stack).ToList();

        public Page TopPage => Stack.Count > 0 ? Stack[^1] : CurrentItem?.GetOrCreatePage();

        internal new INavigation Navigation => _navigation ??= new ShellNavigation(this);
    }

    public class Tab : ShellSection { }

    [ContentProperty(nameof(Content))]
    public class ShellContent : BaseShellItem
    {
        public static readonly BindableProperty ContentProperty = BP.Create<ShellContent, object>(nameof(Content), changed: (b, o, n) =>
        {
            var sc = (ShellContent)b;
            sc.RemoveLogicalChild(o as Element);
            sc.AddLogicalChild(n as Element);
        });
        public static readonly BindableProperty ContentTemplateProperty = BP.Create<ShellContent, DataTemplate>(nameof(ContentTemplate));
        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

        /// <summary>The page, made once from the template (through the app's services).</summary>
        public Page GetOrCreatePage()
        {
            if (Content is Page p) return p;
            if (ContentTemplate == null) return null;
            var page = ContentTemplate.CreateContent() as Page;
            Content = page;
            return page;
        }
    }


    /// <summary>The shell's toolbar: the title and toolbar items of the page on top.</summary>
    public class Toolbar : Element, IToolbar
    {
        readonly Shell _shell;
        internal Toolbar(Shell shell) => _shell = shell;
        public string Title => _shell.CurrentPage?.Title;
        public IList<ToolbarItem> ToolbarItems => _shell.CurrentPage?.ToolbarItems ?? new List<ToolbarItem>();
        internal void ApplyChanges() => OnPropertyChanged(nameof(ToolbarItems));
    }

    [ContentProperty(nameof(Items))]
    public class Shell : Page, IToolbarElement
    {
        public static readonly BindableProperty TabBarIsVisibleProperty = BP.Attached<Shell, bool>("TabBarIsVisible", true);
        public static readonly BindableProperty FlyoutBehaviorProperty = BP.Attached<Shell, FlyoutBehavior>("FlyoutBehavior", FlyoutBehavior.Flyout);
        public static readonly BindableProperty FlyoutIsPresentedProperty = BP.Create<Shell, bool>(nameof(FlyoutIsPresented), false, BindingMode.TwoWay);
        public static readonly BindableProperty FlyoutHeaderProperty = BP.Create<Shell, object>(nameof(FlyoutHeader), changed: (b, o, n) =>
        {
            ((Shell)b).RemoveLogicalChild(o as Element);
            ((Shell)b).AddLogicalChild(n as Element);
        });
        public static readonly BindableProperty FlyoutHeaderBehaviorProperty = BP.Create<Shell, FlyoutHeaderBehavior>(nameof(FlyoutHeaderBehavior));
        public static readonly BindableProperty MenuItemTemplateProperty = BP.Create<Shell, DataTemplate>(nameof(MenuItemTemplate));
        public static readonly BindableProperty ItemTemplateProperty = BP.Create<Shell, DataTemplate>(nameof(ItemTemplate));

        public static bool GetTabBarIsVisible(BindableObject obj) => (bool)obj.GetValue(TabBarIsVisibleProperty);
        public static void SetTabBarIsVisible(BindableObject obj, bool value) => obj.SetValue(TabBarIsVisibleProperty, value);
        public static FlyoutBehavior GetFlyoutBehavior(BindableObject obj) => (FlyoutBehavior)obj.GetValue(FlyoutBehaviorProperty);
        public static void SetFlyoutBehavior(BindableObject obj, FlyoutBehavior value) => obj.SetValue(FlyoutBehaviorProperty, value);

        public bool FlyoutIsPresented { get => (bool)GetValue(FlyoutIsPresentedProperty); set => SetValue(FlyoutIsPresentedProperty, value); }
        public object FlyoutHeader { get => GetValue(FlyoutHeaderProperty); set => SetValue(FlyoutHeaderProperty, value); }
        public FlyoutHeaderBehavior FlyoutHeaderBehavior { get => (FlyoutHeaderBehavior)GetValue(FlyoutHeaderBehaviorProperty); set => SetValue(FlyoutHeaderBehaviorProperty, value); }
        public DataTemplate MenuItemTemplate { get => (DataTemplate)GetValue(MenuItemTemplateProperty); set => SetValue(MenuItemTemplateProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public FlyoutBehavior FlyoutBehavior { get => GetFlyoutBehavior(this); set => SetFlyoutBehavior(this, value); }

        ShellItem _current;
        Toolbar _toolbar;

        public Shell()
        {
            Items = new ShellElementCollection<ShellItem>(this, Wrap);
        }

        static ShellItem Wrap(object o) => o switch
        {
            MenuItem m => new MenuShellItem(m),
            ShellSection s => new ShellItem { Items = { s } },
            ShellContent c => new ShellItem { Items = { new ShellSection { Items = { c } } } },
            Page p => new ShellItem { Items = { new ShellSection { Items = { new ShellContent { Content = p } } } } },
            _ => throw new ArgumentException($"{o?.GetType()} cannot be a shell item"),
        };

        public static Shell Current => Application.Current?.MainPage as Shell;

        public ShellElementCollection<ShellItem> Items { get; }

        /// <summary>The flyout: menu items and flyout items, in order.</summary>
        public IReadOnlyList<ShellItem> FlyoutItems => Items.Where(i => i is MenuShellItem or FlyoutItem).ToList();

        public ShellItem CurrentItem
        {
            get => _current ?? Items.FirstOrDefault(i => i is not MenuShellItem);
            set
            {
                if (CurrentItem == value) return;
                SwitchTo(() => _current = value, ShellNavigationSource.ShellItemChanged);
                OnPropertyChanged();
            }
        }

        ShellSection CurrentSection => CurrentItem?.CurrentItem;

        /// <summary>The page on the screen.</summary>
        public Page CurrentPage => CurrentSection?.TopPage;

        /// <summary>
        /// Pushed pages appear here by class name, not by the route they were pushed with as in
        /// MAUI. For example, a page registered as "details" with class DetailsPage makes the state
        /// end in DetailsPage.
        /// </summary>
        public ShellNavigationState CurrentState => new("//" + string.Join("/",
            new[] { CurrentItem?.Route, CurrentSection?.Route, CurrentSection?.CurrentItem?.Route }.Where(r => r != null)
            .Concat(CurrentSection?.Stack.Select(p => p.GetType().Name) ?? Enumerable.Empty<string>())));

        public new INavigation Navigation => CurrentSection?.Navigation ?? NavigationProxy.Empty;

        IToolbar IToolbarElement.Toolbar => _toolbar ??= new Toolbar(this);

        public event EventHandler<ShellNavigatingEventArgs> Navigating;
        public event EventHandler<ShellNavigatedEventArgs> Navigated;

        protected virtual void OnNavigating(ShellNavigatingEventArgs args) { }
        protected virtual void OnNavigated(ShellNavigatedEventArgs args) { }

        public override void SendAppearing()
        {
            if (HasAppeared) return;
            base.SendAppearing();
            CurrentPage?.SendAppearing();
        }

        public override void SendDisappearing()
        {
            CurrentPage?.SendDisappearing();
            base.SendDisappearing();
        }

        /// <summary>Switch tab or item: the page on screen disappears, the new one appears.</summary>
        internal void SwitchTo(Action change, ShellNavigationSource source)
        {
            var before = CurrentPage;
            var state = CurrentState;
            if (HasAppeared && !ProposeNavigation(state, state, source)) return;
            change();
            Shown(before, CurrentPage, state, source);
        }

        bool ProposeNavigation(ShellNavigationState current, ShellNavigationState target, ShellNavigationSource source)
        {
            var args = new ShellNavigatingEventArgs(current, target, source, canCancel: true);
            OnNavigating(args);
            Navigating?.Invoke(this, args);
            return !args.Cancelled;
        }

        void Shown(Page before, Page after, ShellNavigationState previous, ShellNavigationSource source)
        {
            if (before != after && HasAppeared)
            {
                before?.SendDisappearing();
                before?.SendNavigatedFrom(after);
                after?.SendAppearing();
                after?.SendNavigatedTo(before);
            }
            var args = new ShellNavigatedEventArgs(previous, CurrentState, source);
            OnNavigated(args);
            Navigated?.Invoke(this, args);
        }

        public Task GoToAsync(ShellNavigationState state) => GoToAsync(state, true, null);
        public Task GoToAsync(ShellNavigationState state, bool animate) => GoToAsync(state, animate, null);
        public Task GoToAsync(ShellNavigationState state, IDictionary<string, object> parameters) => GoToAsync(state, true, parameters);

        public Task GoToAsync(ShellNavigationState state, bool animate, IDictionary<string, object> parameters)
        {
            var uri = state.Location.OriginalString;
            var query = new Dictionary<string, object>();
            var q = uri.IndexOf('?');
            if (q >= 0)
            {
                foreach (var pair in uri[(q + 1)..].Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var eq = pair.IndexOf('=');
                    var key = Uri.UnescapeDataString(eq < 0 ? pair : pair[..eq]);
                    query[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair[(eq + 1)..].Replace('+', ' '));
                }
                uri = uri[..q];
            }
            if (parameters != null) foreach (var kv in parameters) query[kv.Key] = kv.Value;

            var section = CurrentSection;
            var absolute = uri.StartsWith("//");
            var segments = uri.Trim('/').Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();

            // An absolute route names shell items/sections/contents first, then pages to push.
            ShellItem targetItem = CurrentItem;
            ShellSection targetSection = section;
            if (absolute)
            {
                while (segments.Count > 0 && MatchShellElement(segments[0], ref targetItem, ref targetSection)) segments.RemoveAt(0);
            }

            var pops = absolute ? 0 : segments.TakeWhile(s => s == "..").Count();
            var pushes = segments.Skip(pops).ToList();
            foreach (var p in pushes)
                if (p == ".." || Routing.GetRouteType(p) == null)
                    throw new ArgumentException($"unable to figure out route for: {state.Location}", nameof(state));
            if (!absolute && pops > section.Stack.Count) pops = section.Stack.Count; // ".." on a tab's root page stays there
            if (!absolute && pops == 0 && pushes.Count == 0) return Task.CompletedTask;

            var source = absolute ? (targetItem != CurrentItem ? ShellNavigationSource.ShellItemChanged
                    : targetSection != section ? ShellNavigationSource.ShellSectionChanged : ShellNavigationSource.PopToRoot)
                : pushes.Count > 0 ? ShellNavigationSource.Push
                : ShellNavigationSource.Pop;
            if (pushes.Count > 0 && absolute && targetSection == section && section.Stack.Count == 0) source = ShellNavigationSource.Push;

            var previous = CurrentState;
            if (!ProposeNavigation(previous, state, source)) return Task.CompletedTask;

            var before = CurrentPage;
            if (absolute)
            {
                _current = targetItem;
                targetItem.SetCurrentSilently(targetSection);
                section = targetSection;
                PopPages(section, section.Stack.Count, before);
            }
            else PopPages(section, pops, before);

            foreach (var route in pushes)
            {
                var page = (Page)DataTemplate.CreateFromType(Routing.GetRouteType(route));
                page.SetValue(RouteProperty, route);
                section.Stack.Add(page);
                section.AddLogicalChild(page);
            }
            var after = CurrentPage;
            if (query.Count > 0 && after != null) ApplyQueryAttributes(after, query);
            Shown(before, after, previous, source);
            return Task.CompletedTask;
        }

        internal static readonly BindableProperty RouteProperty = BP.Attached<Shell, string>("Route");

        bool MatchShellElement(string route, ref ShellItem item, ref ShellSection section)
        {
            foreach (var i in Items)
            {
                if (i is MenuShellItem) continue;
                if (i.Route == route) { item = i; section = i.CurrentItem; return true; }
                foreach (var s in i.Items)
                {
                    if (s.Route == route) { item = i; section = s; return true; }
                    foreach (var c in s.Items)
                        if (c.Route == route) { item = i; section = s; s.CurrentItem = c; return true; }
                }
            }
            return false;
        }

        /// <summary>Takes pages off the top of a tab's stack (the page on screen disappears in Shown).</summary>
        static void PopPages(ShellSection section, int count, Page onScreen)
        {
            for (var i = 0; i < count && section.Stack.Count > 0; i++)
            {
                var page = section.Stack[^1];
                section.Stack.RemoveAt(section.Stack.Count - 1);
                if (page != onScreen) { page.SendDisappearing(); }
                section.RemoveLogicalChild(page);
            }
        }

        /// <summary>Query parameters go to the page and to its view model: IQueryAttributable, then [QueryProperty].</summary>
        internal static void ApplyQueryAttributes(Page page, IDictionary<string, object> query)
        {
            Apply(page);
            if (page.BindingContext != null && page.BindingContext != page) Apply(page.BindingContext);

            void Apply(object target)
            {
                if (target is IQueryAttributable qa) qa.ApplyQueryAttributes(new Dictionary<string, object>(query));
                foreach (var attr in target.GetType().GetCustomAttributes<QueryPropertyAttribute>(true))
                {
                    if (!query.TryGetValue(attr.QueryId, out var value)) continue;
                    var prop = target.GetType().GetProperty(attr.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (prop == null || !prop.CanWrite) continue;
                    if (value != null && !prop.PropertyType.IsInstanceOfType(value) && ValueConversion.TryConvert(value, prop.PropertyType, out var c)) value = c;
                    if (value == null || prop.PropertyType.IsInstanceOfType(value)) prop.SetValue(target, value);
                }
            }
        }

        /// <summary>The phone's back key: the page first, then one page back in the current tab.</summary>
        public override bool SendBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            if (FlyoutIsPresented) { FlyoutIsPresented = false; return true; }
            if (CurrentSection == null || CurrentSection.Stack.Count == 0) return false;
            _ = GoToAsync("..");
            return true;
        }

        internal Task<Page> Pop(ShellSection section, ShellNavigationSource source, int count)
        {
            if (section.Stack.Count == 0 || count == 0) return Task.FromResult<Page>(null);
            var previous = CurrentState;
            var top = section.Stack[^1];
            if (!ProposeNavigation(previous, previous, source)) return Task.FromResult<Page>(null);
            var before = CurrentPage;
            PopPages(section, count, before);
            Shown(before, CurrentPage, previous, source);
            return Task.FromResult(top);
        }

        internal void Push(ShellSection section, Page page)
        {
            var previous = CurrentState;
            if (!ProposeNavigation(previous, previous, ShellNavigationSource.Push)) return;
            var before = CurrentPage;
            section.Stack.Add(page);
            section.AddLogicalChild(page);
            Shown(before, CurrentPage, previous, ShellNavigationSource.Push);
        }

        internal void Remove(ShellSection section, Page page)
        {
            if (!section.Stack.Contains(page)) return;
            var before = CurrentPage;
            section.Stack.Remove(page);
            section.RemoveLogicalChild(page);
            if (before == page) Shown(before, CurrentPage, CurrentState, ShellNavigationSource.Remove);
        }
    }

    /// <summary>INavigation of one tab: the root is shown as null like MAUI's shell does.</summary>
    internal sealed class ShellNavigation : INavigation
    {
        readonly ShellSection _section;
        public ShellNavigation(ShellSection section) => _section = section;
        Shell Shell => _section.Parent?.Parent as Shell;
        public IReadOnlyList<Page> NavigationStack => new Page[] { null }.Concat(_section.Stack).ToList();
        /// <summary>
        /// This is always empty because this stub has no modal navigation. MAUI's shell lists
        /// modally pushed pages here.
        /// </summary>
        public IReadOnlyList<Page> ModalStack => Array.Empty<Page>();
        public Task PushAsync(Page page) { Shell?.Push(_section, page); return Task.CompletedTask; }
        public Task PushAsync(Page page, bool animated) => PushAsync(page);
        public Task<Page> PopAsync() => Shell?.Pop(_section, ShellNavigationSource.Pop, 1) ?? Task.FromResult<Page>(null);
        public Task<Page> PopAsync(bool animated) => PopAsync();
        public Task PopToRootAsync() => Shell?.Pop(_section, ShellNavigationSource.PopToRoot, _section.Stack.Count) ?? Task.CompletedTask;
        public Task PopToRootAsync(bool animated) => PopToRootAsync();
        public void RemovePage(Page page) => Shell?.Remove(_section, page);
        public void InsertPageBefore(Page page, Page before)
        {
            var i = _section.Stack.IndexOf(before);
            // A page before which to insert that is not in the stack is ignored here. MAUI throws
            // ArgumentException for it.
            if (i < 0) return;
            _section.Stack.Insert(i, page);
            _section.AddLogicalChild(page);
        }
    }
}
