/*
 * Wraps device email features. It can compose a message with one file attached through the MAUI
 * Email API, launch the email app through an Android intent, or check whether a mailto link can be
 * opened.
 */
using Android.App;
using Android.Content;
using Microsoft.Maui.ApplicationModel.Communication;

namespace DogTracks.Helper;

public static class EmailHelper
{
    public static async Task CreateEmail(string emailSubject, string emailMessage, string filePath)
    {
        var attachment = new EmailAttachment(filePath, "application/octet-stream");
        await Microsoft.Maui.ApplicationModel.Communication.Email.ComposeAsync(new EmailMessage
        {
            Subject = emailSubject,
            Body = emailMessage,
            Attachments = { attachment }
        });
    }

    public static bool TryOpenDefaultEmailApplication()
    {
        try
        {
            Intent intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryAppEmail);
            intent.AddFlags(ActivityFlags.NewTask);

            // Returns false instead of throwing when there is no current activity or when starting
            // the intent fails.
            Activity activity = Platform.CurrentActivity;
            if (activity is null)
                return false;

            activity.StartActivity(intent);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static bool IsEmailClientAvailableAsync()
    {
        try
        {
            // Waits on the asynchronous check through Result to give a synchronous answer. Only
            // FeatureNotSupportedException is caught here.
            return Launcher.CanOpenAsync(new Uri("mailto:test@example.com")).Result;
        }
        catch (FeatureNotSupportedException)
        {
            return false;
        }
    }
}
