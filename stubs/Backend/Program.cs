// The replacement backend server (stands in for the app's REST backend, which can't be had): every route that
// src/Repository/CatchService.cs calls, over the in-memory Store, answering JSON as the client's Newtonsoft reads it.
// Tests start it in-process with Server.Start(url); `dotnet run -- --urls URL` runs it on its own.
using System.Collections;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using AlsaNex.Model.Contract;

namespace Backend;

public static class Program
{
    public static void Main(string[] args)
    {
        var i = Array.IndexOf(args, "--urls");
        var app = Server.Start(i >= 0 && i + 1 < args.Length ? args[i + 1] : "http://127.0.0.1:5080");
        Console.WriteLine("AlsaNex backend listening on " + string.Join(", ", app.Urls));
        app.WaitForShutdown();
    }
}

public static class Server
{
    const int MaxResponseBytes = 250000; // the client refuses responses of 256000 bytes or more

    static readonly JsonSerializerOptions Json = Configure(new JsonSerializerOptions());

    static JsonSerializerOptions Configure(JsonSerializerOptions o)
    {
        o.PropertyNamingPolicy = null;
        o.PropertyNameCaseInsensitive = true;
        o.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
        return o;
    }

    /// <summary>Starts the server on url (port 0 picks a free one; see the returned app's Urls) and returns it running.</summary>
    public static WebApplication Start(string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => Configure(o.SerializerOptions));
        var app = builder.Build();
        app.Urls.Add(url);
        Map(app, new Store());
        app.Start();
        return app;
    }

    static void Map(WebApplication app, Store store)
    {
        // Runs f under the store's lock for the authenticated caller (401 when the credentials are missing or wrong).
        IResult Run(HttpContext c, Func<User, object> f) => Handle(c, true, f);
        IResult Open(HttpContext c, Func<object> f) => Handle(c, false, _ => f());
        IResult Handle(HttpContext c, bool auth, Func<User, object> f)
        {
            lock (store)
            {
                store.BaseUrl = $"{c.Request.Scheme}://{c.Request.Host}";
                var user = auth ? store.Authenticate(c.Request.Headers.Authorization, c.Request.Headers["X-authprovider"]) : null;
                if (auth && user == null) return Results.Unauthorized();
                try { return Reply(f(user)); }
                catch (Refused e) { return Results.Text(e.Message, "text/plain", statusCode: e.Status); }
            }
        }
        object Done(Action a) { a(); return null; }

        const string V1 = "api/v1/", T = "api/v1/tournament/";

        // accounts
        app.MapPost(V1 + "user/signup", (HttpContext c, Signup s) => Open(c, () => store.SignUp(s)));
        app.MapGet(V1 + "user/info", (HttpContext c) => Run(c, u => store.ToCatcher(u, true)));
        app.MapGet(V1 + "user/login", (HttpContext c) => Open(c, () => store.FacebookLogin(Q(c, "access_token"))));
        app.MapGet(V1 + "user/login/refresh", (HttpContext c) => Open(c, () => store.Refresh(Q(c, "access_token"), false)));
        app.MapGet(V1 + "user/login/apple", (HttpContext c) => Open(c, () => store.AppleLogin(Q(c, "identityCode"), Q(c, "firstname"), Q(c, "lastname"))));
        app.MapGet(V1 + "user/login/apple/refresh", (HttpContext c) => Open(c, () => store.Refresh(Q(c, "refreshToken"), true)));
        app.MapPost("api/v2/user/login/recovercode", (HttpContext c, ResetPassword r) => Open(c, () => Done(() => store.SendRecoveryCode(r.Email))));
        app.MapGet("api/v2/user/login/validate/recoverycode", (HttpContext c) =>
            Open(c, () => Done(() => store.ValidateRecoveryCode(Q(c, "email"), Int(Q(c, "recoverycode"))))));
        app.MapPost("api/v2/user/login/password", (HttpContext c, SetPassword p) => Open(c, () => Done(() => store.SetPassword(p))));
        app.MapPut("api/v2/user/login/restore", (HttpContext c, ResetPassword r) => Open(c, () => Done(() => store.SendRecoveryCode(r.Email))));
        app.MapPost(V1 + "user/profile", (HttpContext c, UpdateProfile p) => Run(c, u => store.UpdateProfile(u, p)));
        app.MapGet(V1 + "user/search", (HttpContext c) => Run(c, _ => store.Search(Q(c, "searchterm"))));

        // plain data
        app.MapGet(V1 + "fishtype", (HttpContext c) => Open(c, () => Store.FishTypes));
        app.MapGet(T + "types", (HttpContext c) => Open(c, () => Enumerable.Range(1, 17).ToList()));

        // tournaments
        app.MapPost(T + "create", (HttpContext c, Tournament t) => Run(c, u => store.CreateTournament(u, t)));
        app.MapGet("api/v2/tournament/join", (HttpContext c) => Run(c, u => store.Join(u, Q(c, "invitationCode"))));
        app.MapGet(T + "user", (HttpContext c) => Run(c, u => store.UserTournaments(u, bool.TryParse(Q(c, "filteroutClosed"), out var f) && f)));
        app.MapGet(T + "{id:int}", (HttpContext c, int id) => Run(c, u => store.GetTournament(u, id)));
        app.MapPut(T + "update", (HttpContext c, Tournament t) => Run(c, u => Done(() => store.UpdateTournament(u, t))));
        app.MapPut(T + "{id:int}/delete", (HttpContext c, int id) => Run(c, u => Done(() => store.DeleteTournament(u, id))));
        app.MapGet(T + "participant", (HttpContext c) => Run(c, u => store.Participants(u, Int(Q(c, "tournamentId")))));
        app.MapGet(T + "{id:int}/scoreboard", (HttpContext c, int id) =>
            Handle(c, Q(c, "apikey") == "", u => store.Scoreboard(u, id, Q(c, "apikey"))));
        app.MapGet(T + "{id:int}/stats", (HttpContext c, int id) => Run(c, u => store.Stats(u, id)));
        app.MapGet(T + "{id:int}/{catcherId:int}/topresult", (HttpContext c, int id, int catcherId) => Run(c, u => store.TopResult(u, id, catcherId)));
        app.MapGet(T + "{id:int}/catches/count", (HttpContext c, int id) => Run(c, u => store.CountNotMine(u, id)));
        app.MapGet(T + "statistic/winscount", (HttpContext c) => Run(c, u => store.WinsCount(u)));
        app.MapGet(T + "statistic/fishcount", (HttpContext c) => Run(c, u => store.FishCount(u)));

        // catches
        app.MapGet(T + "feed", (HttpContext c) => Run(c, u => store.Feed(u)));
        app.MapPost(T + "catch", (HttpContext c, RegisterModel m) => Run(c, u => Done(() => store.SaveCatch(u, m, null))));
        app.MapPost(T + "{id:int}/catch", (HttpContext c, int id, RegisterModel m) => Run(c, u => Done(() => store.SaveCatch(u, m, id))));
        app.MapGet(T + "catch/{id:int}", (HttpContext c, int id) => Run(c, u => store.GetCatch(u, id)));
        app.MapPut("api/v2/tournament/catch/{id:int}", (HttpContext c, int id, UpdateCatchModel m) => Run(c, u => Done(() => store.UpdateCatch(u, id, m))));
        app.MapDelete(T + "catch/{id:int}", (HttpContext c, int id) => Run(c, u => Done(() => store.DeleteCatch(u, id))));
        app.MapPut(T + "catch/disqualified/{id:int}/{disqualified:bool}", (HttpContext c, int id, bool disqualified) =>
            Run(c, u => Done(() => store.Disqualify(u, id, disqualified))));
        app.MapGet(T + "{id:int}/like", (HttpContext c, int id) => Run(c, u => Done(() => store.Like(u, id))));
        app.MapGet(T + "{id:int}/catches", (HttpContext c, int id) => Run(c, u => store.TournamentCatches(u, id, Int(Q(c, "page")), Int(Q(c, "pageSize")))));
        app.MapGet(T + "{id:int}/latest", (HttpContext c, int id) => Run(c, u => store.Latest(u, id, Int(Q(c, "count")))));
        app.MapGet(V1 + "log/userlog", (HttpContext c) => Run(c, u => store.Log(u, Int(Q(c, "page")), Math.Max(Int(Q(c, "pageSize")), 1))));
        app.MapGet(V1 + "log/user", (HttpContext c) => Run(c, u => store.Log(u, 1, 0)));
        app.MapGet(T + "forecast", (HttpContext c) => Run(c, _ => Weather.Forecast(Number(Q(c, "lat"), 90), Number(Q(c, "lon"), 180), DateTime.UtcNow)));

        // the stored photos, by the URLs handed out with the catches
        app.MapGet("images/{name}", (HttpContext c, string name) =>
            Open(c, () => Results.Bytes(store.Image(name), name.EndsWith(".png") ? "image/png" : "image/jpeg")));
    }

    /// <summary>null → empty 200; strings and numbers as JSON literals; lists cut to fit the client's size limit.</summary>
    static IResult Reply(object value)
    {
        if (value is null) return Results.Ok();
        if (value is IResult result) return result;
        if (value is string || value is not IEnumerable items) return Results.Json(value, Json);
        var fitting = new List<object>();
        var size = 2;
        foreach (var item in items)
        {
            size += JsonSerializer.SerializeToUtf8Bytes(item, item.GetType(), Json).Length + 1;
            if (size > MaxResponseBytes) break;
            fitting.Add(item);
        }
        return Results.Json(fitting, Json);
    }

    /// <summary>A query value, decoded.</summary>
    static string Q(HttpContext c, string key) => c.Request.Query[key].ToString();

    static int Int(string value) => int.TryParse(value, out var n) ? n : throw new Refused(400, "A number is expected.");

    static double Number(string value, double limit) =>
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) && Math.Abs(n) <= limit ? n : throw new Refused(400, "A position is expected.");
}
