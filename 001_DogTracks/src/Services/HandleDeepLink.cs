/*
 * Turns incoming links and opened files into Shell navigation. Handle maps two link paths, email
 * confirmation and password reset, to the login or reset-password page, passing email and token
 * URL-escaped as query parameters; other paths or missing values do nothing. HandleFile sends
 * track files to the import page with the URI as a navigation parameter.
 */
using DogTracks.Account;
using DogTracks.Track.ImportTrack;

namespace DogTracks.Services;

public class HandleDeepLink
{
    public void Handle(Uri uri)
    {
        if (uri == null)
            return;
        
        var query = System.Web.HttpUtility.ParseQueryString(uri.Query);

        // Links without a query string are ignored, since both routes need email and token.
        if (query == null || query.Count == 0)
            return;

        string url = null;
        
        switch (uri.LocalPath)
        {
            case "/Account/ConfirmEmail":
            {              
                var email = query.Get("email");
                var token = query.Get("token");

                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(token))
                    return;

                // Escaping keeps characters such as + or & in the email or token from breaking the
                // route's query.
                url = $"/{nameof(LoginPage)}?ConfirmEmail={Uri.EscapeDataString(email)}&ConfirmToken={Uri.EscapeDataString(token)}";
                break;
            }
            case "/ResetPasswordLink":
            {
                var email = query.Get("email");
                var token = query.Get("token");

                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(token))
                    return;

                url = $"/{nameof(ResetPasswordPage)}?ResetEmail={Uri.EscapeDataString(email)}&ResetToken={Uri.EscapeDataString(token)}";
                break;
            }
        }
        
        if (!string.IsNullOrEmpty(url))
        {
            // Navigation starts without being awaited, so Handle returns before it completes.
            var command = new Command(() =>
            {
                Shell.Current.GoToAsync(url);
            });
            
            command.Execute(null);
        }
    }
    
    public void HandleFile(Uri uri)
    {
        if (uri == null)
            return;
        
        string url = null;
        var dict = new Dictionary<string, object>();
        
        // Matched anywhere in the path, not only at the end, so any path containing .trx or .gpx
        // counts.
        if (uri.LocalPath.Contains(".trx") || uri.LocalPath.Contains(".gpx"))
        {
            url = $"/{nameof(ImportTrackPage)}";
            dict.Add("trackData", uri);
        }
        
        if (!string.IsNullOrEmpty(url) && dict.Count > 0)
        {
            var command = new Command(() =>
            {
                Shell.Current.GoToAsync(url, dict);
            });
            
            command.Execute(null);
        }
    }
}
