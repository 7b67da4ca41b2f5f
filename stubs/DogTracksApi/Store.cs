// Stand-in for the DogTracks backend's database and token service: in-memory state, JWT access tokens, refresh tokens, mails.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.Models;
using Microsoft.IdentityModel.Tokens;

namespace DogTracksApi;

public class User
{
    public string Id = Guid.NewGuid().ToString("N");
    public string Email, FirstName, LastName, CountryCode, ImageUrl;
    public byte[] Salt, Hash;
    public bool Confirmed;
    public string ConfirmToken, ResetToken;
    public DateTime SubscriptionValidUntil = new(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    public readonly Dictionary<string, string> RefreshTokens = new(); // refresh token -> device
    public readonly Dictionary<string, AddDeviceInfo> Devices = new(); // push token -> device
    public bool Subscribed => SubscriptionValidUntil > DateTime.UtcNow;
}

public record AddDeviceInfo(string Name, int DeviceType);
public record Mail(string To, string Subject, string Link);

public class DogRow
{
    public int Id;
    public User Owner;
    public string Name, ImageUrl;
    public DateTime? Modified, Deleted;
}

public class TrackRow
{
    public int Id;
    public User Owner;
    public TrackingSessionResponse Data;
    public DateTime Updated, SocialUpdated;
}

public class LikeRow { public int Id, TrackId; public User Author; public DateTime Created; }
public class CommentRow { public int Id, TrackId; public User Author; public string Text; public DateTime Created; public DateTime? Modified; }
public class EventRow { public int Id; public User To, Source; public EventType Type; public DateTime Created; public EventPayloadBase Payload; public bool Acknowledged; }
public class Friendship { public User From, To; public bool Accepted; public DateTime Changed; }

public class Store
{
    public readonly List<User> Users = new();
    public readonly List<DogRow> Dogs = new();
    public readonly List<TrackRow> Tracks = new();
    public readonly List<LikeRow> Likes = new();
    public readonly List<CommentRow> Comments = new();
    public readonly List<EventRow> Events = new();
    public readonly List<Friendship> Friendships = new();
    public readonly Dictionary<string, byte[]> Images = new(StringComparer.OrdinalIgnoreCase);
    public readonly List<Mail> Outbox = new();
    public string MailLinkHost = "https://sharelinks.example"; // the host App.OnAppLinkRequestReceived hands to HandleDeepLink
    private readonly SymmetricSecurityKey _key = new(RandomNumberGenerator.GetBytes(32));
    private int _nextId;
    private const string Issuer = "DogTracksApi";
    public static readonly TimeSpan AccessTokenLifetime = TimeSpan.FromMinutes(30);

    public int NextId() => Interlocked.Increment(ref _nextId);

    public User FindUser(string email) =>
        Users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

    public User FindUserById(string id) => Users.FirstOrDefault(u => u.Id == id);

    // --- the calls a test makes in-process (billing lives outside the API: no route reaches these) ---

    /// <summary>Marks the user subscribed until the given time, as the store's billing would.</summary>
    public void SetSubscription(string email, DateTime validUntilUtc)
    {
        lock (this) FindUser(email).SubscriptionValidUntil = validUntilUtc;
    }

    /// <summary>An access token for the user that runs out after <paramref name="lifetime"/> (negative: already expired).</summary>
    public string IssueAccessToken(string email, TimeSpan lifetime)
    {
        lock (this) return AccessToken(FindUser(email), DateTime.UtcNow + lifetime);
    }

    public Mail LastMail(string to)
    {
        lock (this) return Outbox.LastOrDefault(m => string.Equals(m.To, to, StringComparison.OrdinalIgnoreCase));
    }

    // --- passwords, tokens and mails ---

    public static byte[] HashPassword(string password, byte[] salt) =>
        Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, 10000, HashAlgorithmName.SHA256, 32);

    public void SetPassword(User user, string password)
    {
        user.Salt = RandomNumberGenerator.GetBytes(16);
        user.Hash = HashPassword(password, user.Salt);
    }

    public bool CheckPassword(User user, string password) =>
        user?.Hash != null && CryptographicOperations.FixedTimeEquals(user.Hash, HashPassword(password, user.Salt));

