/*
 * Backs a settings page: Init builds a SettingsModel from app and OS versions, sign-in and
 * subscription state, the developer flag and the current base URL, and the relay commands then
 * change that model together with the shared SettingsHelper and user view model. The three URL
 * commands each leave exactly one of Prod, Test and Custom true, matching the comparisons Init
 * makes. Developer mode unlocks after repeated taps, and DeleteAccount gathers credentials, asks
 * for confirmation, calls the account service and reports the result. Every command except
 * Developer's early paths writes into SettingsModel, so it must already be set by Init.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DogTracks.Shared;
using BrilaTix.Services;
using BrilaTix.Shared;
using DogTracks.Helper;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;


using BrilaTix.Helpers;

using DogTracks.Services;

namespace DogTracks.Settings;

public partial class SettingsViewModel : BasePageViewModel
{
    public SettingsViewModel(IUserViewModel userViewModel, IAccountService accountService, IMessageService messageService, ILocalizer localizer, IFirebaseAnalyticsService firebaseAnalyticsService) :
        base(firebaseAnalyticsService)
    {
        _userViewModel = userViewModel;
        _accountService = accountService;
        _messageService = messageService;
        _localizer = localizer;
    }

    [ObservableProperty]
    public SettingsModel settingsModel;

    readonly IUserViewModel _userViewModel;

    readonly IMessageService _messageService;

    readonly IAccountService _accountService;

    readonly ILocalizer _localizer;

    /// <summary>
    /// Counts taps toward developer mode; nothing in this class resets it.
    /// </summary>
    int _developerCount;

    protected override async Task Init()
    {
        // The subscription date is shown only when it is later than 1 January 2000, so a default
        // DateTime appears as "N/A"; Custom is true whenever BaseUrl matches neither the default
        // nor the test URL.
        SettingsModel = new SettingsModel
        {
            AppVersion = AppInfo.Current.VersionString,
            OSVersion = DeviceInfo.VersionString,
            OSType = $"{DeviceInfo.Current.Platform} version",
            IsLoggedIn = _userViewModel.SignedIn,
            SubscriptionExpires = _userViewModel.SubscriptionValidUntil > new DateTime(2000, 1, 1)
                ? DateFormatHelper.FormatDate(_userViewModel.SubscriptionValidUntil)
                : "N/A",
            Developer = _userViewModel.Developer,
            BaseUrl = SettingsHelper.BaseUrl,
            Prod = SettingsHelper.BaseUrl == SettingsHelper.BaseUrlDefault,
            Test = SettingsHelper.BaseUrl == SettingsHelper.BaseUrlTest,
            Custom = SettingsHelper.BaseUrl != SettingsHelper.BaseUrlDefault && SettingsHelper.BaseUrl != SettingsHelper.BaseUrlTest
        };
    }

    [RelayCommand]
    public async Task Developer()
    {
        // Once developer mode is on, further taps do nothing, so the alert appears only once.
        if (_userViewModel.Developer == true)
        {
            return;
        }

        // Starting from 0, calls one to nine raise the count to 9 and return, and the tenth call
        // finds 9 < 9 false and unlocks developer mode.
        if (_developerCount < 9)
        {
            _developerCount++;
            return;
        }

        await _messageService.AlertAsync("Developer", "You are now a developer!");
        SettingsModel.Developer = true;
        // Stored on the shared user view model as well as the page model, so the flag outlives
        // this page.
        _userViewModel.Developer = true;
    }

    [RelayCommand]
    public void ChangeUrlProd()
    {
        // The global setting changes first, and the model then mirrors it and clears the other two
        // flags.
        SettingsHelper.BaseUrl = SettingsHelper.BaseUrlDefault;
        SettingsModel.BaseUrl = SettingsHelper.BaseUrlDefault;
        SettingsModel.Prod = true;
        SettingsModel.Test = false;
        SettingsModel.Custom = false;
    }

    [RelayCommand]
    public void ChangeUrlTest()
    {
        SettingsHelper.BaseUrl = SettingsHelper.BaseUrlTest;
        SettingsModel.BaseUrl = SettingsHelper.BaseUrlTest;
        SettingsModel.Prod = false;
        SettingsModel.Test = true;
        SettingsModel.Custom = false;
    }

    [RelayCommand]
    public async Task ChangeUrlCustom()
    {
        var baseUrl = await _messageService.InputAsync("Custom url", "Enter your custom url", SettingsHelper.BaseUrl, SettingsHelper.BaseUrlDefault);

        if (!string.IsNullOrEmpty(baseUrl) && baseUrl.EndsWith('/') && (baseUrl.StartsWith("https://") || baseUrl.StartsWith("http://")))
        {
            SettingsHelper.BaseUrl = baseUrl;
            SettingsModel.BaseUrl = baseUrl;
            SettingsModel.Prod = false;
            SettingsModel.Test = false;
            SettingsModel.Custom = true;
        }
        else if (baseUrl != null)
        {
            // Reached for empty or malformed input; a null result skips this alert and leaves the
            // settings unchanged.
            await _messageService.AlertAsync("Invalid format", "Make sure the url has the correct format");
        }
    }

    [RelayCommand]
    public async Task DeleteAccount()
    {
        string username = null;
        string password = null;

        // Signed-out users must type a username and password, with index 0 as username and 1 as
        // password; signed-in users give only a password.
        if (_userViewModel.NotSignedIn)
        {
            var credentials = await _messageService.CredentialsAsync(_localizer.GetString("Settings_AccountCredentialsRequiredTitle"), _localizer.GetString("Settings_AccountCredentialsRequiredMessage"), null, null, _localizer.GetString("Settings_AccountPasswordEnterUsernamePlaceholder"), _localizer.GetString("Settings_AccountPasswordEnterPasswordPlaceholder"));
            if (credentials != null)
            {
                username = credentials[0];
                password = credentials[1];
            }
        }
        else
        {
            password = await _messageService.PasswordAsync(_localizer.GetString("Settings_AccountPasswordRequiredTitle"), _localizer.GetString("Settings_AccountPasswordRequiredMessage"), null, _localizer.GetString("Settings_AccountPasswordEnterPasswordPlaceholder"));
        }

        // A null password means no credentials were returned, so nothing is deleted.
        if (password == null)
        {
            return;
        }

        if (!await _messageService.ConfirmAsync(_localizer.GetString("Settings_AccountDeleteAccountTitle"), _localizer.GetString("Settings_AccountDeleteAccountMessage")))
        {
            return;
        }

        // For signed-in users username is still null here, so the account email is used instead.
        var (success, response) = await _accountService.DeleteAccount(username ?? _userViewModel.Email, password);

        if (success)
        {
            await _messageService.AlertAsync(_localizer.GetString("Settings_AccountDeleteAccountSuccessTitle"), _localizer.GetString("Settings_AccountDeleteAccountSuccessMessage"));
            // Signs out only after the success alert, since the deleted account can no longer be
            // used.
            _userViewModel.SignOut();
        }
        else if (response.WrongCredentials)
        {
            // Wrong credentials get their own message; any other failure falls through to the
            // generic error.
            await _messageService.AlertAsync(_localizer.GetString("Settings_AccountDeleteAccountErrorTitle"), _localizer.GetString("Settings_AccountDeleteAccountErrorMessage"));
        }
        else
        {
            await _messageService.AlertAsync(_localizer.GetString("Core_ErrorTitleLabel"), _localizer.GetString("Core_ErrorMessageLabel"));
        }
    }
}
