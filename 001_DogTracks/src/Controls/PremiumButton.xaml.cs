/*
 * Wraps an inner button so its click runs a command only for a user who is signed in and has a
 * valid subscription; any other user is sent to PremiumPlanPage. Whichever branch runs, the
 * finally block then runs OnCommandComplete and raises OnCommandCompleteEvent. Text and
 * FontAttributes are copied onto the inner button by property-changed callbacks.
 */
using BrilaTix.Shared;
using DogTracks.Account;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
namespace DogTracks.Controls;
public partial class PremiumButton : ContentView
{
    public static readonly BindableProperty OnCommandCompleteProperty =
    BindableProperty.Create("OnCommandComplete", typeof(ICommand),
        typeof(PremiumButton), default(ICommand));
    public event EventHandler? OnCommandCompleteEvent;
    public ICommand OnCommandComplete
    {
        get => (ICommand)GetValue(OnCommandCompleteProperty);
        set => SetValue(OnCommandCompleteProperty, value);
    }

    public static BindableProperty UserProperty =
        BindableProperty.Create("User", typeof(IUserViewModel),
            typeof(PremiumButton), default(IUserViewModel));
    public IUserViewModel User
    {
        get => (IUserViewModel)GetValue(UserProperty);
        set => SetValue(UserProperty, value);
    }

    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(PremiumButton), defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnTextChanged);
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }
    /// <summary>
    /// Copies one way, from this property to the inner button, so the button's own Text is never
    /// written back here.
    /// </summary>
    static void OnTextChanged(BindableObject bindable, object oldValue, object newValue) =>
        ((PremiumButton)bindable).button.Text = (string)newValue;

    public static readonly BindableProperty FontAttributesProperty =
        BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(PremiumButton),
            FontAttributes.None, propertyChanged: OnFontAttributesChanged);
    public FontAttributes FontAttributes
    {
        get => (FontAttributes)GetValue(FontAttributesProperty);
        set => SetValue(FontAttributesProperty, value);
    }
    static void OnFontAttributesChanged(BindableObject bindable, object oldValue, object newValue) =>
        ((PremiumButton)bindable).button.FontAttributes = (FontAttributes)newValue;


    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(PremiumButton));
    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }
    public PremiumButton()
    {
        InitializeComponent();
        // Resolved once at construction; because User is bindable, a binding can later replace
        // this instance.
        User = ServiceProvider.Current.GetService<IUserViewModel>()!;
        button.Clicked += OnButtonClicked;
    }

    /// <summary>
    /// Being async void, an exception from navigation still leaves the handler after the finally
    /// block has run.
    /// </summary>
    async void OnButtonClicked(object? sender, EventArgs e)
    {
        try
        {
            // With ||, ValidSubscription is read only when the user is signed in.
            if (User.NotSignedIn || !User.ValidSubscription)
            {
                await Shell.Current.GoToAsync(nameof(PremiumPlanPage));
            }
            else if (Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);
            }
        }
        finally
        {
            // This runs after a redirect as well as after Command, so a signed-out tap still fires
            // both completion hooks.
            if (OnCommandComplete?.CanExecute(null) == true)
            {
                OnCommandComplete.Execute(null);
            }
            OnCommandCompleteEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
