/*
 * Page code-behind that loads its XAML layout, then binds it to the constructor's view model.
 */
namespace DogTracks.Account;

public partial class ForgotPasswordPage : global::Microsoft.Maui.Controls.ContentPage
{
  public ForgotPasswordPage(ForgotPasswordPageViewModel forgotPasswordPageViewModel)
  {
    InitializeComponent();
    BindingContext = forgotPasswordPageViewModel;
  }
}
