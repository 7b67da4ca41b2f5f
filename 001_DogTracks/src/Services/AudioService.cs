/*
 * Speaks text aloud through MAUI text-to-speech for users with a valid subscription. The
 * constructor decides platform support, then starts an unawaited locale lookup that picks a
 * Swedish, German or English voice matching the UI language, falling back to English; until that
 * finishes, or if no voice matches, SpeakAsync does nothing. Each SpeakAsync cancels the previous
 * call's token before starting new speech in the background.
 */
using System.Globalization;
using BrilaTix.Shared;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

namespace DogTracks.Services;

public class AudioService
{
    private IUserViewModel _userViewModel;

    private Locale _specificLocale;
    
    private bool _supportsAudioAlerts;

    private CancellationTokenSource _cancellationSource;

    public AudioService(IUserViewModel userViewModel)
    {
        _userViewModel = userViewModel;
        _supportsAudioAlerts = CheckIfSupportsAudioAlerts();
        if (!_supportsAudioAlerts)
            return;
        UseSpecificLocale();
    }

    /// <summary>
    /// iOS needs version 18 or later; any other platform counts as supported once a default engine
    /// exists.
    /// </summary>
    private bool CheckIfSupportsAudioAlerts()
    {
        if (TextToSpeech.Default == null)
        {
            return false;
        }
        
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            var version = DeviceInfo.Version;
            
            return version >= new Version(18, 0);
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Also switches audio alerts off entirely when the engine reports no locales.
    /// </summary>
    private async void UseSpecificLocale()
    {
        var allowedLanguages = new Dictionary<string, string[]>()
        {
            { "sv", [ "sv", "swe", "sv-SE", "sv-FI" ] },
            { "de", [ "de", "deu", "de-DE", "de-AT", "de-CH", "de-LU", "de-LI", "de-BE" ] },
            { "en", [ "en", "eng", "en-US", "en-GB", "en-CA", "en-AU", "en-NZ", "en-IE", "en-ZA", "en-IN", "en-SG", "en-PH" ] }
        };

        var currentLang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        var locales = await TextToSpeech.GetLocalesAsync();
        if (locales == null || !locales.Any())
        {
            _supportsAudioAlerts = false;
            return;
        }

        if (allowedLanguages.ContainsKey(currentLang))
        {
            // Matches each locale's Language against the list for the UI language, e.g. UI
            // language de accepts a voice whose Language is de-AT.
            _specificLocale = locales.FirstOrDefault(l => allowedLanguages[currentLang].Contains(l.Language)) ;
        }

        if (_specificLocale == null)
        {
            _specificLocale = locales.FirstOrDefault(l => allowedLanguages["en"].Contains(l.Language)) ;
        }
    }
    
    public void SpeakAsync(string textToSpeak)
    {
        if (!_supportsAudioAlerts)
            return;

        if (_specificLocale == null)
            return;

        if (!_userViewModel.ValidSubscription)
            return;
        
        // Only a source not yet cancelled is cancelled; a fresh source is created on every call
        // rather than reused.
        if (_cancellationSource?.IsCancellationRequested == false)
        {
            _cancellationSource.Cancel();
        }

        _cancellationSource = new CancellationTokenSource();
        var cancellationToken = _cancellationSource.Token;

        var speechOptions = new SpeechOptions()
        {
            Locale = _specificLocale
        };

        // Not awaited, so the method returns before speech starts or ends.
        Task.Factory.StartNew(async () => { await TextToSpeech.SpeakAsync(textToSpeak, speechOptions, cancellationToken);
        });
    }
}
