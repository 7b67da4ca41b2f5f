/*
 * Dismisses the Android soft keyboard from anywhere in the app: it asks the input method manager
 * to hide input for the focused view's window, then clears focus from the activity's root view so
 * no field keeps focus.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Hardware.Usb;
using Android.Media;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;

namespace DogTracks.Platforms;

    
public static class KeyboardHelper
{
    public static void HideKeyboard()
    {
        var inputMethodManager = Platform.AppContext.GetSystemService(Context.InputMethodService) as InputMethodManager;
        if (inputMethodManager != null)
        {
            var activity = Platform.CurrentActivity;
            var token = activity.CurrentFocus?.WindowToken;
            // Flags value 0 asks for a plain hide with no special conditions.
            inputMethodManager.HideSoftInputFromWindow(token, 0);

            activity.Window.DecorView.ClearFocus();
        }
    }
}
