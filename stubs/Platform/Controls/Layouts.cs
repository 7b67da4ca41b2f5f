// Stand-in for Microsoft.Maui.Controls layouts (Layout, Grid, StackLayout, ContentView, ScrollView, Border, Frame, RefreshView, BoxView): plain trees, no measuring.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls
{
    /// <summary>
    /// These layouts only build trees: children added through Children, Content or Grid.Add become
    /// logical children of their parent in list order. A Content setter swaps the old logical child
    /// for the new one. Padding, Spacing, grid definitions, spans and orientation are stored but
    /// never used to place anything.
    /// </summary>
    [ContentProperty(nameof(Children))]
    public abstract class Layout : View, IList<IView>
    {
        public static readonly BindableProperty PaddingProperty = BP.Create<Layout, Thickness>(nameof(Padding));
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get; set; }

        readonly AttachedCollection<IView> _children;
        /// <summary>
        /// Each child added through the list is inserted as a logical child at the same index it
        /// takes in Children, so both orders match.
        /// </summary>
        protected Layout() => _children = new AttachedCollection<IView>(v => InsertLogicalChild(_children.IndexOf(v), v as Element), v => RemoveLogicalChild(v as Element));

        public IList<IView> Children => _children;
        public int Count => _children.Count;
        public bool IsReadOnly => false;
        public IView this[int index] { get => _children[index]; set => _children[index] = value; }
        public void Add(IView child) => _children.Add(child);
        public void Clear() => _children.Clear();
        public bool Contains(IView item) => _children.Contains(item);
        public void CopyTo(IView[] array, int arrayIndex) => _children.CopyTo(array, arrayIndex);
        public int IndexOf(IView item) => _children.IndexOf(item);
        public void Insert(int index, IView item) => _children.Insert(index, item);
        public bool Remove(IView item) => _children.Remove(item);
        public void RemoveAt(int index) => _children.RemoveAt(index);
        public IEnumerator<IView> GetEnumerator() => _children.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class StackBase : Layout
    {
        public static readonly BindableProperty SpacingProperty = BP.Create<StackBase, double>(nameof(Spacing));
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public class StackLayout : StackBase
    {
        public static readonly BindableProperty OrientationProperty = BP.Create<StackLayout, StackOrientation>(nameof(Orientation));
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
    }

    public class VerticalStackLayout : StackBase { }
    public class HorizontalStackLayout : StackBase { }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BP.Create<ColumnDefinition, GridLength>(nameof(Width), GridLength.Star);
        public ColumnDefinition() { }
        public ColumnDefinition(GridLength width) => Width = width;
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BP.Create<RowDefinition, GridLength>(nameof(Height), GridLength.Star);
        public RowDefinition() { }
        public RowDefinition(GridLength height) => Height = height;
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public class DefinitionCollection<T> : ObservableCollection<T> where T : BindableObject
    {
        public DefinitionCollection() { }
        public DefinitionCollection(params T[] items) : base(items) { }
    }
    public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition>
    {
        public ColumnDefinitionCollection() { }
        public ColumnDefinitionCollection(params ColumnDefinition[] definitions) : base(definitions) { }
    }
    public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition>
    {
        public RowDefinitionCollection() { }
        public RowDefinitionCollection(params RowDefinition[] definitions) : base(definitions) { }
    }

    public class Grid : Layout
    {
        public static readonly BindableProperty RowProperty = BP.Attached<Grid, int>("Row", 0);
        public static readonly BindableProperty ColumnProperty = BP.Attached<Grid, int>("Column", 0);
        public static readonly BindableProperty RowSpanProperty = BP.Attached<Grid, int>("RowSpan", 1);
        public static readonly BindableProperty ColumnSpanProperty = BP.Attached<Grid, int>("ColumnSpan", 1);
        public static readonly BindableProperty RowSpacingProperty = BP.Create<Grid, double>(nameof(RowSpacing));
        public static readonly BindableProperty ColumnSpacingProperty = BP.Create<Grid, double>(nameof(ColumnSpacing));
        public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid), null,
            defaultValueCreator: _ => new RowDefinitionCollection());
        public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions), typeof(ColumnDefinitionCollection), typeof(Grid), null,
            defaultValueCreator: _ => new ColumnDefinitionCollection());

        public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
        public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

        public static int GetRow(BindableObject b) => (int)b.GetValue(RowProperty);
        public static int GetColumn(BindableObject b) => (int)b.GetValue(ColumnProperty);
        public static int GetRowSpan(BindableObject b) => (int)b.GetValue(RowSpanProperty);
        public static int GetColumnSpan(BindableObject b) => (int)b.GetValue(ColumnSpanProperty);
        public static void SetRow(BindableObject b, int value) => b.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject b, int value) => b.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject b, int value) => b.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject b, int value) => b.SetValue(ColumnSpanProperty, value);

        public void Add(IView view, int column, int row)
        {
            if (view is BindableObject b) { SetColumn(b, column); SetRow(b, row); }
            Add(view);
        }
    }

    public static class GridExtensions
    {
        public static void Add(this Grid grid, IView view, int column = 0, int row = 0) => grid.Add(view, column, row);
    }

    [ContentProperty(nameof(Content))]
    public class ContentView : View
    {
        public static readonly BindableProperty ContentProperty = BP.Create<ContentView, View>(nameof(Content), changed: (b, o, n) =>
        {
            var cv = (ContentView)b;
            cv.RemoveLogicalChild(o as Element);
            cv.AddLogicalChild(n as Element);
        });
        public static readonly BindableProperty PaddingProperty = BP.Create<ContentView, Thickness>(nameof(Padding));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BP.Create<Frame, Color>(nameof(BorderColor));
        public static readonly BindableProperty CornerRadiusProperty = BP.Create<Frame, float>(nameof(CornerRadius), -1f);
        public static readonly BindableProperty HasShadowProperty = BP.Create<Frame, bool>(nameof(HasShadow), true);
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
    }

    [ContentProperty(nameof(Content))]
    public class Border : View
    {
        public static readonly BindableProperty ContentProperty = BP.Create<Border, View>(nameof(Content), changed: (b, o, n) =>
        {
            var border = (Border)b;
            border.RemoveLogicalChild(o as Element);
            border.AddLogicalChild(n as Element);
        });
        public static readonly BindableProperty PaddingProperty = BP.Create<Border, Thickness>(nameof(Padding));
        public static readonly BindableProperty StrokeProperty = BP.Create<Border, Brush>(nameof(Stroke));
        public static readonly BindableProperty StrokeThicknessProperty = BP.Create<Border, double>(nameof(StrokeThickness), 1d);
        public static readonly BindableProperty StrokeShapeProperty = BP.Create<Border, Shapes.Shape>(nameof(StrokeShape));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
        public Shapes.Shape StrokeShape { get => (Shapes.Shape)GetValue(StrokeShapeProperty); set => SetValue(StrokeShapeProperty, value); }
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
        public double ScrollX { get; }
        public double ScrollY { get; }
    }

    [ContentProperty(nameof(Content))]
    public class ScrollView : View
    {
        public static readonly BindableProperty OrientationProperty = BP.Create<ScrollView, ScrollOrientation>(nameof(Orientation));
        public static readonly BindableProperty ContentProperty = BP.Create<ScrollView, View>(nameof(Content), changed: (b, o, n) =>
        {
            var sv = (ScrollView)b;
            sv.RemoveLogicalChild(o as Element);
            sv.AddLogicalChild(n as Element);
        });
        public static readonly BindableProperty PaddingProperty = BP.Create<ScrollView, Thickness>(nameof(Padding));
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BP.Create<ScrollView, ScrollBarVisibility>(nameof(VerticalScrollBarVisibility));
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        /// <summary>
        /// ScrollX and ScrollY change only through ScrollToAsync here; in MAUI they also follow the
        /// user's scrolling.
        /// </summary>
        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }
        public event EventHandler<ScrolledEventArgs> Scrolled;

        /// <summary>
        /// The animated argument is ignored here: the position is set at once without clamping to
        /// the content, Scrolled is raised synchronously, and an already completed task is
        /// returned, whereas MAUI animates and scrolls through the platform.
        /// </summary>
        public Task ScrollToAsync(double x, double y, bool animated)
        {
            ScrollX = x; ScrollY = y;
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
            return Task.CompletedTask;
        }
    }

    public class RefreshView : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty = BP.Create<RefreshView, bool>(nameof(IsRefreshing), false, BindingMode.TwoWay, (b, o, n) =>
        {
            // A pull by the user sets IsRefreshing: the command runs then.
            var rv = (RefreshView)b;
            if ((bool)n && rv.Command?.CanExecute(rv.CommandParameter) == true) rv.Command.Execute(rv.CommandParameter);
            // Refreshing is raised here whenever IsRefreshing changes, false included, and after
            // the command. MAUI raises it only when IsRefreshing becomes true, before running the
            // command.
            rv.Refreshing?.Invoke(rv, EventArgs.Empty);
        });
        public static readonly BindableProperty CommandProperty = BP.Create<RefreshView, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<RefreshView, object>(nameof(CommandParameter));
        public static readonly BindableProperty RefreshColorProperty = BP.Create<RefreshView, Color>(nameof(RefreshColor));
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color RefreshColor { get => (Color)GetValue(RefreshColorProperty); set => SetValue(RefreshColorProperty, value); }
        public event EventHandler Refreshing;
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BP.Create<BoxView, Color>(nameof(Color));
        public static readonly BindableProperty CornerRadiusProperty = BP.Create<BoxView, CornerRadius>(nameof(CornerRadius));
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }
}
