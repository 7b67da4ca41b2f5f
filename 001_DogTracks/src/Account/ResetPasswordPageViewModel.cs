/*
 * View model for the password reset screen: navigation supplies the email and reset token, and the
 * user enters a new password. ResetPassword sends all three to the account service and maps the
 * result to a success flag, an error flag, an alert that returns to login for a bad token, or a
 * generic alert. Loading is the busy state for both commands.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DogTracks.Helper;
using DogTracks.Platforms;
using DogTracks.Resources.Localization;
using DogTracks.Services;
using DogTracks.Shared;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.Services;

namespace DogTracks.Account;

public partial class ResetPasswordPageViewModel : BasePageViewModel, IQueryAttributable
{
	#region Property

	[ObservableProperty] public string resetEmail = string.Empty;

	[ObservableProperty] public string resetToken = string.Empty;

	[ObservableProperty] public string password = string.Empty;

	[ObservableProperty] public bool resetPasswordSuccess = false;

	#endregion

	private readonly IAccountService _accountService;
	private readonly IMessageService _messageService;

	public ResetPasswordPageViewModel(IAccountService accountService,
		IMessageService messageService,
		IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
	{
		_accountService = accountService;
		_messageService = messageService;
	}

	public void ApplyQueryAttributes(IDictionary<string, object> query)
	{
		// Both keys must be present; if only one arrives, neither property changes, so the earlier
		// or empty values stay.
		if (query.TryGetValue(nameof(ResetEmail), out string resetEmail) &&
		    query.TryGetValue(nameof(ResetToken), out string resetToken))
		{
			ResetEmail = resetEmail;
			ResetToken = resetToken;
		}
	}


	[RelayCommand]
	public async Task ResetPassword()
	{
		// Ignores repeat taps while a request is in flight, so only one reset is sent at a time.
		if (Loading)
		{
			return;
		}

		KeyboardHelper.HideKeyboard();

		// Emptiness is the only check made before the request is sent.
		if (string.IsNullOrEmpty(Password))
		{
			await _messageService.AlertAsync(AppRes.Account_ResetPassword_IncorrectDataTitle,
				AppRes.Account_ResetPassword_IncorrectDataMessage, AppRes.Core_CloseButton);

			return;
		}

		// The same Password fills both NewPassword fields, so the confirmation always matches.
		Loading = true;
		(bool Success, BrilaTix.ApiServices.Models.Response.GenericErrorResponse Errors) response =
			await _accountService.ResetPassword(new ResetPasswordRequest
			{
				Email = ResetEmail,
				Token = ResetToken,
				NewPassword = Password,
				NewPassword2 = Password
			});

		if (response.Success)
		{
			ResetPasswordSuccess = true;
			Loading = false;
			return;
		}

		// An internal error is checked before any error code and sets Error instead of showing an
		// alert.
		if (response.Errors.InternalError)
		{
			Error = true;
			Loading = false;

			return;
		}

		if (response.Errors.Errors.Any(x => x.Code == "InvalidToken"))
		{
			await _messageService.AlertAsync(AppRes.Account_ResetPassword_InvalidTokenTitleLabel, AppRes.Account_ResetPassword_InvalidTokenMessageLabel,
				AppRes.Core_CloseButton);
			
			// Clears the stack to the root without animation, then opens the login page.
			await Shell.Current.Navigation.PopToRootAsync(false);
			await Shell.Current.GoToAsync(nameof(LoginPage), true);
			Loading = false;
			return;
		}

		// Any other error code ends here.
		await _messageService.AlertAsync(AppRes.Core_ErrorTitleLabel,
			AppRes.Core_ErrorMessageLabel, AppRes.Core_CloseButton);
		Loading = false;
	}

	[RelayCommand]
	public async Task SignInButton()
	{
		Loading = true;

		await Shell.Current.Navigation.PopToRootAsync(false);
		await Shell.Current.GoToAsync(nameof(LoginPage), true);

		Loading = false;
	}
}