    public static string NewToken() => Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(24));

    public void SendMail(User user, string subject, string path, string token)
    {
        var link = $"{MailLinkHost}{path}?email={Uri.EscapeDataString(user.Email)}&token={Uri.EscapeDataString(token)}";
        var mail = new Mail(user.Email, subject, link);
        Outbox.Add(mail);
        Console.WriteLine($"[mail] To: {mail.To}\n[mail] Subject: {mail.Subject}\n[mail] {mail.Link}");
    }

    public string AccessToken(User user, DateTime expires)
    {
        var claims = new[]
        {
            new Claim(JwtRegisteredClaimNames.Sub, user.Id),
            new Claim(JwtRegisteredClaimNames.Email, user.Email),
            new Claim("SubscriptionValidUntil", user.SubscriptionValidUntil.ToString("o")),
        };
        var jwt = new JwtSecurityToken(Issuer, Issuer, claims, expires.AddHours(-1), expires,
            new SigningCredentials(_key, SecurityAlgorithms.HmacSha256));
        return new JwtSecurityTokenHandler().WriteToken(jwt);
    }

    public SignInResponse SignIn(User user, string device)
    {
        var refresh = NewToken();
        user.RefreshTokens[refresh] = device;
        return new SignInResponse { Token = AccessToken(user, DateTime.UtcNow + AccessTokenLifetime), RefreshToken = refresh };
    }

    /// <summary>The user an access token was signed for; lifetime checked unless <paramref name="allowExpired"/>.</summary>
    public User ReadAccessToken(string token, bool allowExpired = false)
    {
        if (string.IsNullOrEmpty(token))
        {
            return null;
        }

        try
        {
            var handler = new JwtSecurityTokenHandler { MapInboundClaims = false };
            var principal = handler.ValidateToken(token, new TokenValidationParameters
            {
                ValidIssuer = Issuer, ValidAudience = Issuer, IssuerSigningKey = _key,
                ValidateLifetime = !allowExpired, ClockSkew = TimeSpan.Zero
            }, out _);
            return FindUserById(principal.FindFirst(JwtRegisteredClaimNames.Sub)?.Value);
        }
        catch (Exception)
        {
            return null;
        }
    }

    public void DeleteUser(User user)
    {
        Users.Remove(user);
        Dogs.RemoveAll(d => d.Owner == user);
        var trackIds = Tracks.Where(t => t.Owner == user).Select(t => t.Id).ToHashSet();
        Tracks.RemoveAll(t => t.Owner == user);
        Likes.RemoveAll(l => l.Author == user || trackIds.Contains(l.TrackId));
        Comments.RemoveAll(c => c.Author == user || trackIds.Contains(c.TrackId));
        Events.RemoveAll(e => e.To == user || e.Source == user);
        Friendships.RemoveAll(f => f.From == user || f.To == user);
    }

    // --- friends ---

    public Friendship Relation(User a, User b) =>
        Friendships.FirstOrDefault(f => (f.From == a && f.To == b) || (f.From == b && f.To == a));

    public FriendStatus StatusFor(User me, User other)
    {
        var f = Relation(me, other);
        return f == null ? FriendStatus.None
            : f.Accepted ? FriendStatus.Unfollow
            : f.From == me ? FriendStatus.RequestSent : FriendStatus.RequestReceived;
    }

    public bool AreFriends(User a, User b) => Relation(a, b)?.Accepted == true;

    public bool CanSee(User me, TrackRow t) => t.Owner == me || AreFriends(me, t.Owner);

    public void AddEvent(User to, User source, EventType type, EventPayloadBase payload = null)
    {
        if (to == source)
        {
            return;
        }

        Events.Add(new EventRow { Id = NextId(), To = to, Source = source, Type = type, Created = DateTime.UtcNow, Payload = payload });
    }

    // --- response shapes ---

    public static OwnerResponse Owner(User u) =>
        new() { Id = u.Id, FirstName = u.FirstName, LastName = u.LastName, ImageUrl = u.ImageUrl };

    public FriendResponse Friend(User me, User u) =>
        new() { Id = u.Id, FirstName = u.FirstName, LastName = u.LastName, ImageUrl = u.ImageUrl, FriendStatus = StatusFor(me, u) };

    public static DogResponse Dog(DogRow d) =>
        new() { Id = d.Id, Owner = Owner(d.Owner), Name = d.Name, ImageUrl = d.ImageUrl, Modified = d.Modified, Deleted = d.Deleted };

    public SocialCountResponse Counts(User me, int trackId) => new()
    {
        TrackingSessionId = trackId,
        CommentCount = Comments.Count(c => c.TrackId == trackId),
        LikeCount = Likes.Count(l => l.TrackId == trackId),
        ILikeIt = Likes.Any(l => l.TrackId == trackId && l.Author == me)
    };

    public TrackingSessionResponse Track(User me, TrackRow t)
    {
        var d = t.Data;
        var dog = Dogs.FirstOrDefault(x => x.Id == d.Dog?.Id);
        d.Owner = Owner(t.Owner);
        d.Dog = dog == null ? d.Dog : new TrackingDogResponse { Id = dog.Id, Name = dog.Name, ImageUrl = dog.ImageUrl };
        d.SocialCounts = Counts(me, t.Id);
        return d;
    }
}
