/*
 * Builds a bottom-anchored ContentView with a high ZIndex, holding a centered header label above a
 * content stack inside a padded sheet. Its three bindable properties reach that tree only through
 * change callbacks: HeaderText sets the label, Theme sets the sheet background and ShowBottomSheet
 * sets IsVisible. The ContentProperty attribute sends children written inside the element in XAML
 * to BottomSheetContent, which is the content stack's live child list.
 */
namespace DogTracks.Controls;

/// <summary>
/// A sheet of options at the bottom of a page, shown while ShowBottomSheet is true.
/// </summary>
[ContentProperty(nameof(BottomSheetContent))]
public class BottomSheet : ContentView
{
    private readonly VerticalStackLayout _sheetLayout;
    private readonly Label _headerLabel;
    private readonly VerticalStackLayout _contentLayout;

    public static readonly BindableProperty HeaderTextProperty =
        BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(BottomSheet), null,
            propertyChanged: (bindable, oldValue, newValue) => ((BottomSheet)bindable)._headerLabel.Text = (string)newValue);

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

    public IList<IView> BottomSheetContent => _contentLayout.Children;

    public BottomSheet()
    {
        // This matches the false default of ShowBottomSheet, because no change callback fires for
        // a default value.
        IsVisible = false;
        VerticalOptions = LayoutOptions.End;
        ZIndex = 1000;

        _headerLabel = new Label { Margin = new Thickness(0, 0, 0, 10), HorizontalTextAlignment = TextAlignment.Center };
        _contentLayout = new VerticalStackLayout();
        // White agrees with the Light default of Theme, because UpdateTheme runs only when Theme
        // changes.
        _sheetLayout = new VerticalStackLayout { Padding = 10, BackgroundColor = Colors.White };
        _sheetLayout.Children.Add(_headerLabel);
        _sheetLayout.Children.Add(_contentLayout);
        Content = _sheetLayout;
    }

    private void UpdateTheme()
    {
        // Enum.TryParse is case-sensitive here, so "dark" or null give white just as "Light" does;
        // only "Dark" gives black.
        var dark = Enum.TryParse(Theme, out DisplayTheme theme) && theme == DisplayTheme.Dark;
        _sheetLayout.BackgroundColor = dark ? Colors.Black : Colors.White;
    }
}
