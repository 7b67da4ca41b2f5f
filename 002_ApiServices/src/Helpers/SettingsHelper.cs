/*
 * Stores app settings in MAUI Preferences, with one key per property. Each getter returns a
 * per-key default while its key is absent, and each setter writes at once, so values survive
 * restarts with no explicit save. Two groups of boolean properties share one stored value. The
 * three map flags read one mode string and the three audio flags read AudioInterval, so at most
 * one flag in each group is true.
 */
using Microsoft.Maui.Storage;

namespace BrilaTix.Helpers;
public static class SettingsHelper
{
	/// <summary>
	/// These are mutable public fields. SettingsBaseUrlDefault copies BaseUrlDefault once when the
	/// class initializes, so later changes to this field do not alter the BaseUrl default.
	/// </summary>
	public static string BaseUrlDefault = "https://api.example/";
	public static string BaseUrlTest = "https://api-test.example/";

	/// <summary>
	/// These defaults are returned while a key has never been written; they are never stored
	/// themselves.
	/// </summary>
	private static readonly string SettingsDeviceTokenDefault = string.Empty;
    private static readonly string SettingsTokenDefault = string.Empty;
    private static readonly string SettingsRefreshTokenDefault = string.Empty;
    private static readonly string SettingsUsernameDefault = string.Empty;
    private static readonly string SettingsLastLoginNameDefault = string.Empty;
    private static readonly string SettingsOwnerIdDefault = string.Empty;
    private static readonly bool SettingsDeveloperDefault = false;
    public static readonly string SettingsBaseUrlDefault = BaseUrlDefault;
    private static readonly bool SettingsNeverShowAgainDefault = false;
    private static readonly bool SettingsUseTestApiDefault = false;
    private static readonly bool SettingsUseMetricDefault = true;
    private static readonly bool SettingsUsePacesDefault = false;
    /// <summary>
    /// Uses constants declared below; const values are substituted at compile time, so declaration
    /// order does not matter here.
    /// </summary>
    private static readonly string SettingsMapViewModeDefault = KEY_SETTINGS_MAPVIEWMODE_STANDARD;
    /// <summary>
    /// Parses the "true" constant once when the class initializes, so this default is true.
    /// </summary>
    private static readonly bool SettingsBlindTrackPopupDefault = bool.Parse(KEY_SETTINGS_BLINDTRACKPOPUP_STANDARD);
    public static readonly int SettingsProximityDistanceLimitDefault = 5;
    public static readonly int SettingsProximityTimeLimitDefault = 10;
    /// <summary>
    /// Captured once when the class initializes. Until the key is written, NotSignedInDateTime
    /// returns this same instant for the rest of the process and a new instant after each restart.
    /// </summary>
    private static readonly DateTime NotSignedInDateTimeDefault = DateTime.UtcNow;
    private static readonly int NotSignedInCounterDefault = 0;
    private static readonly bool SettingsUseCentigradesDefault = true;
    private static readonly int SettingsAudioIntervalDefault = 0;
    private static readonly bool ShowBackgroundPolicyPopupDefault = true;
    private static readonly int ShownReviewCounterDefault = 0;
    private static readonly int ReviewTrackCounterDefault = 0;

    /// <summary>
    /// These are storage key names. Renaming one makes previously saved values unreachable, so its
    /// getter falls back to the default.
    /// </summary>
    private const string KEY_DEVICETOKEN = "key_devicetoken";
    private const string KEY_REGISTEREDDEVICETOKEN = "key_registereddevicetoken";
    private const string KEY_TOKEN = "key_token";
    private const string KEY_REFRESHTOKEN = "key_refreshtoken";
    private const string KEY_USERNAME = "key_username";
    private const string KEY_LASTLOGINNAME = "key_lastloginname";
    private const string KEY_OWNERID = "key_ownerid";
    private const string KEY_DEVELOPER = "key_developer";
    private const string KEY_BASEURL = "key_baseurl";
    private const string KEY_PROFILEIMAGE = "key_profileimage";
    private const string KEY_NEVERSHOWAGAIN = "key_nevershowagain";
    private const string KEY_USETESTAPI = "key_usetestapi";
    /// <summary>
    /// Public keys, unlike the private ones, can be referenced from other classes.
    /// </summary>
    public const string KEY_SETTINGS_DIST_USEMETRIC = "key_usemetricorimperial";
    public const string KEY_SETTINGS_DIST_USEPACES = "key_uselenghtorpaces";
    public const string KEY_SETTINGS_MAPVIEWMODE = "key_mapviewmode";
    /// <summary>
    /// These are values stored under KEY_SETTINGS_MAPVIEWMODE, not keys; the map flags compare
    /// against them.
    /// </summary>
    public const string KEY_SETTINGS_MAPVIEWMODE_STANDARD = "Standard";
    public const string KEY_SETTINGS_MAPVIEWMODE_SATELLITE = "Satellite";
    public const string KEY_SETTINGS_MAPVIEWMODE_HYBRID = "Hybrid";
    public const string KEY_SETTINGS_BLINDTRACKPOPUP = "key_blindtrackpopup";
    /// <summary>
    /// Kept as text and parsed into SettingsBlindTrackPopupDefault.
    /// </summary>
    public const string KEY_SETTINGS_BLINDTRACKPOPUP_STANDARD = "true";
    public const string KEY_SETTINGS_PROXIMITY_DISTANCE_LIMIT = "key_proximitydistancelimit";
    public const string KEY_SETTINGS_PROXIMITY_TIME_LIMIT = "key_proximitytimelimit";
    private const string KEY_NOT_SIGNED_IN_DATETIME = "key_notsignedindatetime";
    private const string KEY_NOT_SIGNED_IN_COUNTER = "key_notsignedincounter";
    public const string KEY_SETTINGS_TEMP_USECENTIGRADES = "key_usecentigrades";
    public const string KEY_SETTINGS_AUDIO_INTERVAL = "key_audiointerval";
    private const string KEY_SHOW_BACKGROUND_POLICY_POPUP = "key_showbackgroundpolicypopup";
    private const string KEY_SHOWN_REVIEW_COUNTER = "key_shownreviewcounter";
    private const string KEY_REVIEW_TRACK_COUNTER = "key_reviewtrackcounter";

