/*
 * Declares asynchronous user dialogs: alerts, confirmations, text, password and credential entry,
 * and background settings and policy prompts.
 */
namespace DogTracks.Services
{
    public interface IMessageService
    {
        Task AlertAsync(string title, string messages, string? close = null);
        Task<bool> ConfirmAsync(string title, string message, string? cancel = null, string? confirm = null);
        /// <summary>
        /// Button label parameters are optional and default to null, and nullable return types
        /// allow a null result.
        /// </summary>
        Task<string?> PasswordAsync(string title, string message, string? password, string placeholder, string? cancel = null, string? confirm = null);
        Task<string[]?> CredentialsAsync(string title, string message, string username, string password, string placeholderUsername, string placeholderPassword, string? cancel = null, string? confirm = null);
        Task<string?> InputAsync(string title, string message, string? inputText, string placeholder, string? cancel = null, string? confirm = null);
        /// <summary>
        /// Takes a BackgroundSettingsService instance supplied by the caller.
        /// </summary>
        Task BackgroundSettingsAsync(BackgroundSettingsService backgroundSettingsService);
        Task<bool> BackgroundPolicyAsync();
    }
}
