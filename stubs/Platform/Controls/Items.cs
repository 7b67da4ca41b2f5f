// Stand-in for Microsoft.Maui.Controls CollectionView / ListView / Picker: rows made from the item template for every item, selection and commands.
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls
{
    /// <summary>
    /// ItemsHost builds one row view per item, up front, from the item template whenever
    /// ItemsSource or ItemTemplate is set, and keeps each row as a logical child. It patches single
    /// Add and Remove notices in place and rebuilds on any other change. MAUI instead creates row
    /// views lazily through the platform handler. Nothing here scrolls or recycles rows, so
    /// scrolling, taps and selection happen only when SendScrolled, SendItemTapped or the
    /// SelectedItem setters are called.
    /// </summary>
    public class ItemsViewScrolledEventArgs : EventArgs
    {
        public double HorizontalDelta { get; init; }
        public double VerticalDelta { get; init; }
        public double HorizontalOffset { get; init; }
        public double VerticalOffset { get; init; }
        public int FirstVisibleItemIndex { get; init; }
        public int CenterItemIndex { get; init; }
        public int LastVisibleItemIndex { get; init; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IReadOnlyList<object> previous, IReadOnlyList<object> current) { PreviousSelection = previous; CurrentSelection = current; }
        public IReadOnlyList<object> PreviousSelection { get; }
        public IReadOnlyList<object> CurrentSelection { get; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    /// <summary>Keeps one row view per item of ItemsSource (the list the phone host shows), or the empty view.</summary>
    public abstract class ItemsHost : View
    {
        readonly List<(object item, View view)> _rows = new();
        INotifyCollectionChanged _observed;
        View _emptyView;

        internal abstract DataTemplate RowTemplate { get; }
        internal abstract IEnumerable RowSource { get; }
        internal virtual object EmptyContent => null;

        public IReadOnlyList<View> ItemViews => _rows.Select(r => r.view).ToList();

        /// <summary>The view shown for an item.</summary>
        public View GetItemView(object item) => _rows.FirstOrDefault(r => Equals(r.item, item)).view;

        public object GetItemOfView(View view) => _rows.FirstOrDefault(r => r.view == view).item;

        internal void Rebuild()
        {
            if (_observed != null) _observed.CollectionChanged -= OnCollectionChanged;
            _observed = RowSource as INotifyCollectionChanged;
            if (_observed != null) _observed.CollectionChanged += OnCollectionChanged;
            foreach (var (_, v) in _rows) RemoveLogicalChild(v);
            _rows.Clear();
            var i = 0;
            if (RowSource != null) foreach (var item in RowSource) InsertRow(i++, item);
            UpdateEmptyView();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0:
                    for (var i = 0; i < e.NewItems.Count; i++) InsertRow(e.NewStartingIndex + i, e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
                    for (var i = 0; i < e.OldItems.Count; i++) RemoveRow(e.OldStartingIndex);
                    break;
                default:
                    Rebuild();
                    return;
            }
            UpdateEmptyView();
        }

        void InsertRow(int index, object item)
        {
            var view = CreateRowView(item);
            index = Math.Min(index, _rows.Count);
            _rows.Insert(index, (item, view));
            view.BindingContext = item;
            InsertLogicalChild(index, view);
        }

        void RemoveRow(int index)
        {
            if (index >= _rows.Count) return;
            var view = _rows[index].view;
            _rows.RemoveAt(index);
            RemoveLogicalChild(view);
        }

        View CreateRowView(object item)
        {
            var content = RowTemplate?.CreateContent();
            return content switch
            {
                View v => v,
                ViewCell cell => cell.View,
                _ => new Label { Text = item?.ToString() },
            };
        }

        void UpdateEmptyView()
        {
            var empty = _rows.Count == 0 ? EmptyContent switch
            {
                null => null,
                View v => v,
                var o => _emptyView is Label l && Equals(l.Text, o.ToString()) ? l : new Label { Text = o.ToString() },
            } : null;
            if (empty == _emptyView) return;
            RemoveLogicalChild(_emptyView);
            _emptyView = empty;
            AddLogicalChild(empty);
        }
    }

    public class ItemsView : ItemsHost
    {
        public static readonly BindableProperty ItemsSourceProperty = BP.Create<ItemsView, IEnumerable>(nameof(ItemsSource), changed: (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty ItemTemplateProperty = BP.Create<ItemsView, DataTemplate>(nameof(ItemTemplate), changed: (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty EmptyViewProperty = BP.Create<ItemsView, object>(nameof(EmptyView), changed: (b, o, n) => ((ItemsView)b).Rebuild());
        public static readonly BindableProperty RemainingItemsThresholdProperty = BP.Create<ItemsView, int>(nameof(RemainingItemsThreshold), -1);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandProperty = BP.Create<ItemsView, ICommand>(nameof(RemainingItemsThresholdReachedCommand));
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandParameterProperty = BP.Create<ItemsView, object>(nameof(RemainingItemsThresholdReachedCommandParameter));
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BP.Create<ItemsView, ScrollBarVisibility>(nameof(VerticalScrollBarVisibility));
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BP.Create<ItemsView, ScrollBarVisibility>(nameof(HorizontalScrollBarVisibility));

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
        public ICommand RemainingItemsThresholdReachedCommand { get => (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty); set => SetValue(RemainingItemsThresholdReachedCommandProperty, value); }
        public object RemainingItemsThresholdReachedCommandParameter { get => GetValue(RemainingItemsThresholdReachedCommandParameterProperty); set => SetValue(RemainingItemsThresholdReachedCommandParameterProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }

        internal override DataTemplate RowTemplate => ItemTemplate;
        internal override IEnumerable RowSource => ItemsSource;
        internal override object EmptyContent => EmptyView;

        public event EventHandler<ItemsViewScrolledEventArgs> Scrolled;
        public event EventHandler RemainingItemsThresholdReached;

        /// <summary>The user scrolled the list; near its end the "remaining items" command runs.</summary>
        public void SendScrolled(ItemsViewScrolledEventArgs e)
        {
            Scrolled?.Invoke(this, e);
            var count = ItemViews.Count;
            // The threshold is checked here on every SendScrolled, against the count of rows
            // already built; in MAUI the platform handler decides when
            // RemainingItemsThresholdReached fires. For example, with 10 rows and a threshold of
            // 2, LastVisibleItemIndex 7 or more triggers it, and -1 turns the check off.
            if (RemainingItemsThreshold >= 0 && e.LastVisibleItemIndex >= count - 1 - RemainingItemsThreshold) SendRemainingItemsThresholdReached();
        }

        public void SendRemainingItemsThresholdReached()
        {
            RemainingItemsThresholdReached?.Invoke(this, EventArgs.Empty);
            var p = RemainingItemsThresholdReachedCommandParameter;
            if (RemainingItemsThresholdReachedCommand?.CanExecute(p) == true) RemainingItemsThresholdReachedCommand.Execute(p);
        }
    }

    public class SelectableItemsView : ItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = BP.Create<SelectableItemsView, SelectionMode>(nameof(SelectionMode));
        /// <summary>
        /// Only the single SelectedItem is tracked. SelectionMode is stored but never read, and
        /// there is no SelectedItems list as MAUI has, so each side of SelectionChanged holds at
        /// most one item, whatever the mode.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BP.Create<SelectableItemsView, object>(nameof(SelectedItem), null, BindingMode.TwoWay, (b, o, n) =>
        {
            var view = (SelectableItemsView)b;
            var previous = o == null ? Array.Empty<object>() : new[] { o };
            var current = n == null ? Array.Empty<object>() : new[] { n };
            view.SelectionChanged?.Invoke(view, new SelectionChangedEventArgs(previous, current));
            var p = view.SelectionChangedCommandParameter;
            if (view.SelectionChangedCommand?.CanExecute(p) == true) view.SelectionChangedCommand.Execute(p);
        });
        public static readonly BindableProperty SelectionChangedCommandProperty = BP.Create<SelectableItemsView, ICommand>(nameof(SelectionChangedCommand));
        public static readonly BindableProperty SelectionChangedCommandParameterProperty = BP.Create<SelectableItemsView, object>(nameof(SelectionChangedCommandParameter));

        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
        public object SelectionChangedCommandParameter { get => GetValue(SelectionChangedCommandParameterProperty); set => SetValue(SelectionChangedCommandParameterProperty, value); }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }

    public class StructuredItemsView : SelectableItemsView
    {
        /// <summary>
        /// Header and Footer are plain properties here with no view made for them, whereas MAUI
        /// backs them with bindable properties.
        /// </summary>
        public object Header { get; set; }
        public object Footer { get; set; }
    }

    public class CollectionView : StructuredItemsView { }

    public class ListView : ItemsHost
    {
        public static readonly BindableProperty ItemsSourceProperty = BP.Create<ListView, IEnumerable>(nameof(ItemsSource), changed: (b, o, n) => ((ListView)b).Rebuild());
        public static readonly BindableProperty ItemTemplateProperty = BP.Create<ListView, DataTemplate>(nameof(ItemTemplate), changed: (b, o, n) => ((ListView)b).Rebuild());
        public static readonly BindableProperty SelectedItemProperty = BP.Create<ListView, object>(nameof(SelectedItem), null, BindingMode.OneWayToSource, (b, o, n) =>
        {
            var lv = (ListView)b;
            lv.ItemSelected?.Invoke(lv, new SelectedItemChangedEventArgs(n, lv.IndexOf(n)));
        });

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        internal override DataTemplate RowTemplate => ItemTemplate;
        internal override IEnumerable RowSource => ItemsSource;

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        int IndexOf(object item)
        {
            var i = 0;
            if (ItemsSource != null) foreach (var x in ItemsSource) { if (Equals(x, item)) return i; i++; }
            return -1;
        }

        /// <summary>The user tapped a row: it is selected, then ItemTapped is raised.</summary>
        public void SendItemTapped(object item)
        {
            SelectedItem = item;
            // Group is always null because this stub has no grouping; MAUI fills it for grouped
            // lists.
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, IndexOf(item)));
        }
    }

    public class Picker : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BP.Create<Picker, IList>(nameof(ItemsSource), changed: (b, o, n) => ((Picker)b).OnItemsSourceChanged());
        public static readonly BindableProperty SelectedIndexProperty = BP.Create<Picker, int>(nameof(SelectedIndex), -1, BindingMode.TwoWay, (b, o, n) => ((Picker)b).OnSelectedIndexChanged());
        public static readonly BindableProperty SelectedItemProperty = BP.Create<Picker, object>(nameof(SelectedItem), null, BindingMode.TwoWay, (b, o, n) => ((Picker)b).OnSelectedItemChanged());
        public static readonly BindableProperty TitleProperty = BP.Create<Picker, string>(nameof(Title));
        public static readonly BindableProperty TitleColorProperty = BP.Create<Picker, Color>(nameof(TitleColor));
        public static readonly BindableProperty TextColorProperty = BP.Create<Picker, Color>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = BP.Create<Picker, double>(nameof(FontSize), 14d);

        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TitleColor { get => (Color)GetValue(TitleColorProperty); set => SetValue(TitleColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public BindingBase ItemDisplayBinding { get; set; }
        /// <summary>
        /// Items is a plain list that OnItemsSourceChanged refills from ItemsSource. In MAUI it
        /// cannot be changed by hand while ItemsSource is set.
        /// </summary>
        public IList<string> Items { get; } = new List<string>();
        public event EventHandler SelectedIndexChanged;

        bool _syncing;

        /// <summary>The text shown for an item: ItemDisplayBinding's path on it, else its text.</summary>
        public string GetDisplayText(object item)
        {
            if (item != null && ItemDisplayBinding is Binding b)
            {
                // Only the Binding's Path is walked; its converter and string format play no part
                // here, unlike a real ItemDisplayBinding.
                var v = new PathObserver(b.Path, () => { }).Evaluate(item, out var ok, out _, out _);
                return ok ? v?.ToString() : null;
            }
            return item?.ToString();
        }

        void OnItemsSourceChanged()
        {
            Items.Clear();
            if (ItemsSource != null) foreach (var i in ItemsSource) Items.Add(GetDisplayText(i));
            // A new ItemsSource recomputes SelectedIndex from the current SelectedItem, giving -1
            // if the item is absent, and raises SelectedIndexChanged.
            OnSelectedItemChanged();
        }

        void OnSelectedIndexChanged()
        {
            if (_syncing) return;
            _syncing = true;
            var list = ItemsSource;
            SelectedItem = list != null && SelectedIndex >= 0 && SelectedIndex < list.Count ? list[SelectedIndex] : null;
            _syncing = false;
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnSelectedItemChanged()
        {
            if (_syncing) return;
            _syncing = true;
            SelectedIndex = ItemsSource?.IndexOf(SelectedItem) ?? -1;
            _syncing = false;
            // Setting either property raises SelectedIndexChanged exactly once: the _syncing flag
            // makes the nested callback return before it would raise it a second time.
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
