/*
 * Shows modal popups on the application's main page and turns each popup's result into a typed
 * value. Each method builds a popup control, awaits ShowPopupAsync and casts the returned object
 * to bool, string or string[]. Any null button label is replaced by the localized OK or Cancel
 * text from AppRes. The review popup is resolved from ServiceProvider instead of being
 * constructed.
 */
using DogTracks.Controls;

using DogTracks.Shared;

using CommunityToolkit.Maui.Views;

using DogTracks.Resources.Localization;

namespace DogTracks.Services;

public class MessageService : IMessageService
{
    /// <summary>
    /// Does nothing when there is no current application or main page, so the task completes
    /// without showing anything.
    /// </summary>
    public async Task AlertAsync(string title, string message, string? close)
    {
        if (Application.Current?.MainPage != null)
            await Application.Current.MainPage.ShowPopupAsync(new AlertPopup(title, message, close ?? AppRes.Core_OkButton));
    }

    public async Task<bool> ConfirmAsync(string title, string message, string? cancel, string? confirm)
    {
        // The result is the object the confirm popup closes with, cast to bool.
        return (bool)(await Application.Current.MainPage.ShowPopupAsync(new ConfirmPopup(title, message, cancel ?? AppRes.Core_CancelButton, confirm ?? AppRes.Core_OkButton)))!;
    }

    public async Task<string?> PasswordAsync(string title, string message, string? password, string? placeholder, string? cancel, string? confirm)
    {
        return (string)(await Application.Current.MainPage.ShowPopupAsync(new PasswordPopup(title, message, password, placeholder, cancel ?? AppRes.Core_CancelButton, confirm ?? AppRes.Core_OkButton)))!;
    }

    public async Task<string[]?> CredentialsAsync(string title, string message, string? username, string? password, string? placeholderUsername, string? placeholderPassword, string? cancel, string? confirm)
    {
        // Returns the string array the credentials popup closes with; a null result stays null
        // through the reference cast.
        return (string[])(await Application.Current.MainPage.ShowPopupAsync(new CredentialsPopup(title, message, username, password, placeholderUsername, placeholderPassword, cancel ?? AppRes.Core_CancelButton, confirm ?? AppRes.Core_OkButton)))!;
    }

    public async Task<string?> InputAsync(string title, string message, string? inputText, string? placeholder, string? cancel, string? confirm)
    {
        return (string)(await Application.Current.MainPage.ShowPopupAsync(new InputPopup(title, message, inputText, placeholder, cancel ?? AppRes.Core_CancelButton, confirm ?? AppRes.Core_OkButton)))!;
    }

    public async Task BackgroundSettingsAsync(BackgroundSettingsService backgroundSettingsService)
    {
        // The given service instance is passed straight to the popup.
        if (Application.Current?.MainPage != null)
            await Application.Current.MainPage.ShowPopupAsync(new BackgroundSettingsPopup(backgroundSettingsService));
    }

    public async Task<bool> BackgroundPolicyAsync()
    {
        return (bool)(await Application.Current.MainPage.ShowPopupAsync(new BackgroundPolicyPopup()))!;
    }

    public async Task ReviewAsync()
    {
        if (Application.Current?.MainPage != null)
        {
            // Taken from the service provider rather than built here, so its dependencies come
            // from there.
            var popup = ServiceProvider.GetService<ReviewPopup>()!;
            await Application.Current.MainPage.ShowPopupAsync(popup);
        }
    }
}
