/*
 * Backs the registration page. Init loads the country list, and the Register command copies the
 * chosen country into the bound RegisterFormModel, checks the password and the required fields,
 * then calls the account service. On success it shows the confirmation state. On failure it either
 * sets the shared Error flag or shows a generic alert. OpenDefaultEmailApp is meant for after
 * registration: it tries to open the user's mail app and then leaves the page.
 */
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Core.Extensions;
using DogTracks.Helper;
using DogTracks.Platforms;
using DogTracks.Resources.Localization;
using DogTracks.Services;
using DogTracks.Shared;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.Enums;
using BrilaTix.Models;
using BrilaTix.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DogTracks.Account;

public partial class RegisterPageViewModel : BasePageViewModel
{
    readonly IAccountService _accountService;
    readonly CountryService _countryService;
    readonly IMessageService _messageService;
    readonly ILocalizer _localizer;
    readonly IFirebaseAnalyticsService _firebaseAnalyticsService;

    /// <summary>
    /// Generated property Countries is filled by Init and lists the choices bound to
    /// SelectedCountry.
    /// </summary>
    [ObservableProperty] public ObservableCollection<CountryModel> countries = new();
    /// <summary>
    /// Starts as an empty model, so its Culture stays unset until the user picks a country;
    /// Register then fails the required-field check.
    /// </summary>
    [ObservableProperty] public CountryModel selectedCountry = new();
    [ObservableProperty] public bool registrationSuccess;
    [ObservableProperty] public string registerSuccessEmail = string.Empty;
    [ObservableProperty] public RegisterRequest registerFormModel = new();

    public RegisterPageViewModel(IAccountService accountService, CountryService countryService,
        IMessageService messageService, ILocalizer localizer, IFirebaseAnalyticsService firebaseAnalyticsService)
        : base(firebaseAnalyticsService)
    {
        _accountService = accountService;
        _countryService = countryService;
        _messageService = messageService;
        _localizer = localizer;
        _firebaseAnalyticsService = firebaseAnalyticsService;
    }

    protected override Task Init()
    {
        // Builds a new collection on each Init instead of adding to the old one, so repeated Init
        // calls do not duplicate countries.
        Countries = _countryService.GetCountries().ToObservableCollection();
        return base.Init();
    }

    [RelayCommand]
    public async Task Register()
    {
        KeyboardHelper.HideKeyboard();

        // Copied before validation so the empty-CountryCode check sees the chosen country; if
        // SelectedCountry is null this gives null, which that check rejects.
        RegisterFormModel.CountryCode = SelectedCountry?.Culture;

        // Runs before the missing-field check, so a form with several problems first shows the
        // password alert.
        if (!AccountHelper.IsValidPassword(RegisterFormModel.Password))
        {
            await _messageService.AlertAsync(AppRes.Account_EditProfile_InvalidPasswordTitle,
                AppRes.Account_EditProfile_InvalidPassword);
            return;
        }

        if (string.IsNullOrEmpty(RegisterFormModel.FirstName) ||
            string.IsNullOrEmpty(RegisterFormModel.LastName) ||
            string.IsNullOrEmpty(RegisterFormModel.Password) ||
            string.IsNullOrEmpty(RegisterFormModel.Email) ||
            string.IsNullOrEmpty(RegisterFormModel.CountryCode))
        {
            await _messageService.AlertAsync(
                _localizer.GetString("Account_Register_IncorrectDataTitle"),
                _localizer.GetString("Account_Register_IncorrectDataMessage"),
                _localizer.GetString("Core_CloseButton"));

            return;
        }

        // Each branch of the result check below sets Loading back to false.
        this.Loading = true;

        var (isSuccess, errors) = await _accountService.Register(RegisterFormModel);

        if (isSuccess)
        {
            this.Loading = false;

            _firebaseAnalyticsService.Log(EventName.register, ParamName.result, "success");

            // Trimmed so the confirmation shows the address without surrounding spaces.
            RegisterSuccessEmail = RegisterFormModel.Email.Trim();
            RegistrationSuccess = true;
        }
        else
        {
            // Only internal errors log a failure event and set the page Error flag; other failures
            // log nothing and only show an alert.
            if (errors.InternalError)
            {
                _firebaseAnalyticsService.Log(EventName.register, ParamName.result, "failure");

                this.Error = true;
                this.Loading = false;
            }
            else
            {
                this.Loading = false;

                await _messageService.AlertAsync(
                    _localizer.GetString("Core_ErrorTitleLabel"),
                    _localizer.GetString("Core_ErrorMessageLabel"),
                    _localizer.GetString("Core_CloseButton"));
            }
        }
    }

    [RelayCommand]
    public async void OpenDefaultEmailApp()
    {
        // The alert appears only when opening fails; navigation below runs in both cases.
        if (!EmailHelper.TryOpenDefaultEmailApplication())
        {
            await _messageService.AlertAsync(
                AppRes.Account_Register_CouldNotOpenEmailAppTitle,
                AppRes.Account_Register_CouldNotOpenEmailAppMessage);
        }

        // Goes up two levels in the Shell route.
        await Shell.Current.GoToAsync("../..");
    }
}
