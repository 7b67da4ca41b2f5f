/*
 * Builds the login page's XAML UI and binds it to the supplied view model.
 */
namespace DogTracks.Account;

public partial class LoginPage : ContentPage
{
	public LoginPage(LoginPageViewModel loginPageViewModel)
	{
		InitializeComponent();

		BindingContext = loginPageViewModel;
    }
}
