namespace DogTracks.Controls;

/// <summary>
/// A sheet of options at the bottom of a page, shown while ShowBottomSheet is true.
/// </summary>
[ContentProperty(nameof(BottomSheetContent))]
public partial class BottomSheet : ContentView
{
    public static readonly BindableProperty HeaderTextProperty =
        BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(BottomSheet), null,
            propertyChanged: (bindable, oldValue, newValue) => ((BottomSheet)bindable).HeaderLabel.Text = (string)newValue);

    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    public static readonly BindableProperty ThemeProperty =
        BindableProperty.Create(nameof(Theme), typeof(string), typeof(BottomSheet), nameof(DisplayTheme.Light),
            propertyChanged: (bindable, oldValue, newValue) => ((BottomSheet)bindable).UpdateTheme());

    public string Theme
    {
        get => (string)GetValue(ThemeProperty);
        set => SetValue(ThemeProperty, value);
    }

    public static readonly BindableProperty ShowBottomSheetProperty =
        BindableProperty.Create(nameof(ShowBottomSheet), typeof(bool), typeof(BottomSheet), false,
            propertyChanged: (bindable, oldValue, newValue) => ((BottomSheet)bindable).IsVisible = (bool)newValue);

    public bool ShowBottomSheet
    {
        get => (bool)GetValue(ShowBottomSheetProperty);
        set => SetValue(ShowBottomSheetProperty, value);
    }

    public IList<IView> BottomSheetContent => ContentLayout.Children;

    public BottomSheet()
    {
        InitializeComponent();
    }

    private void UpdateTheme()
    {
        var dark = Enum.TryParse(Theme, out DisplayTheme theme) && theme == DisplayTheme.Dark;
        SheetLayout.BackgroundColor = dark ? Colors.Black : Colors.White;
    }
}
