/*
 * Main Android activity: it declares the links and files the app can open, routes incoming intents
 * into MAUI's app-link handling, asks for notification permission, and keeps map views' touches
 * from being taken by scrolling parents. A link URL is forwarded unchanged, while a content URI is
 * first copied to a local .trx file and forwarded as a new content URI built from that file's
 * path. Because the activity is single-task, later intents reach the running instance through
 * OnNewIntent rather than OnCreate.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Views;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Microsoft.Maui.Platform;
using System.Runtime.CompilerServices;



namespace DogTracks
{
    // Handling these configuration changes in the activity keeps Android from recreating it on
    // screen, theme or density changes; orientation stays portrait.
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView }, 
        Categories = new[] { Android.Content.Intent.CategoryBrowsable, Android.Content.Intent.CategoryDefault }, 
        DataSchemes = new[] { "https" }, DataHost = "webapp.example", DataPaths = new[] { "/Account" }, DataPathPrefix = "/Account", 
        AutoVerify = true)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryBrowsable, Android.Content.Intent.CategoryDefault },
        DataSchemes = new[] { "https" }, DataHost = "webapp.example", DataPaths = new[] { "/ResetPasswordLink" }, DataPathPrefix = "/ResetPasswordLink",
        AutoVerify = true)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryBrowsable, Android.Content.Intent.CategoryDefault },
        DataSchemes = new[] { "https" }, DataHost = "homepage.example", DataPaths = new[] { "/Account" }, DataPathPrefix = "/Account",
        AutoVerify = true)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryBrowsable, Android.Content.Intent.CategoryDefault },
        DataSchemes = new[] { "https" }, DataHost = "homepage.example", DataPaths = new[] { "/ResetPasswordLink" }, DataPathPrefix = "/ResetPasswordLink",
        AutoVerify = true)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        DataSchemes = new[] { "https" })]

    [IntentFilter(new[] { Android.Content.Intent.ActionSend },
        Categories = new[] { Android.Content.Intent.CategoryDefault },
        DataMimeType = "text/plain")]

    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryBrowsable, Android.Content.Intent.CategoryDefault },
        DataPathPattern = ".*\\.trx",
        DataMimeType = "application/*"
        )]

    public class MainActivity : MauiAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // On a fresh start only a view action is routed; other launch intents are not passed
            // to HandleIntent.
            if (Intent?.Action == Android.Content.Intent.ActionView)
                HandleIntent(Intent);

            // Asks again on each launch until notification permission is granted.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.PostNotifications)
                != Android.Content.PM.Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.PostNotifications }, 0);
            }
        }

        protected override void OnNewIntent(Android.Content.Intent? intent)
        {
            base.OnNewIntent(intent);
            HandleIntent(intent);
        }

        void HandleIntent(Android.Content.Intent intent)
        {
            var link = intent?.DataString;

            if (string.IsNullOrEmpty(link))
                return;

            // For a content URI the data is copied into app storage first and the forwarded link
            // points at that copy; if copying fails nothing is forwarded.
            if(intent.Scheme == "content")
            {
                var path = WriteOctetStreamAsyncToDisc(intent?.Data);
                if (path == null)
                    return;
                var uri = new Uri(CreateUri(path));
                Microsoft.Maui.Controls.Application.Current.SendOnAppLinkRequestReceived(uri);
            }
            else
                Microsoft.Maui.Controls.Application.Current.SendOnAppLinkRequestReceived(new Uri(link));
        }

        string CreateUri(string path)
        {
            return $"content://se.altemex.dogtracks.com{path}?mimeType=application%2Foctet-stream&rendition=1";
        }

        // Copies the URI's stream into a new file under LocalApplicationData named with a fresh
        // GUID and .trx, then returns its full path. Each call writes a separate file, and any
        // exception returns null.
        string WriteOctetStreamAsyncToDisc(Android.Net.Uri? uri)
        {
            try
            {
                using var inputStream = ApplicationContext.ContentResolver.OpenInputStream(uri);

                string filename = $"{Guid.NewGuid()}.trx";
                var tempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), filename);

                using (var outputStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                {
                    inputStream.CopyTo(outputStream);
                }

                return tempPath;

            }
            catch (Exception ex)
            {
                var message = ex.Message;
                return null;
            }
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down
                || e.Action == MotionEventActions.Move
                || e.Action == MotionEventActions.Up)
            {
                var mapViews = (Window.DecorView as ViewGroup).GetChildrenOfType<Android.Gms.Maps.MapView>();

                foreach (var v in mapViews)
                {
                    var vLocationOnScreen = new int[2];
                    v.GetLocationOnScreen(vLocationOnScreen);
                    var mapRectangle = new Microsoft.Maui.Graphics.Rect(
                        vLocationOnScreen[0],
                        vLocationOnScreen[1],
                        v.Width,
                        v.Height);
                    // Example: a map at screen (0, 400) sized 1080×600 covers y 400–1000, so a
                    // touch at (500, 700) is inside and the map's parent is told not to intercept,
                    // letting the map keep the drag.
                    if (mapRectangle.Contains(e.GetX(), e.GetY()))
                    {
                        // Disallow the touch request for parent scroll on touch of child view
                        v.Parent.RequestDisallowInterceptTouchEvent(true);
                    }
                }
            }

            // The event is still dispatched normally; the check only changes whether parents may
            // intercept it.
            return base.DispatchTouchEvent(e);
        }


    }
}
