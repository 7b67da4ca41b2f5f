// Stand-in for the Android platform pieces 002 uses (Android.App/Content/OS, Java.IO.File, MAUI's Platform.CurrentActivity).
using Microsoft.Maui.Storage;

namespace Android.Content
{
    public partial class Context
    {
        /// <summary>The path of an app database: a file in the phone's data folder.</summary>
        public Java.IO.File GetDatabasePath(string name) => new(Path.Combine(FileSystem.AppDataDirectory, name));
    }
}

namespace Android.App
{
    public partial class Activity : Android.Content.Context
    {
    }

    public partial class Application
    {
        public static Android.Content.Context Context { get; set; } = new();
    }
}

namespace Android.OS
{
    public partial class Bundle
    {
        private readonly Dictionary<string, string> _strings = new();

        public void PutString(string key, string value) => _strings[key] = value;

        public override string ToString() => string.Join(", ", _strings.Select(kv => $"{kv.Key}={kv.Value}"));
    }
}

namespace Java.IO
{
    public partial class File
    {
        /// <summary>
        /// GetFullPath also removes . and .. segments, which Java's getAbsolutePath keeps (only
        /// getCanonicalPath drops them).
        /// </summary>
        public File(string path) => AbsolutePath = System.IO.Path.GetFullPath(path);

        public string AbsolutePath { get; }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static partial class Platform
    {
        public static Android.App.Activity CurrentActivity { get; set; }
    }
}
