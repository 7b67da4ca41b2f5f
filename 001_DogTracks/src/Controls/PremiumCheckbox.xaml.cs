/*
 * Wraps an inner checkbox so a tap flips IsChecked only for a signed-in user with a valid
 * subscription; anyone else is sent to PremiumPlanPage. IsChecked binds two-way and is copied onto
 * the inner checkbox by its changed callback.
 */
using BrilaTix.Shared;
using DogTracks.Account;
namespace DogTracks.Controls;
public partial class PremiumCheckbox : ContentView
{
    public static BindableProperty UserProperty =
        BindableProperty.Create("User", typeof(IUserViewModel),
            typeof(IUserViewModel), default(IUserViewModel));
    public IUserViewModel User
    {
        get => (IUserViewModel)GetValue(UserProperty);
        set => SetValue(UserProperty, value);
    }

    public static readonly BindableProperty IsCheckedProperty =
        BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(PremiumCheckbox), default(bool), BindingMode.TwoWay,
            propertyChanged: OnCheckedChanged);
    public bool IsChecked
    {
        get => (bool)GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }
    public PremiumCheckbox()
    {
        InitializeComponent();
        User = ServiceProvider.Current.GetService<IUserViewModel>()!;
        var tappedEvent = new TapGestureRecognizer();
        tappedEvent.Tapped += OnCheckboxTapped;
        checkbox.GestureRecognizers.Add(tappedEvent);
    }
    static void OnCheckedChanged(BindableObject bindable, object oldValue, object newValue) =>
        ((PremiumCheckbox)bindable).checkbox.IsChecked = (bool)newValue;
    async void OnCheckboxTapped(object? sender, EventArgs e)
    {
        if (User.NotSignedIn || !User.ValidSubscription)
        {
            await Shell.Current.GoToAsync(nameof(PremiumPlanPage));
            // Returning here leaves IsChecked unchanged for a user without a subscription.
            return;
        }
        // Setting the property raises OnCheckedChanged, which updates the inner checkbox, and the
        // two-way binding passes the new value to its source.
        IsChecked = !IsChecked;
    }
}
