/*
 * Builds the reset-password page from its XAML markup and binds it to the view model passed to its
 * constructor.
 */
using System.Resources;
using DogTracks.Controls;
using DogTracks.Resources.Localization;

namespace DogTracks.Account;

public partial class ResetPasswordPage : ContentPage
{
    public ResetPasswordPage(ResetPasswordPageViewModel resetPasswordPageViewModel)
    {
        InitializeComponent();
        BindingContext = resetPasswordPageViewModel;
    }
}
