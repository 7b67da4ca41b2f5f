/*
 * Loads the signed-in account's details into an editable model, stages a picked or captured
 * profile photo as a local file, and saves the edits in a fixed order. Save validates the form,
 * changes the password only when a new one was typed, uploads the staged photo only when one
 * exists, then updates the names, and navigates back only if that last update succeeds. A failing
 * step stops the steps after it, so a password or photo saved earlier stays saved. The staged file
 * path is shared between the photo commands and Save.
 */
using System;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using BrilaTix.Helpers;
using BrilaTix.Services;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using DogTracks.Shared;
using BrilaTix.Shared;
using BrilaTix.ApiServices.Models.Response;
using System.Linq;
using BrilaTix;

namespace DogTracks.Account;

public partial class EditProfileViewModel : BasePageViewModel
{
    private readonly IAccountService _accountService;
    private readonly Services.IMessageService _messageService;
    private readonly ILocalizer _localizer;

    public IUserViewModel User { get; }

    const string TEMP_FILE_NAME = "temp_profile_image";
    /// <summary>
    /// Path of the staged photo. It is null until ChangeImage sets it, and Save uploads only when
    /// it is non-empty. SaveChangedImage replaces it with the path the file was moved to.
    /// </summary>
    string _tempImageFile;

    [ObservableProperty] public EditProfileModel editProfileModel = new();

    [ObservableProperty] public string newPassword;
    [ObservableProperty] public string newPassword2;
    [ObservableProperty] public string currentPassword;

    [ObservableProperty] public bool showBottomSheetBool;