    public static string DeviceToken
    {
        get => Preferences.Get(KEY_DEVICETOKEN, SettingsDeviceTokenDefault);
        // Each write goes straight to the platform store with no validation.
        set => Preferences.Set(KEY_DEVICETOKEN, value);
    }

    public static string RegisteredDeviceToken
    {
        // Uses the same empty default as DeviceToken but its own key, so the two values are stored
        // independently.
        get => Preferences.Get(KEY_REGISTEREDDEVICETOKEN, SettingsDeviceTokenDefault);
        set => Preferences.Set(KEY_REGISTEREDDEVICETOKEN, value);
    }

    public static string Token
    {
        get => Preferences.Get(KEY_TOKEN, SettingsTokenDefault);
        set => Preferences.Set(KEY_TOKEN, value);
    }

    public static string RefreshToken
    {
        get => Preferences.Get(KEY_REFRESHTOKEN, SettingsRefreshTokenDefault);
        set => Preferences.Set(KEY_REFRESHTOKEN, value);
    }

    public static string Username
    {
        get => Preferences.Get(KEY_USERNAME, SettingsUsernameDefault);
        set => Preferences.Set(KEY_USERNAME, value);
    }

    public static string LastLoginName
    {
        get => Preferences.Get(KEY_LASTLOGINNAME, SettingsLastLoginNameDefault);
        set => Preferences.Set(KEY_LASTLOGINNAME, value);
    }

    public static string ProfileImage
    {
        // Defaults to null rather than empty, so callers must check for null.
        get => Preferences.Get(KEY_PROFILEIMAGE, null);
        set => Preferences.Set(KEY_PROFILEIMAGE, value);
    }

    public static string OwnerId
    {
        get => Preferences.Get(KEY_OWNERID, SettingsOwnerIdDefault);
        set => Preferences.Set(KEY_OWNERID, value);
    }


    public static bool Developer
    {
        get => Preferences.Get(KEY_DEVELOPER, SettingsDeveloperDefault);
        set => Preferences.Set(KEY_DEVELOPER, value);
    }

    public static string BaseUrl
    {
        // Falls back to the URL captured in SettingsBaseUrlDefault; ImageHelper prefixes relative
        // image paths with this value.
        get => Preferences.Get(KEY_BASEURL, SettingsBaseUrlDefault);
        set => Preferences.Set(KEY_BASEURL, value);
    }

    public static bool NeverShowAgain
    {
        get => Preferences.Get(KEY_NEVERSHOWAGAIN, SettingsNeverShowAgainDefault);
        set => Preferences.Set(KEY_NEVERSHOWAGAIN, value);
    }

    public static bool UseTestApi
    {
        get => Preferences.Get(KEY_USETESTAPI, SettingsUseTestApiDefault);
        set => Preferences.Set(KEY_USETESTAPI, value);
    }

    public static bool UseMetric
    {
        get => Preferences.Get(KEY_SETTINGS_DIST_USEMETRIC, SettingsUseMetricDefault);
        set => Preferences.Set(KEY_SETTINGS_DIST_USEMETRIC, value);
    }

    public static bool UsePaces
    {
        get => Preferences.Get(KEY_SETTINGS_DIST_USEPACES, SettingsUsePacesDefault);
        set => Preferences.Set(KEY_SETTINGS_DIST_USEPACES, value);
    }

