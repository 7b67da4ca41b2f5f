// Stand-in for MAUI Essentials Browser, Launcher, Email, Share, MediaPicker, TextToSpeech and their file types: requests go to the phone's outbox.
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Storage
{
    public partial class FileBase
    {
        public FileBase(string fullPath) : this(fullPath, null) { }

        public FileBase(string fullPath, string contentType)
        {
            FullPath = fullPath;
            FileName = System.IO.Path.GetFileName(fullPath);
            ContentType = contentType;
        }

        public string FullPath { get; }
        public string FileName { get; set; }
        public string ContentType { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(System.IO.File.OpenRead(FullPath));
    }

    public partial class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath) { }
        public FileResult(string fullPath, string contentType) : base(fullPath, contentType) { }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public interface IBrowser
    {
        Task<bool> OpenAsync(Uri uri);
    }

    public partial class BrowserImplementation : IBrowser
    {
        /// <summary>
        /// Only records the URI in the phone's outbox and always reports true; MAUI's Browser opens
        /// the page and its result says whether that worked.
        /// </summary>
        public Task<bool> OpenAsync(Uri uri)
        {
            PhoneOutbox.Hand("browser", uri.ToString(), uri);
            return Task.FromResult(true);
        }
    }

    public static partial class Browser
    {
        public static IBrowser Default { get; } = new BrowserImplementation();
    }

    public static partial class Launcher
    {
        /// <summary>The URI schemes the phone has an app for (the host may change them).</summary>
        public static HashSet<string> Schemes { get; } = new() { "http", "https", "mailto", "tel", "geo" };

        /// <summary>
        /// Answers from the fixed Schemes set, matched case-sensitively against the lowercase
        /// scheme Uri gives; MAUI's Launcher asks the operating system whether an app can open the
        /// URI.
        /// </summary>
        public static Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(Schemes.Contains(uri.Scheme));
    }
}

namespace Microsoft.Maui.ApplicationModel.Communication
{
    public partial class EmailAttachment : FileBase
    {
        public EmailAttachment(string fullPath) : base(fullPath) { }
        public EmailAttachment(string fullPath, string contentType) : base(fullPath, contentType) { }
    }

    public partial class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new();
        public List<EmailAttachment> Attachments { get; set; } = new();
    }

    public static partial class Email
    {
        /// <summary>
        /// Opens no composer as MAUI does: the recipients, subject and body are printed and each
        /// attachment's file is copied to the outbox folder.
        /// </summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            PhoneOutbox.Hand("email", $"{(message.To.Count > 0 ? $"to {string.Join(", ", message.To)}: " : "")}{message.Subject} | {message.Body}", message,
                message.Attachments.Select(a => a.FullPath).ToArray());
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    public partial class ShareFile : FileBase
    {
        public ShareFile(string fullPath) : base(fullPath) { }
        public ShareFile(string fullPath, string contentType) : base(fullPath, contentType) { }
    }

    public partial class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public interface IShare
    {
        Task RequestAsync(ShareFileRequest request);
    }

    public partial class ShareImplementation : IShare
    {
        public Task RequestAsync(ShareFileRequest request)
        {
            // Shows no share sheet as MAUI does; only the title, the request and a copy of the
            // file go to the outbox.
            PhoneOutbox.Hand("share", request.Title, request, request.File.FullPath);
            return Task.CompletedTask;
        }
    }

    public static partial class Share
    {
        public static IShare Default { get; } = new ShareImplementation();
    }
}

namespace Microsoft.Maui.Media
{
    public static partial class MediaPicker
    {
        /// <summary>Host hook: the photo the user picks or takes next (a file path); null: the user cancels.</summary>
        public static string PickedFile { get; set; }

        public static Task<FileResult> PickPhotoAsync() => Pick("picks");

        public static Task<FileResult> CapturePhotoAsync() => Pick("takes");

        private static Task<FileResult> Pick(string verb)
        {
            Console.WriteLine($"[phone] media picker: the user {verb} {PickedFile ?? "nothing"}");
            return Task.FromResult(PickedFile == null ? null : new FileResult(PickedFile));
        }
    }

    public partial class Locale
    {
        public Locale(string language, string country, string name, string id)
        {
            Language = language;
            Country = country;
            Name = name;
            Id = id;
        }

        public string Language { get; }
        public string Country { get; }
        public string Name { get; }
        public string Id { get; }
    }

    public partial class SpeechOptions
    {
        public Locale Locale { get; set; }
        public float? Pitch { get; set; }
        public float? Volume { get; set; }
    }

    public interface ITextToSpeech
    {
        Task<IEnumerable<Locale>> GetLocalesAsync();
        Task SpeakAsync(string text, SpeechOptions options = default, CancellationToken cancelToken = default);
    }

    /// <summary>The phone's speech engine: says (prints) the text in the chosen locale.</summary>
    public partial class TextToSpeechImplementation : ITextToSpeech
    {
        public List<Locale> Locales { get; } = new()
        {
            new("en", "US", "English (United States)", "en-US"),
            new("sv", "SE", "svenska (Sverige)", "sv-SE"),
            new("de", "DE", "Deutsch (Deutschland)", "de-DE")
        };

        public Task<IEnumerable<Locale>> GetLocalesAsync() => Task.FromResult<IEnumerable<Locale>>(Locales);

        public Task SpeakAsync(string text, SpeechOptions options = default, CancellationToken cancelToken = default)
        {
            cancelToken.ThrowIfCancellationRequested();
            PhoneOutbox.Hand("speech", $"({options?.Locale?.Id ?? "default"}) {text}", options);
            return Task.CompletedTask;
        }
    }

    public static partial class TextToSpeech
    {
        public static ITextToSpeech Default { get; } = new TextToSpeechImplementation();

        public static Task<IEnumerable<Locale>> GetLocalesAsync() => Default.GetLocalesAsync();

        public static Task SpeakAsync(string text, SpeechOptions options = default, CancellationToken cancelToken = default) =>
            Default.SpeakAsync(text, options, cancelToken);
    }
}
