// Stand-in for Microsoft.Maui.Controls views (Label, Button, Entry, Image, CheckBox…), brushes, shapes, gestures and menu items: values kept, events raised.
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class CheckedChangedEventArgs : EventArgs { public CheckedChangedEventArgs(bool value) => Value = value; public bool Value { get; } }
    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(double oldValue, double newValue) { OldValue = oldValue; NewValue = newValue; }
        public double OldValue { get; }
        public double NewValue { get; }
    }

    [ContentProperty(nameof(Text))]
    public class Label : View, ITextStyle
    {
        public static readonly BindableProperty TextProperty = BP.Create<Label, string>(nameof(Text));
        public static readonly BindableProperty FormattedTextProperty = BP.Create<Label, FormattedString>(nameof(FormattedText), changed: (b, o, n) =>
        {
            ((Label)b).RemoveLogicalChild(o as Element);
            ((Label)b).AddLogicalChild(n as Element);
        });
        public static readonly BindableProperty TextColorProperty = BP.Create<Label, Color>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = BP.Create<Label, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontAttributesProperty = BP.Create<Label, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontFamilyProperty = BP.Create<Label, string>(nameof(FontFamily));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BP.Create<Label, TextAlignment>(nameof(HorizontalTextAlignment));
        public static readonly BindableProperty VerticalTextAlignmentProperty = BP.Create<Label, TextAlignment>(nameof(VerticalTextAlignment));
        public static readonly BindableProperty LineBreakModeProperty = BP.Create<Label, LineBreakMode>(nameof(LineBreakMode), LineBreakMode.WordWrap);
        public static readonly BindableProperty PaddingProperty = BP.Create<Label, Thickness>(nameof(Padding));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    }

    [ContentProperty(nameof(Spans))]
    public class FormattedString : Element
    {
        public FormattedString() => Spans = new AttachedCollection<Span>(AddLogicalChild, RemoveLogicalChild);
        public IList<Span> Spans { get; }
        public override string ToString() => string.Concat(Spans.Select(s => s.Text));
    }

    [ContentProperty(nameof(Text))]
    public class Span : Element
    {
        public static readonly BindableProperty TextProperty = BP.Create<Span, string>(nameof(Text));
        public static readonly BindableProperty TextColorProperty = BP.Create<Span, Color>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = BP.Create<Span, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontAttributesProperty = BP.Create<Span, FontAttributes>(nameof(FontAttributes));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public Span() => GestureRecognizers = new AttachedCollection<IGestureRecognizer>(g => AddLogicalChild(g as Element), g => RemoveLogicalChild(g as Element));
        public IList<IGestureRecognizer> GestureRecognizers { get; }
    }

    public class Button : View, ITextStyle
    {
        public static readonly BindableProperty TextProperty = BP.Create<Button, string>(nameof(Text));
        public static readonly BindableProperty TextColorProperty = BP.Create<Button, Color>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = BP.Create<Button, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontAttributesProperty = BP.Create<Button, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontFamilyProperty = BP.Create<Button, string>(nameof(FontFamily));
        public static readonly BindableProperty CornerRadiusProperty = BP.Create<Button, int>(nameof(CornerRadius), -1);
        public static readonly BindableProperty BorderColorProperty = BP.Create<Button, Color>(nameof(BorderColor));
        public static readonly BindableProperty BorderWidthProperty = BP.Create<Button, double>(nameof(BorderWidth), -1d);
        public static readonly BindableProperty PaddingProperty = BP.Create<Button, Thickness>(nameof(Padding));
        public static readonly BindableProperty ImageSourceProperty = BP.Create<Button, ImageSource>(nameof(ImageSource));
        public static readonly BindableProperty CommandProperty = BP.Create<Button, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<Button, object>(nameof(CommandParameter));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event EventHandler Clicked;
        public event EventHandler Pressed;
        public event EventHandler Released;

        /// <summary>A tap on the button (what the phone host calls): Clicked, then the command.</summary>
        public void SendClicked()
        {
            if (!IsEnabled) return;
            Pressed?.Invoke(this, EventArgs.Empty);
            Released?.Invoke(this, EventArgs.Empty);
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        }
    }

    public class ImageButton : View
    {
        public static readonly BindableProperty SourceProperty = BP.Create<ImageButton, ImageSource>(nameof(Source));
        public static readonly BindableProperty AspectProperty = BP.Create<ImageButton, Aspect>(nameof(Aspect));
        public static readonly BindableProperty CornerRadiusProperty = BP.Create<ImageButton, int>(nameof(CornerRadius));
        public static readonly BindableProperty BorderColorProperty = BP.Create<ImageButton, Color>(nameof(BorderColor));
        public static readonly BindableProperty BorderWidthProperty = BP.Create<ImageButton, double>(nameof(BorderWidth));
        public static readonly BindableProperty PaddingProperty = BP.Create<ImageButton, Thickness>(nameof(Padding));
        public static readonly BindableProperty CommandProperty = BP.Create<ImageButton, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<ImageButton, object>(nameof(CommandParameter));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public event EventHandler Clicked;
        public event EventHandler Pressed;

        /// <summary>
        /// As with Button, this stub raises Pressed from SendClicked itself, which MAUI's
        /// ImageButton.SendClicked does not do.
        /// </summary>
        public void SendClicked()
        {
            if (!IsEnabled) return;
            Pressed?.Invoke(this, EventArgs.Empty);
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BP.Create<Image, ImageSource>(nameof(Source));
        public static readonly BindableProperty AspectProperty = BP.Create<Image, Aspect>(nameof(Aspect));
        public static readonly BindableProperty IsAnimationPlayingProperty = BP.Create<Image, bool>(nameof(IsAnimationPlaying));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public bool IsAnimationPlaying { get => (bool)GetValue(IsAnimationPlayingProperty); set => SetValue(IsAnimationPlayingProperty, value); }
    }

    public abstract class ImageSource : Element, IImageSource
    {
        public virtual bool IsEmpty => false;
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        /// <summary>
        /// The stub accepts a relative Uri unchecked. MAUI's FromUri throws ArgumentException for a
        /// Uri that is not absolute.
        /// </summary>
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        /// <summary>
        /// The factory is called synchronously whenever Stream is invoked, and the
        /// CancellationToken is ignored. MAUI's FromStream runs the factory through Task.Run with
        /// the token.
        /// </summary>
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = _ => Task.FromResult(stream()) };
        public static implicit operator ImageSource(string source) =>
            source == null ? null : Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);
        public static implicit operator ImageSource(Uri uri) => uri == null ? null : FromUri(uri);
    }

    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BP.Create<FileImageSource, string>(nameof(File));
        public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }
        public override bool IsEmpty => string.IsNullOrEmpty(File);
        public override string ToString() => File;
        public static implicit operator FileImageSource(string file) => new() { File = file };
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public bool CachingEnabled { get; set; } = true;
        public override bool IsEmpty => Uri == null;
        public override string ToString() => Uri?.ToString();
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
        public override bool IsEmpty => Stream == null;
    }

    public abstract class InputView : View, ITextStyle
    {
        public static readonly BindableProperty TextProperty = BP.Create<InputView, string>(nameof(Text), null, BindingMode.TwoWay, (b, o, n) =>
            ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty PlaceholderProperty = BP.Create<InputView, string>(nameof(Placeholder));
        public static readonly BindableProperty PlaceholderColorProperty = BP.Create<InputView, Color>(nameof(PlaceholderColor));
        public static readonly BindableProperty TextColorProperty = BP.Create<InputView, Color>(nameof(TextColor));
        public static readonly BindableProperty FontSizeProperty = BP.Create<InputView, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontAttributesProperty = BP.Create<InputView, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontFamilyProperty = BP.Create<InputView, string>(nameof(FontFamily));
        public static readonly BindableProperty KeyboardProperty = BP.Create<InputView, Keyboard>(nameof(Keyboard), Keyboard.Default);
        public static readonly BindableProperty IsReadOnlyProperty = BP.Create<InputView, bool>(nameof(IsReadOnly));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = BP.Create<Entry, bool>(nameof(IsPassword));
        public static readonly BindableProperty ReturnTypeProperty = BP.Create<Entry, ReturnType>(nameof(ReturnType));
        public static readonly BindableProperty ReturnCommandProperty = BP.Create<Entry, ICommand>(nameof(ReturnCommand));
        public static readonly BindableProperty ReturnCommandParameterProperty = BP.Create<Entry, object>(nameof(ReturnCommandParameter));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BP.Create<Entry, TextAlignment>(nameof(HorizontalTextAlignment));
        public static readonly BindableProperty VerticalTextAlignmentProperty = BP.Create<Entry, TextAlignment>(nameof(VerticalTextAlignment));
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public ReturnType ReturnType { get => (ReturnType)GetValue(ReturnTypeProperty); set => SetValue(ReturnTypeProperty, value); }
        public ICommand ReturnCommand { get => (ICommand)GetValue(ReturnCommandProperty); set => SetValue(ReturnCommandProperty, value); }
        public object ReturnCommandParameter { get => GetValue(ReturnCommandParameterProperty); set => SetValue(ReturnCommandParameterProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public event EventHandler Completed;

        /// <summary>The user pressed the keyboard's return key.</summary>
        public void SendCompleted()
        {
            if (!IsEnabled) return;
            Completed?.Invoke(this, EventArgs.Empty);
            if (ReturnCommand?.CanExecute(ReturnCommandParameter) == true) ReturnCommand.Execute(ReturnCommandParameter);
        }
    }

    public class Editor : InputView
    {
        public static readonly BindableProperty AutoSizeProperty = BP.Create<Editor, EditorAutoSizeOption>(nameof(AutoSize));
        public EditorAutoSizeOption AutoSize { get => (EditorAutoSizeOption)GetValue(AutoSizeProperty); set => SetValue(AutoSizeProperty, value); }
        public event EventHandler Completed;
        public void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BP.Create<CheckBox, bool>(nameof(IsChecked), false, BindingMode.TwoWay, (b, o, n) =>
            ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
        public static readonly BindableProperty ColorProperty = BP.Create<CheckBox, Color>(nameof(Color));
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
    }

    public class Slider : View
    {
        public static readonly BindableProperty MinimumProperty = BP.Create<Slider, double>(nameof(Minimum), 0d);
        public static readonly BindableProperty MaximumProperty = BP.Create<Slider, double>(nameof(Maximum), 1d);
        public static readonly BindableProperty ValueProperty = BP.Create<Slider, double>(nameof(Value), 0d, BindingMode.TwoWay, (b, o, n) =>
            ((Slider)b).ValueChanged?.Invoke(b, new ValueChangedEventArgs((double)o, (double)n)));
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        /// <summary>
        /// Clamping happens only in this CLR setter, with Math.Max guarding against Maximum below
        /// Minimum. A direct SetValue(ValueProperty, …) or a binding stores an out-of-range value
        /// unchanged, and changing Minimum or Maximum later does not re-clamp Value. MAUI coerces
        /// Value inside the bindable property itself. For example, with Minimum 0 and Maximum 1,
        /// setting Value to 5 stores 1 here, but SetValue(ValueProperty, 5d) stores 5.
        /// </summary>
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, Math.Clamp(value, Minimum, Math.Max(Minimum, Maximum))); }
        public event EventHandler<ValueChangedEventArgs> ValueChanged;
    }

    public class TimePicker : View
    {
        public static readonly BindableProperty TimeProperty = BP.Create<TimePicker, TimeSpan>(nameof(Time), null, BindingMode.TwoWay);
        public static readonly BindableProperty FormatProperty = BP.Create<TimePicker, string>(nameof(Format), "t");
        public static readonly BindableProperty TextColorProperty = BP.Create<TimePicker, Color>(nameof(TextColor));
        public TimeSpan Time { get => (TimeSpan)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BP.Create<ActivityIndicator, bool>(nameof(IsRunning));
        public static readonly BindableProperty ColorProperty = BP.Create<ActivityIndicator, Color>(nameof(Color));
        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public abstract class Brush : Element
    {
        public static implicit operator Brush(Color color) => new SolidColorBrush(color);
        public static Brush Transparent => new SolidColorBrush(Colors.Transparent);
    }

    public class SolidColorBrush : Brush
    {
        public static readonly BindableProperty ColorProperty = BP.Create<SolidColorBrush, Color>(nameof(Color));
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) => Color = color;
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class Shadow : Element
    {
        public static readonly BindableProperty BrushProperty = BP.Create<Shadow, Brush>(nameof(Brush));
        public static readonly BindableProperty OffsetProperty = BP.Create<Shadow, Point>(nameof(Offset));
        public static readonly BindableProperty RadiusProperty = BP.Create<Shadow, float>(nameof(Radius), 10f);
        public static readonly BindableProperty OpacityProperty = BP.Create<Shadow, float>(nameof(Opacity), 1f);
        public Brush Brush { get => (Brush)GetValue(BrushProperty); set => SetValue(BrushProperty, value); }
        public Point Offset { get => (Point)GetValue(OffsetProperty); set => SetValue(OffsetProperty, value); }
        public float Radius { get => (float)GetValue(RadiusProperty); set => SetValue(RadiusProperty, value); }
        public float Opacity { get => (float)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
    }

    public static class SemanticProperties
    {
        public static readonly BindableProperty HintProperty = BP.Attached<Element, string>("Hint");
        public static readonly BindableProperty DescriptionProperty = BP.Attached<Element, string>("Description");
        public static readonly BindableProperty HeadingLevelProperty = BP.Attached<Element, SemanticHeadingLevel>("HeadingLevel");
        public static string GetHint(BindableObject b) => (string)b.GetValue(HintProperty);
        public static void SetHint(BindableObject b, string value) => b.SetValue(HintProperty, value);
        public static string GetDescription(BindableObject b) => (string)b.GetValue(DescriptionProperty);
        public static void SetDescription(BindableObject b, string value) => b.SetValue(DescriptionProperty, value);
        public static SemanticHeadingLevel GetHeadingLevel(BindableObject b) => (SemanticHeadingLevel)b.GetValue(HeadingLevelProperty);
        public static void SetHeadingLevel(BindableObject b, SemanticHeadingLevel value) => b.SetValue(HeadingLevelProperty, value);
    }

    // Gestures
    public interface IGestureRecognizer { }
    public class GestureRecognizer : Element, IGestureRecognizer { }

    public class TappedEventArgs : EventArgs { public TappedEventArgs(object parameter) => Parameter = parameter; public object Parameter { get; } }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BP.Create<TapGestureRecognizer, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<TapGestureRecognizer, object>(nameof(CommandParameter));
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public event EventHandler<TappedEventArgs> Tapped;

        /// <summary>A tap on the view that holds this recognizer.</summary>
        public void SendTapped(View sender)
        {
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        }
    }

    public class SwipedEventArgs : EventArgs
    {
        public SwipedEventArgs(object parameter, SwipeDirection direction) { Parameter = parameter; Direction = direction; }
        public object Parameter { get; }
        public SwipeDirection Direction { get; }
    }

    public sealed class SwipeGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BP.Create<SwipeGestureRecognizer, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<SwipeGestureRecognizer, object>(nameof(CommandParameter));
        public static readonly BindableProperty DirectionProperty = BP.Create<SwipeGestureRecognizer, SwipeDirection>(nameof(Direction));
        /// <summary>
        /// Threshold is only stored. SendSwiped trusts the direction it is given and measures no
        /// swipe distance, whereas MAUI compares the travelled distance against Threshold before it
        /// reports a swipe.
        /// </summary>
        public static readonly BindableProperty ThresholdProperty = BP.Create<SwipeGestureRecognizer, uint>(nameof(Threshold), 100u);
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public SwipeDirection Direction { get => (SwipeDirection)GetValue(DirectionProperty); set => SetValue(DirectionProperty, value); }
        public uint Threshold { get => (uint)GetValue(ThresholdProperty); set => SetValue(ThresholdProperty, value); }
        public event EventHandler<SwipedEventArgs> Swiped;

        public void SendSwiped(View sender, SwipeDirection direction)
        {
            // Direction is treated as flags, so a swipe is reported only if it shares a bit with
            // Direction. With Direction set to Left|Right, a call with Up returns without raising
            // Swiped or running the command. The default value of 0 filters out every swipe.
            if ((Direction & direction) == 0) return;
            Swiped?.Invoke(sender, new SwipedEventArgs(CommandParameter, direction));
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        }
    }

    // Menus
    public class BaseMenuItem : Element { }

    public class MenuItem : BaseMenuItem
    {
        public static readonly BindableProperty TextProperty = BP.Create<MenuItem, string>(nameof(Text));
        public static readonly BindableProperty IconImageSourceProperty = BP.Create<MenuItem, ImageSource>(nameof(IconImageSource));
        public static readonly BindableProperty CommandProperty = BP.Create<MenuItem, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<MenuItem, object>(nameof(CommandParameter));
        public static readonly BindableProperty IsEnabledProperty = BP.Create<MenuItem, bool>(nameof(IsEnabled), true);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public event EventHandler Clicked;

        /// <summary>The user picked the item (flyout menu entry or toolbar button).</summary>
        public void SendClicked()
        {
            if (!IsEnabled) return;
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        }
    }

    public class ToolbarItem : MenuItem
    {
        public static readonly BindableProperty OrderProperty = BP.Create<ToolbarItem, ToolbarItemOrder>(nameof(Order));
        public static readonly BindableProperty PriorityProperty = BP.Create<ToolbarItem, int>(nameof(Priority));
        public ToolbarItemOrder Order { get => (ToolbarItemOrder)GetValue(OrderProperty); set => SetValue(OrderProperty, value); }
        public int Priority { get => (int)GetValue(PriorityProperty); set => SetValue(PriorityProperty, value); }
    }
}

namespace Microsoft.Maui.Controls.Shapes
{
    public abstract class Shape : View
    {
        public static readonly BindableProperty FillProperty = BP.Create<Shape, Brush>(nameof(Fill));
        public static readonly BindableProperty StrokeProperty = BP.Create<Shape, Brush>(nameof(Stroke));
        public static readonly BindableProperty StrokeThicknessProperty = BP.Create<Shape, double>(nameof(StrokeThickness), 1d);
        public Brush Fill { get => (Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }
        public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    }

    public sealed class Ellipse : Shape { }
    public sealed class Rectangle : Shape { }

    public sealed class RoundRectangle : Shape
    {
        public static readonly BindableProperty CornerRadiusProperty = BP.Create<RoundRectangle, CornerRadius>(nameof(CornerRadius));
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public abstract class Geometry : BindableObject { }

    public sealed class EllipseGeometry : Geometry
    {
        public static readonly BindableProperty CenterProperty = BP.Create<EllipseGeometry, Point>(nameof(Center));
        public static readonly BindableProperty RadiusXProperty = BP.Create<EllipseGeometry, double>(nameof(RadiusX));
        public static readonly BindableProperty RadiusYProperty = BP.Create<EllipseGeometry, double>(nameof(RadiusY));
        public EllipseGeometry() { }
        public EllipseGeometry(Point center, double radiusX, double radiusY) { Center = center; RadiusX = radiusX; RadiusY = radiusY; }
        public Point Center { get => (Point)GetValue(CenterProperty); set => SetValue(CenterProperty, value); }
        public double RadiusX { get => (double)GetValue(RadiusXProperty); set => SetValue(RadiusXProperty, value); }
        public double RadiusY { get => (double)GetValue(RadiusYProperty); set => SetValue(RadiusYProperty, value); }
    }
}
