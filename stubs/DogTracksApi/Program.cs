// Stand-in for the DogTracks backend host: ASP.NET Core minimal API under api/app/, Newtonsoft JSON like the app's HttpService.
using System.Globalization;
using Newtonsoft.Json;

namespace DogTracksApi;

/// <summary>An error answer: status code and (optional) body of the app's error response type.</summary>
public class Fail(int status, object body = null) : Exception
{
    public int Status { get; } = status;
    public object Body { get; } = body;
}

public enum Access { Anonymous, SignedIn, Premium }

/// <summary>One request as the handlers see it: the store, the signed-in user, query, body and uploaded files.</summary>
public class Call
{
    public Store S;
    public User Me;
    public HttpRequest Request;
    public string Text;
    public IFormCollection Form;
    public readonly Dictionary<string, (string Name, byte[] Data)> Files = new(StringComparer.OrdinalIgnoreCase);

    public T Body<T>() => string.IsNullOrWhiteSpace(Text) ? default : JsonConvert.DeserializeObject<T>(Text);

    public string Query(string key) => Request.Query[key].FirstOrDefault();

    public int QueryInt(string key, int fallback = 0) => int.TryParse(Query(key), out var v) ? v : fallback;

    public DateTime? QueryDate(string key) => ParseDate(Query(key));

    public static DateTime? ParseDate(string s)
    {
        const DateTimeStyles utc = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
        if (string.IsNullOrWhiteSpace(s))
        {
            return null;
        }

        return DateTime.TryParse(s, CultureInfo.InvariantCulture, utc, out var d) ||
               DateTime.TryParse(s, CultureInfo.CurrentCulture, utc, out d)
            ? d
            : null;
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        var app = Build(args);
        app.Run();
    }

    /// <summary>Starts the stand-in in this process on <paramref name="url"/> (port 0: a free one; see app.Urls).</summary>
    public static WebApplication Start(string url = "http://127.0.0.1:0")
    {
        var app = Build(new[] { "--urls", url });
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
        builder.Services.AddSingleton<Store>();
        var app = builder.Build();
        var store = app.Services.GetRequiredService<Store>();

        // uploaded images, from the site root as ImageHelper downloads them
        app.MapGet("/images/{name}", (string name) =>
        {
            lock (store)
            {
                return store.Images.TryGetValue(name, out var data) ? Results.File(data, "image/jpeg") : Results.NotFound();
            }
        });

        var api = new Api(app, store);
        AccountEndpoints.Map(api);
        DataEndpoints.Map(api);
        SocialEndpoints.Map(api);
        return app;
    }
}

/// <summary>Maps handlers under api/app/: reads the body, checks the bearer token and subscription, answers JSON.</summary>
public class Api(WebApplication app, Store store)
{
    public void Get(string path, Access access, Func<Call, object> handler) => Map("GET", path, access, handler);

    public void Post(string path, Access access, Func<Call, object> handler) => Map("POST", path, access, handler);

    private void Map(string verb, string path, Access access, Func<Call, object> handler)
    {
        app.MapMethods("/api/app/" + path, new[] { verb }, async (HttpContext ctx) =>
        {
            var call = new Call { S = store, Request = ctx.Request };
            if (ctx.Request.HasFormContentType)
            {
                call.Form = await ctx.Request.ReadFormAsync();
                foreach (var file in call.Form.Files)
                {
                    using var ms = new MemoryStream();
                    await file.CopyToAsync(ms);
                    call.Files[file.Name] = (file.FileName, ms.ToArray());
                }
            }
            else
            {
                call.Text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            }

            var auth = ctx.Request.Headers.Authorization.ToString();
            var bearer = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth[7..].Trim() : null;
            int status = 200;
            string json;
            lock (store)
            {
                try
                {
                    if (access != Access.Anonymous)
                    {
                        call.Me = store.ReadAccessToken(bearer) ?? throw new Fail(401);
                        if (access == Access.Premium && !call.Me.Subscribed)
                        {
                            throw new Fail(403);
                        }
                    }

                    json = JsonConvert.SerializeObject(handler(call));
                }
                catch (Fail fail)
                {
                    status = fail.Status;
                    json = fail.Body == null ? "" : JsonConvert.SerializeObject(fail.Body);
                }
                catch (JsonException)
                {
                    status = 400;
                    json = "";
                }
            }

            return Results.Content(json, "application/json", null, status);
        });
    }
}
