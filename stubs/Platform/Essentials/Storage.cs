// Stand-in for MAUI Essentials storage (Microsoft.Maui.Storage): the phone's data folder and Preferences kept in a JSON file there.
using System.Globalization;
using System.Text.Json;

namespace Microsoft.Maui.Storage;

public static partial class FileSystem
{
    private static string _appDataDirectory = Path.Combine(Path.GetTempPath(), "DogTracksPhone");

    /// <summary>The phone's data folder; the host or a test points it elsewhere.</summary>
    public static string AppDataDirectory
    {
        get => Directory.CreateDirectory(_appDataDirectory).FullName;
        set => _appDataDirectory = value;
    }

    public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataDirectory, "cache")).FullName;
}

public partial interface IPreferences
{
    T Get<T>(string key, T defaultValue);
    void Set<T>(string key, T value);
}

public partial class PreferencesImplementation : IPreferences
{
    private static readonly object Lock = new();
    private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

    /// <summary>
    /// Preferences live in one JSON file of strings inside AppDataDirectory, and every Get or Set
    /// rereads that file. Pointing AppDataDirectory elsewhere, as the phone's --data does,
    /// therefore switches to that folder's preferences, whereas MAUI on Android keeps them in
    /// SharedPreferences.
    /// </summary>
    private static Dictionary<string, string> Load() =>
        File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new();

    public T Get<T>(string key, T defaultValue)
    {
        lock (Lock)
        {
            if (!Load().TryGetValue(key, out var text) || text == null)
                return defaultValue;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(DateTime))
                return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    public void Set<T>(string key, T value)
    {
        lock (Lock)
        {
            var values = Load();
            if (value == null)
                values.Remove(key);
            else
                values[key] = value is DateTime d ? d.ToString("O", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }
}

public static partial class Preferences
{
    public static IPreferences Default { get; } = new PreferencesImplementation();

    public static string Get(string key, string defaultValue) => Default.Get(key, defaultValue);
    public static bool Get(string key, bool defaultValue) => Default.Get(key, defaultValue);
    public static int Get(string key, int defaultValue) => Default.Get(key, defaultValue);
    public static long Get(string key, long defaultValue) => Default.Get(key, defaultValue);
    public static double Get(string key, double defaultValue) => Default.Get(key, defaultValue);
    public static DateTime Get(string key, DateTime defaultValue) => Default.Get(key, defaultValue);

    public static void Set(string key, string value) => Default.Set(key, value);
    public static void Set(string key, bool value) => Default.Set(key, value);
    public static void Set(string key, int value) => Default.Set(key, value);
    public static void Set(string key, long value) => Default.Set(key, value);
    public static void Set(string key, double value) => Default.Set(key, value);
    public static void Set(string key, DateTime value) => Default.Set(key, value);
}