    public static bool UseMapStandard
    {
        // True when the stored mode is Standard, and also before any mode has been saved. An
        // unknown stored string makes all three map flags false.
        get => Preferences.Get(KEY_SETTINGS_MAPVIEWMODE, SettingsMapViewModeDefault) == KEY_SETTINGS_MAPVIEWMODE_STANDARD;
        // Setting false is ignored, so the mode changes only when another map flag is set to true.
        set { if (value) Preferences.Set(KEY_SETTINGS_MAPVIEWMODE, KEY_SETTINGS_MAPVIEWMODE_STANDARD); }
    }

    public static bool UseMapSatellite
    {
        // Reads the same stored mode as UseMapStandard and is true only for the Satellite value.
        get => Preferences.Get(KEY_SETTINGS_MAPVIEWMODE, SettingsMapViewModeDefault) == KEY_SETTINGS_MAPVIEWMODE_SATELLITE;
        set { if (value) Preferences.Set(KEY_SETTINGS_MAPVIEWMODE, KEY_SETTINGS_MAPVIEWMODE_SATELLITE); }
    }

    public static bool UseMapHybrid
    {
        get => Preferences.Get(KEY_SETTINGS_MAPVIEWMODE, SettingsMapViewModeDefault) == KEY_SETTINGS_MAPVIEWMODE_HYBRID;
        set { if (value) Preferences.Set(KEY_SETTINGS_MAPVIEWMODE, KEY_SETTINGS_MAPVIEWMODE_HYBRID); }
    }

    public static bool UseBlindTrackPopup
    {
        get => Preferences.Get(KEY_SETTINGS_BLINDTRACKPOPUP, SettingsBlindTrackPopupDefault);
        set => Preferences.Set(KEY_SETTINGS_BLINDTRACKPOPUP, value);
    }

    public static int ProximityDistanceLimit
    {
        // The defaults are 5 and 10 and this code states no unit; values are stored as written,
        // with no range check.
        get => Preferences.Get(KEY_SETTINGS_PROXIMITY_DISTANCE_LIMIT, SettingsProximityDistanceLimitDefault);
        set => Preferences.Set(KEY_SETTINGS_PROXIMITY_DISTANCE_LIMIT, value);
    }

    public static int ProximityTimeLimit
    {
        get => Preferences.Get(KEY_SETTINGS_PROXIMITY_TIME_LIMIT, SettingsProximityTimeLimitDefault);
        set => Preferences.Set(KEY_SETTINGS_PROXIMITY_TIME_LIMIT, value);
    }

    public static DateTime NotSignedInDateTime
    {
        get => Preferences.Get(KEY_NOT_SIGNED_IN_DATETIME, NotSignedInDateTimeDefault);
        set => Preferences.Set(KEY_NOT_SIGNED_IN_DATETIME, value);
    }

    public static int NotSignedInCounter
    {
        get => Preferences.Get(KEY_NOT_SIGNED_IN_COUNTER, NotSignedInCounterDefault);
        set => Preferences.Set(KEY_NOT_SIGNED_IN_COUNTER, value);
    }

    public static bool UseCentigrades
    {
        get => Preferences.Get(KEY_SETTINGS_TEMP_USECENTIGRADES, SettingsUseCentigradesDefault);
        set => Preferences.Set(KEY_SETTINGS_TEMP_USECENTIGRADES, value);
    }

    /// <summary>Distance in metres between spoken distance alerts; 0 = off</summary>
    public static int AudioInterval
    {
        get => Preferences.Get(KEY_SETTINGS_AUDIO_INTERVAL, SettingsAudioIntervalDefault);
        set => Preferences.Set(KEY_SETTINGS_AUDIO_INTERVAL, value);
    }

    public static bool AudioIntervalOff
    {
        // Follows the same pattern as the map flags: each getter tests AudioInterval for one
        // value, setting true writes that value and setting false changes nothing. Values other
        // than 0, 50 and 100 leave all three false.
        get => AudioInterval == 0;
        set { if (value) AudioInterval = 0; }
    }

    public static bool AudioInterval50
    {
        get => AudioInterval == 50;
        set { if (value) AudioInterval = 50; }
    }

    public static bool AudioInterval100
    {
        get => AudioInterval == 100;
        set { if (value) AudioInterval = 100; }
    }

    public static bool ShowBackgroundPolicyPopup
    {
        get => Preferences.Get(KEY_SHOW_BACKGROUND_POLICY_POPUP, ShowBackgroundPolicyPopupDefault);
        set => Preferences.Set(KEY_SHOW_BACKGROUND_POLICY_POPUP, value);
    }

    public static int ShownReviewCounter
    {
        get => Preferences.Get(KEY_SHOWN_REVIEW_COUNTER, ShownReviewCounterDefault);
        set => Preferences.Set(KEY_SHOWN_REVIEW_COUNTER, value);
    }

    public static int ReviewTrackCounter
    {
        get => Preferences.Get(KEY_REVIEW_TRACK_COUNTER, ReviewTrackCounterDefault);
        set => Preferences.Set(KEY_REVIEW_TRACK_COUNTER, value);
    }
}