    public EditProfileViewModel(IUserViewModel userViewModel, IAccountService accountService, Services.IMessageService messageService, ILocalizer localizer, IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
    {
        _accountService = accountService;
        _messageService = messageService;
        User = userViewModel;
        _localizer = localizer;
    }

    protected override async Task Init()
    {
        // On failure only Error is set, so the model keeps whatever values it already had.
        var (user, error) = await _accountService.Details();
        if(error != null)
        {
            Error = true;
            return;
        }

        EditProfileModel.Id = user.Id;
        EditProfileModel.FirstName = user.FirstName;
        EditProfileModel.LastName = user.LastName;
        // The stored URL goes through the same ImageHelper.GetImage call that ChangeImage uses for
        // a staged photo.
        EditProfileModel.ImageUrl = await ImageHelper.GetImage(user.ImageUrl, 450);
    }

    #region ----- Commands -----
    [RelayCommand]
    public void ShowBottomSheet()
    {
        // This toggles rather than sets, so invoking the command twice closes the sheet again.
        ShowBottomSheetBool = !ShowBottomSheetBool;
    }

    [RelayCommand]
    public void HideBottomSheet()
    {
        ShowBottomSheetBool = false;
    }

    [RelayCommand]
    public async Task Refresh()
    {
        Loading = true;
        // Error is cleared before reloading so an earlier failure does not stay visible. Init sets
        // it again only if Details fails.
        Error = false;

        await Init();

        Loading = false;
    }

    [RelayCommand]
    public async Task Save()
    {
        // Validation runs before anything is sent, so an invalid form changes nothing on the
        // server.
        if (!await ValidateForm())
            return;

        if (!string.IsNullOrEmpty(NewPassword))
        {
            if (!await SaveNewPassword())
                return;
        }

        if (!string.IsNullOrEmpty(_tempImageFile))
        {
            if (!await SaveChangedImage(_tempImageFile))
                return;
        }

        if (await SaveProfileInfo())
        {
            // Navigating to ".." goes back one page, and only after every requested change
            // succeeded.
            await Shell.Current.GoToAsync("..");
        }
    }

    [RelayCommand]
    public async void UploadImage()
    {
        // Any exception from the picker or from copying the file shows one generic alert. A null
        // result skips ChangeImage's work. The sheet closes in every case.
        try
        {
            FileResult file = await MediaPicker.PickPhotoAsync();
            await ChangeImage(file);
        }
        catch
        {
            await _messageService.AlertAsync(_localizer.GetString("Core_ErrorTitleLabel"), _localizer.GetString("Core_ErrorMessageLabel"));
        }

        ShowBottomSheetBool = false;
    }

    [RelayCommand]
    public async void TakeNewImage()
    {
        try
        {
            FileResult file = await MediaPicker.CapturePhotoAsync();
            await ChangeImage(file);
        }
        catch
        {
            await _messageService.AlertAsync(_localizer.GetString("Core_ErrorTitleLabel"), _localizer.GetString("Core_ErrorMessageLabel"));
        }

        ShowBottomSheetBool = false;
    }
    #endregion ---- Commands -----

    async Task ChangeImage(FileResult file)
    {
        if (file == null) return;

        ImageHelper.RemoveLocalFiles(TEMP_FILE_NAME); // Temp image to be replaced
        if (!File.Exists(_tempImageFile))
            _tempImageFile = null; // it was that temp image: nothing is left to save

        // The GUID gives each staged photo a distinct name that keeps the source extension, for
        // example temp_profile_image_<guid>.jpg for a file named dog.jpg.
        string guid = Guid.NewGuid().ToString();
        string localPath = ImageHelper.GetLocalPathToImage($"{TEMP_FILE_NAME}_{guid}{Path.GetExtension(file.FileName)}");

        using (var sourceStream = await file.OpenReadAsync())
        using (var localFileStream = File.OpenWrite(localPath))
        {
            await sourceStream.CopyToAsync(localFileStream);
        }

        // The model shows whatever GetImage returns for the copied file, and that same value is
        // what Save later uploads.
        _tempImageFile = await ImageHelper.GetImage(localPath, 450);
        EditProfileModel.ImageUrl = _tempImageFile;
    }

    async Task<bool> SaveChangedImage(string tempPath)
    {
        // The staged file is moved to a fresh GUID name without the temporary prefix, overwriting
        // any file already at that path, before the upload.
        string newPath = ImageHelper.GetLocalPathToImage($"{Guid.NewGuid().ToString()}{Path.GetExtension(tempPath)}");
        File.Move(tempPath, newPath, true);
        _tempImageFile = newPath;

        // A failed upload returns false without an alert here, and Save simply stops.
        return await _accountService.UpdateProfileImage(newPath);
    }

    /// <summary>
    /// Checks run in order and the first failure alerts and returns false.
    /// </summary>
    async Task<bool> ValidateForm()
    {
        if(string.IsNullOrWhiteSpace(EditProfileModel.FirstName))
        {
            await _messageService.AlertAsync(_localizer.GetString("Core_ErrorTitleLabel"), _localizer.GetString("Account_EditProfile_FirstNameMissing"));
            return false;
        }

        if (string.IsNullOrWhiteSpace(EditProfileModel.LastName))
        {
            await _messageService.AlertAsync(_localizer.GetString("Core_ErrorTitleLabel"), _localizer.GetString("Account_EditProfile_LastNameMissing"));
            return false;
        }

        // Check if user want to change password
        if (string.IsNullOrWhiteSpace(NewPassword) && string.IsNullOrWhiteSpace(NewPassword2) && string.IsNullOrWhiteSpace(CurrentPassword))
            return true;

        // Once any one of the three password fields has text, all three are required. For example,
        // if both new-password fields are filled but the current password is blank, the
        // PasswordMissing alert is shown.
        if (string.IsNullOrWhiteSpace(NewPassword) || 
            string.IsNullOrWhiteSpace(NewPassword2) || 
            string.IsNullOrWhiteSpace(CurrentPassword))
        {
            await _messageService.AlertAsync(Resources.Localization.AppRes.Account_EditProfile_InvalidPasswordTitle, Resources.Localization.AppRes.Account_EditProfile_PasswordMissing);
            return false;
        }

        // Strength is checked before the two entries are compared, so a weak password reports
        // InvalidPassword even when the two entries differ.
        if (!Helper.AccountHelper.IsValidPassword(NewPassword))
        {
            await _messageService.AlertAsync(Resources.Localization.AppRes.Account_EditProfile_InvalidPasswordTitle, Resources.Localization.AppRes.Account_EditProfile_InvalidPassword);
            return false;
        }

        if(NewPassword != NewPassword2)
        {
            await _messageService.AlertAsync(Resources.Localization.AppRes.Account_EditProfile_InvalidPasswordTitle, Resources.Localization.AppRes.Account_EditProfile_PasswordMismatch);
            return false;
        }

        return true;
    }

    async Task<bool> SaveProfileInfo()
    {
        (bool success, _) = await _accountService.Update(EditProfileModel.FirstName, EditProfileModel.LastName);
        // A failure here skips navigation, but a password or photo saved earlier in Save is not
        // rolled back.
        if (!success)
        {
            await _messageService.AlertAsync(_localizer.GetString("Core_ErrorTitleLabel"), _localizer.GetString("Account_EditProfile_ProfileUpdateError"));
            return false;
        }

        return true;
    }

    async Task<bool> SaveNewPassword()
    {
        (bool success, GenericErrorResponse error) = await _accountService.ChangePassword(CurrentPassword, NewPassword);
        if(success)
        {
            // The fields are cleared on success, so a repeated Save after a later failure does not
            // try to change the password again.
            NewPassword = string.Empty;
            NewPassword2 = string.Empty;
            CurrentPassword = string.Empty;
            return true;
        }

        // An internal error sets the page's Error state and shows no alert.
        if (error.InternalError)
        {
            Error = true;
            return false;
        }

        // Only the first returned error is inspected. A null or empty list falls through to the
        // generic password alert.
        ErrorResponse firstError = error.Errors?.FirstOrDefault();

        // The server's PasswordMismatch code is shown as an incorrect current password, which
        // differs from the local check that the two new entries match.
        if (firstError?.Code == "PasswordMismatch")
        {
            await _messageService.AlertAsync(_localizer.GetString("Account_EditProfile_InvalidPasswordTitle"), _localizer.GetString("Account_EditProfile_PasswordIncorrect"));
            return false;
        }

        await _messageService.AlertAsync(_localizer.GetString("Core_ErrorTitleLabel"), _localizer.GetString("Account_EditProfile_PasswordUpdateError"));
        return false;
    }
}
