/*
 * Runs a password-reset form: the ResetPassword command hides the keyboard, sends the entered
 * email to the account service, then either sets ResetPasswordSuccess or shows a generic error
 * alert. The Loading flag stops a second request from starting while one is pending.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DogTracks.Platforms;
using DogTracks.Resources.Localization;
using DogTracks.Services;
using DogTracks.Shared;
using BrilaTix.Services;

namespace DogTracks.Account;

public partial class ForgotPasswordPageViewModel : BasePageViewModel
{
    private readonly IAccountService _accountService;
    private readonly IMessageService _messageService;

    /// <summary>
    /// The toolkit generates the bound Email property, with change notification, from this field.
    /// </summary>
    [ObservableProperty]
    public string email = string.Empty;
    [ObservableProperty]
    public bool resetPasswordSuccess;

    public ForgotPasswordPageViewModel(
        IAccountService accountService,
        IMessageService messageService,
        IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
    {
        _accountService = accountService;
        _messageService = messageService;
    }

    [RelayCommand]
    public async Task ResetPassword()
    {
        // This guard ignores repeated taps while a request is running.
        if (Loading)
        {
            return;
        }
        KeyboardHelper.HideKeyboard();

        Loading = true;

        var (success, errors) = await _accountService.ForgotPassword(Email);

        if (success)
        {
            ResetPasswordSuccess = true;
            Loading = false;
            return;
        }

        await _messageService.AlertAsync(AppRes.Core_ErrorTitleLabel, AppRes.Core_ErrorMessageLabel, AppRes.Core_CloseButton);
        Loading = false;
    }
}
