/*
 * Builds the page's XAML-declared controls, then makes the supplied view model their binding
 * source.
 */
namespace DogTracks.Account;

public partial class RegisterPage
{
    public RegisterPage(RegisterPageViewModel registerPageViewModel)
    {
        InitializeComponent();
        // Bindings declared in the XAML resolve their paths against this view model instance.
        BindingContext = registerPageViewModel;
    }
}
