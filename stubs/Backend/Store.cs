// In-memory state and rules of the replacement backend (stands in for the app's REST backend, which can't be had):
// accounts and logins, recovery codes, tournaments and invitation codes, catches with photos and likes, standings.
// Callers hold a lock on the store around every call; the results it hands out are copies.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using AlsaNex.Common.Extensions;
using AlsaNex.Model.Contract;

namespace Backend;

/// <summary>A request the rules refuse: the status and the text sent back.</summary>
public class Refused(int status, string message = "") : Exception(message)
{
    public int Status { get; } = status;
}

public class User
{
    public int Id;
    public string Email, Password, Firstname, Lastname, FacebookToken, AppleUserId, AppleRefreshToken, ProfileImage;
    public long FacebookUserId;
    public int? RecoveryCode;
    public string Nickname => $"{Firstname} {Lastname}".Trim();
}

public class TournamentRecord
{
    public Tournament T;
    public List<int> Members = new();
}

public class CatchRecord
{
    public Catch C; // Image and Image2 hold stored image names
    public int? TournamentId;
}

public class Store
{
    public static readonly FishType MultipleSpecies = new() { Id = 999, Name = "Multiple Species" };

    public static readonly FishType[] FishTypes = new[]
    {
        "Pike", "Perch", "Zander", "Brown Trout", "Rainbow Trout", "Atlantic Salmon", "Sea Trout", "Arctic Char", "Grayling",
        "Whitefish", "Common Carp", "Bream", "Roach", "Tench", "Ide", "Asp", "Wels Catfish", "Burbot", "European Eel",
        "Largemouth Bass", "Walleye", "Cod", "Pollock", "Saithe", "Haddock", "Ling", "Atlantic Mackerel", "Atlantic Halibut",
        "Plaice", "Flounder", "Atlantic Wolffish", "European Sea Bass", "Garfish", "Turbot"
    }.Select((name, i) => new FishType { Id = i + 1, Name = name }).ToArray();

    readonly List<User> users = new();
    readonly List<TournamentRecord> tournaments = new();
    readonly List<CatchRecord> catches = new();
    readonly Dictionary<string, byte[]> images = new();
    int nextUser = 1, nextTournament = 1, nextCatch = 1, nextLike = 1;

    /// <summary>Scheme and host of the current request, for the absolute URLs handed out.</summary>
    public string BaseUrl = "";

    // ---- accounts ----

    public User Authenticate(string authorization, string provider)
    {
        var parts = (authorization ?? "").Split(' ', 2, StringSplitOptions.TrimEntries);
        if (parts.Length < 2 || parts[1] == "") return null;
        if (parts[0].Equals("Basic", StringComparison.OrdinalIgnoreCase))
        {
            string pair;
            try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1])); }
            catch (FormatException) { return null; }
            var i = pair.IndexOf(':');
            var user = i < 0 ? null : ByEmail(pair[..i]);
            return user != null && user.Password == pair[(i + 1)..] ? user : null;
        }
        if (!parts[0].Equals("Bearer", StringComparison.OrdinalIgnoreCase)) return null;
        return provider?.ToLowerInvariant() switch
        {
            "facebook" => users.FirstOrDefault(u => u.FacebookToken == parts[1]),
            "apple" => users.FirstOrDefault(u => u.AppleRefreshToken == parts[1]),
            _ => null
        };
    }

    public Catcher ToCatcher(User u, bool self = false) => new()
    {
        UserId = u.Id, FacebookUserId = u.FacebookUserId, Name = u.Nickname, Nickname = u.Nickname, Firstname = u.Firstname,
        Lastname = u.Lastname, CustomProfileImage = u.ProfileImage, TwoLetterISOLanguageName = "en",
        Email = self ? u.Email : null, FacebookToken = self ? u.FacebookToken : null,
        AppleUserId = self ? u.AppleUserId : null, AppleRefreshToken = self ? u.AppleRefreshToken : null
    };

    public Catcher SignUp(Signup s)
    {
        if (s == null || string.IsNullOrWhiteSpace(s.Email) || !s.Email.Contains('@') || string.IsNullOrEmpty(s.Password)
            || string.IsNullOrWhiteSpace(s.Firstname) || string.IsNullOrWhiteSpace(s.Lastname))
            throw new Refused(400, "Email, password, first name and last name are required.");
        if (ByEmail(s.Email) != null) throw new Refused(406, "An account with this email already exists.");
        return ToCatcher(Add(new User { Email = s.Email.Trim(), Password = s.Password, Firstname = s.Firstname.Trim(), Lastname = s.Lastname.Trim() }), true);
    }

    /// <summary>Any token from the (stand-in) Facebook client names one Facebook user; it gets a long-lived token of ours.</summary>
    public Catcher FacebookLogin(string token)
    {
        if (string.IsNullOrWhiteSpace(token)) throw new Refused(401);
        var facebookId = BitConverter.ToInt64(Hash(token)) & 0xFFFFFFFFFFFFF;
        var user = users.FirstOrDefault(u => u.FacebookUserId == facebookId)
                   ?? Add(new User { FacebookUserId = facebookId, Firstname = "Facebook", Lastname = "User" });
        user.FacebookToken ??= NewToken();
        return ToCatcher(user, true);
    }

    public Catcher AppleLogin(string identityCode, string firstname, string lastname)
    {
        if (string.IsNullOrWhiteSpace(identityCode)) throw new Refused(401);
        var appleId = "apple." + Convert.ToHexString(Hash(identityCode))[..20].ToLowerInvariant();
        var user = users.FirstOrDefault(u => u.AppleUserId == appleId)
                   ?? Add(new User { AppleUserId = appleId, Firstname = "Apple", Lastname = "User" });
        if (!string.IsNullOrWhiteSpace(firstname)) user.Firstname = firstname.Trim();
        if (!string.IsNullOrWhiteSpace(lastname)) user.Lastname = lastname.Trim();
        user.AppleRefreshToken ??= NewToken();
        return ToCatcher(user, true);
    }

    public Catcher Refresh(string token, bool apple) =>
        ToCatcher(users.FirstOrDefault(u => !string.IsNullOrEmpty(token) && (apple ? u.AppleRefreshToken : u.FacebookToken) == token)
                  ?? throw new Refused(401), true);

    /// <summary>Makes a recovery code and "mails" it: printed on the console.</summary>
    public void SendRecoveryCode(string email)
    {
        var user = ByEmail(email) ?? throw new Refused(404, "No account is registered with this email.");
        user.RecoveryCode = Random.Shared.Next(100000, 1000000);
        Console.WriteLine($"Mail to {user.Email}: your AlsaNex recovery code is {user.RecoveryCode}");
    }

    public void ValidateRecoveryCode(string email, int code)
    {
        var user = ByEmail(email);
        if (user?.RecoveryCode == null || user.RecoveryCode != code) throw new Refused(400, "The recovery code is not valid.");
    }

    public void SetPassword(SetPassword p)
    {
        ValidateRecoveryCode(p?.Email, p?.Recoverycode ?? 0);
        if (string.IsNullOrEmpty(p.Password)) throw new Refused(400, "The password is missing.");
        var user = ByEmail(p.Email);
        user.Password = p.Password;
        user.RecoveryCode = null;
    }

    public UpdateProfile UpdateProfile(User u, UpdateProfile p)
    {
        if (string.IsNullOrWhiteSpace(p?.Firstname) || string.IsNullOrWhiteSpace(p.Lastname)) throw new Refused(400, "First and last name are required.");
        u.Firstname = p.Firstname.Trim();
        u.Lastname = p.Lastname.Trim();
        if (u.Email == null && !string.IsNullOrWhiteSpace(p.Email) && ByEmail(p.Email) == null) u.Email = p.Email.Trim();
        u.ProfileImage = SaveImage(p.ProfileImage) ?? u.ProfileImage;
        return new UpdateProfile { Firstname = u.Firstname, Lastname = u.Lastname, Email = u.Email, ProfileImageFileName = u.ProfileImage };
    }

    public IEnumerable<Catcher> Search(string term) => string.IsNullOrWhiteSpace(term)
        ? Enumerable.Empty<Catcher>()
        : users.Where(u => u.Nickname.Contains(term.Trim(), StringComparison.OrdinalIgnoreCase)
                           || string.Equals(u.Email, term.Trim(), StringComparison.OrdinalIgnoreCase))
            .Select(u => ToCatcher(u)).ToList();

    // ---- tournaments ----

    public string CreateTournament(User u, Tournament t)
    {
        Check(t);
        var custom = CustomCode(t, null);
        t.Id = nextTournament++;
        t.AdminUserId = u.Id;
        t.InvitationCode = Guid.NewGuid();
        t.CustomInvitationCode = custom;
        t.ApiKey = Guid.NewGuid().ToString("N");
        t.IsClosed = false;
        t.TournamentFishType = Species(t);
        tournaments.Add(new TournamentRecord { T = t, Members = { u.Id } });
        return custom ?? t.InvitationCode.ToString();
    }

    public string Join(User u, string code)
    {
        code = code?.Trim();
        var rec = tournaments.FirstOrDefault(r => !string.IsNullOrEmpty(code) && HasCode(r, code))
                  ?? throw new Refused(404, "");
        if (!rec.Members.Contains(u.Id)) rec.Members.Add(u.Id);
        return rec.T.Name;
    }

    public IEnumerable<Tournament> UserTournaments(User u, bool leaveOutClosed) => tournaments
        .Where(r => r.Members.Contains(u.Id) && !(leaveOutClosed && Closed(r)))
        .OrderByDescending(r => r.T.Id).Select(r => ToTournament(r, u)).ToList();

    public Tournament GetTournament(User u, int id) => ToTournament(Member(u, id), u);

    public void UpdateTournament(User u, Tournament t)
    {
        var rec = Admin(u, t?.Id ?? 0);
        Check(t);
        var custom = CustomCode(t, rec.T.Id);
        var s = rec.T;
        s.Name = t.Name; s.CustomInvitationCode = custom; s.IsClosed = t.IsClosed ?? s.IsClosed; s.IsLocked = t.IsLocked;
        s.StartTime = t.StartTime; s.EndTime = t.EndTime; s.TournamentType = t.TournamentType; s.IsMultipleSpecies = t.IsMultipleSpecies;
        s.TournamentFishType = Species(t); s.CatchLocationVisible = t.CatchLocationVisible; s.Rules = t.Rules; s.Information = t.Information;
    }

    /// <summary>The admin, or the only participant, may delete; its catches stay in their owners' logs.</summary>
    public void DeleteTournament(User u, int id)
    {
        var rec = Member(u, id);
        if (rec.T.AdminUserId != u.Id && rec.Members.Count > 1) throw new Refused(403, "Only the organiser can delete the tournament.");
        tournaments.Remove(rec);
        foreach (var c in catches.Where(c => c.TournamentId == id)) c.TournamentId = null;
    }

    public IEnumerable<Catcher> Participants(User u, int id) =>
        Member(u, id).Members.Select(m => ToCatcher(users.First(x => x.Id == m))).ToList();

    // ---- standings ----

    /// <summary>Ranked standings; open to participants, and to anyone holding the tournament's API key.</summary>
    public IEnumerable<StandingModel> Scoreboard(User u, int id, string apiKey)
    {
        var rec = u == null ? Find(id) : Member(u, id);
        if (u == null && rec.T.ApiKey != apiKey) throw new Refused(401);
        return Standings(rec);
    }

    List<StandingModel> Standings(TournamentRecord rec)
    {
        var type = rec.T.TournamentType;
        return Counted(rec).GroupBy(c => c.UserId).Select(g =>
        {
            var best = g.Where(c => Measure(type, c) > 0).OrderByDescending(c => Measure(type, c)).ThenBy(c => c.Registered).ToList();
            var top = type.IsAggregatedTournament() ? best.Take(type.FishCount()).ToList() : new List<Catch>();
            var details = rec.T.IsMultipleSpecies ? top.GroupBy(c => c.Fishtype.Id).SelectMany(x => x).ToList() : top;
            return new StandingModel
            {
                UserId = g.Key, Nickname = Nickname(g.Key), Count = g.Count(),
                Max = type == TournamentType.MaxCount ? g.Count()
                    : type.IsAggregatedTournament() ? top.Sum(c => Measure(type, c).Value)
                    : best.Select(c => Measure(type, c).Value).FirstOrDefault(),
                Top5 = top.Select(c => Measure(type, c).Value).ToList(),
                Top5Details = details.Select(c => new FishResult { Result = Measure(type, c).Value, FishType = c.Fishtype }).ToList()
            };
        }).OrderByDescending(s => s.Max).ThenByDescending(s => s.Count).ThenBy(s => s.UserId).ToList();
    }

    public IEnumerable<CatcherStats> Stats(User u, int id) => Counted(Member(u, id)).GroupBy(c => c.UserId).Select(g => new CatcherStats
    {
        Catcher = ToCatcher(users.First(x => x.Id == g.Key)), FishCount = g.Count(),
        AvgWeight = (int)g.Where(c => c.Weight != null).Select(c => (double)c.Weight).DefaultIfEmpty().Average(),
        AvgLength = (int)g.Where(c => c.Length != null).Select(c => (double)c.Length).DefaultIfEmpty().Average()
    }).OrderByDescending(s => s.FishCount).ToList();

    public IEnumerable<Catch> TopResult(User u, int id, int catcherId)
    {
        var rec = Member(u, id);
        var type = rec.T.TournamentType;
        var mine = Counted(rec).Where(c => c.UserId == catcherId);
        var ordered = type == TournamentType.MaxCount ? mine.OrderByDescending(c => c.Registered)
            : mine.OrderByDescending(c => Measure(type, c) ?? -1).ThenByDescending(c => c.Registered);
        return ordered.Select(Out).ToList();
    }

    public int CountNotMine(User u, int id) => Counted(Member(u, id)).Count(c => c.UserId != u.Id);

    public int WinsCount(User u) => tournaments.Count(r => r.Members.Contains(u.Id) && Closed(r) && Standings(r).FirstOrDefault()?.UserId == u.Id);

    public int FishCount(User u) => catches.Count(c => c.C.UserId == u.Id);

    // ---- catches ----

    public IEnumerable<Catch> TournamentCatches(User u, int id, int page, int pageSize) => Newest(Member(u, id))
        .Skip((Math.Max(page, 1) - 1) * Math.Max(pageSize, 1)).Take(Math.Max(pageSize, 1)).Select(Out).ToList();

    public IEnumerable<Catch> Latest(User u, int id, int count) => Newest(Member(u, id)).Take(Math.Max(count, 0)).Select(Out).ToList();

    IEnumerable<Catch> Newest(TournamentRecord r) => catches.Where(c => c.TournamentId == r.T.Id).Select(c => c.C).OrderByDescending(c => c.Registered);

    /// <summary>The caller's catches and those of the tournaments the caller takes part in.</summary>
    public IEnumerable<Catch> Feed(User u) => catches
        .Where(c => c.C.UserId == u.Id || (c.TournamentId != null && tournaments.Any(r => r.T.Id == c.TournamentId && r.Members.Contains(u.Id))))
        .Select(c => c.C).OrderByDescending(c => c.Registered).Take(50).Select(Out).ToList();

    public IEnumerable<CatchTournament> Log(User u, int page, int pageSize)
    {
        var mine = catches.Where(c => c.C.UserId == u.Id).OrderByDescending(c => c.C.Registered).AsEnumerable();
        if (pageSize > 0) mine = mine.Skip((Math.Max(page, 1) - 1) * pageSize).Take(pageSize);
        return mine.Select(c => new CatchTournament
        {
            Catch = Out(c.C), TournamentId = c.TournamentId, TournamentDescription = tournaments.FirstOrDefault(r => r.T.Id == c.TournamentId)?.T.Name
        }).ToList();
    }

    public void SaveCatch(User u, RegisterModel m, int? tournamentId)
    {
        if (m?.FishType == null) throw new Refused(400, "The species is missing.");
        if (tournamentId != null && Closed(Member(u, tournamentId.Value))) throw new Refused(400, "The tournament is closed.");
        var fish = FishTypes.FirstOrDefault(f => f.Id == m.FishType.Id) ?? m.FishType;
        var c = new Catch
        {
            Id = nextCatch++, UserId = u.Id, Weight = m.WeightGrams, Length = m.LengthCentimeters, Registered = DateTime.UtcNow,
            Fishtype = fish, FishtypeName = fish.Name, Bait = m.Bete, Note = m.Note, Likes = new List<CatchLike>()
        };
        if ((c.Image = SaveImage(m.Image)) != null) { c.ImageHeight = m.ImageHeight; c.ImageWidth = m.ImageWidth; }
        if ((c.Image2 = SaveImage(m.Image2)) != null) { c.Image2Height = m.Image2Height; c.Image2Width = m.Image2Width; }
        if (m.HasValidPosition && m.Lat is double lat && m.Long is double lon)
        {
            c.Lat = (decimal)lat;
            c.Long = (decimal)lon;
            Weather.Fill(c, lat, lon);
        }
        catches.Add(new CatchRecord { C = c, TournamentId = tournamentId });
    }

    public Catch GetCatch(User u, int id) => Out(Visible(u, id).C);

    /// <summary>Changes species, measures, bait, note and photos; position and weather stay.</summary>
    public void UpdateCatch(User u, int id, UpdateCatchModel m)
    {
        var rec = FindCatch(id);
        if (rec.C.UserId != u.Id) throw new Refused(403, "Only the angler can edit the catch.");
        if (m == null) throw new Refused(400, "The catch is missing.");
        var c = rec.C;
        if (m.FishType != null) { c.Fishtype = FishTypes.FirstOrDefault(f => f.Id == m.FishType.Id) ?? m.FishType; c.FishtypeName = c.Fishtype.Name; }
        c.Weight = m.WeightGrams; c.Length = m.LengthCentimeters; c.Bait = m.Bete; c.Note = m.Note;
        if (!m.HasImage1) { c.Image = null; c.ImageHeight = c.ImageWidth = null; }
        else if (m.Image?.Length > 0) { c.Image = SaveImage(m.Image); c.ImageHeight = m.ImageHeight; c.ImageWidth = m.ImageWidth; }
        if (!m.HasImage2) { c.Image2 = null; c.Image2Height = c.Image2Width = null; }
        else if (m.Image2?.Length > 0) { c.Image2 = SaveImage(m.Image2); c.Image2Height = m.Image2Height; c.Image2Width = m.Image2Width; }
    }

    public void DeleteCatch(User u, int id)
    {
        var rec = FindCatch(id);
        if (rec.C.UserId != u.Id && TournamentOf(rec)?.T.AdminUserId != u.Id) throw new Refused(403, "Only the angler or the organiser can delete the catch.");
        catches.Remove(rec);
    }

    public void Disqualify(User u, int id, bool disqualified)
    {
        var rec = FindCatch(id);
        if (TournamentOf(rec)?.T.AdminUserId != u.Id) throw new Refused(403, "Only the organiser can disqualify.");
        rec.C.Disqualified = disqualified;
    }

    public void Like(User u, int id)
    {
        var c = Visible(u, id).C;
        if (c.Likes.Any(l => l.CatchLikerCatcherId == u.Id)) return;
        c.Likes.Add(new CatchLike { CatchLikeId = nextLike++, CatchId = c.Id, CatchLikerCatcherId = u.Id, CatchLikerCatcherName = u.Nickname, CreatedUtc = DateTime.UtcNow });
    }

    public byte[] Image(string name) => images.TryGetValue(name, out var bytes) ? bytes : throw new Refused(404, "No such image.");

    // ---- helpers ----

    User Add(User u)
    {
        u.Id = nextUser++;
        users.Add(u);
        return u;
    }

    User ByEmail(string email) => string.IsNullOrWhiteSpace(email) ? null : users.FirstOrDefault(u => Same(u.Email, email.Trim()));

    static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    static byte[] Hash(string s) => SHA256.HashData(Encoding.UTF8.GetBytes(s));

    static string NewToken() => Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");

    string Nickname(int userId) => users.FirstOrDefault(u => u.Id == userId)?.Nickname ?? "";

    static void Check(Tournament t)
    {
        if (t == null || string.IsNullOrWhiteSpace(t.Name)) throw new Refused(400, "The name is missing.");
        if (t.TournamentType < TournamentType.None || t.TournamentType > TournamentType.TotalWeightTop8) throw new Refused(400, "Unknown tournament type.");
        if (!t.IsMultipleSpecies && t.TournamentFishType == null) throw new Refused(400, "The species is missing.");
        if (t.CustomInvitationCode?.Trim().Length > 49) throw new Refused(400, "The invitation code is too long.");
    }

    static FishType Species(Tournament t) =>
        t.IsMultipleSpecies ? MultipleSpecies : FishTypes.FirstOrDefault(f => f.Id == t.TournamentFishType.Id) ?? t.TournamentFishType;

    static bool HasCode(TournamentRecord r, string code) => Same(r.T.CustomInvitationCode, code) || Same(r.T.InvitationCode?.ToString(), code);

    /// <summary>The tournament's own invitation code, trimmed (null when blank); refused when another tournament has it.</summary>
    string CustomCode(Tournament t, int? except)
    {
        var custom = string.IsNullOrWhiteSpace(t.CustomInvitationCode) ? null : t.CustomInvitationCode.Trim();
        if (custom != null && tournaments.Any(r => r.T.Id != except && HasCode(r, custom))) throw new Refused(406, "The invitation code already exists.");
        return custom;
    }

    static bool Closed(TournamentRecord r) => r.T.IsClosed == true || (r.T.EndTime is DateTime end && end.ToUniversalTime() < DateTime.UtcNow);

    TournamentRecord Find(int id) => tournaments.FirstOrDefault(r => r.T.Id == id) ?? throw new Refused(404, "No such tournament.");

    TournamentRecord Member(User u, int id)
    {
        var rec = Find(id);
        return rec.Members.Contains(u.Id) ? rec : throw new Refused(403, "You do not take part in this tournament.");
    }

    TournamentRecord Admin(User u, int id)
    {
        var rec = Find(id);
        return rec.T.AdminUserId == u.Id ? rec : throw new Refused(403, "Only the organiser can change the tournament.");
    }

    TournamentRecord TournamentOf(CatchRecord c) => tournaments.FirstOrDefault(r => r.T.Id == c.TournamentId);

    CatchRecord FindCatch(int id) => catches.FirstOrDefault(c => c.C.Id == id) ?? throw new Refused(404, "No such catch.");

    CatchRecord Visible(User u, int id)
    {
        var rec = FindCatch(id);
        return rec.C.UserId == u.Id || TournamentOf(rec)?.Members.Contains(u.Id) == true ? rec : throw new Refused(403, "You cannot see this catch.");
    }

    /// <summary>Catches that score: in the tournament, by a participant, not disqualified, of its species unless multi-species.</summary>
    IEnumerable<Catch> Counted(TournamentRecord r) => catches
        .Where(c => c.TournamentId == r.T.Id && r.Members.Contains(c.C.UserId) && !c.C.Disqualified
                    && (r.T.IsMultipleSpecies || c.C.Fishtype?.Id == r.T.TournamentFishType.Id))
        .Select(c => c.C);

    /// <summary>What a catch scores by: length for the length types, else weight (None counts like MaxWeight).</summary>
    static int? Measure(TournamentType type, Catch c) => type.IsRequireLength() ? c.Length : c.Weight;

    Tournament ToTournament(TournamentRecord r, User u)
    {
        var t = Copy(r.T);
        var mine = catches.Where(c => c.TournamentId == r.T.Id).ToList();
        t.NumberOfParticipants = r.Members.Count;
        t.NumberOfCatch = mine.Count;
        t.MyCatchCount = mine.Count(c => c.C.UserId == u.Id);
        t.LastCatch = mine.Count > 0 ? mine.Max(c => c.C.Registered) : null;
        t.IsClosed = Closed(r);
        t.ScoreBoardApiUrl = t.ScoreboardPageUrl = $"{BaseUrl}/api/v1/tournament/{r.T.Id}/scoreboard?apikey={r.T.ApiKey}";
        t.ScoreBoardWidgetCode = $"<iframe src=\"{t.ScoreboardPageUrl}\" width=\"100%\" height=\"600\"></iframe>";
        return t;
    }

    Catch Out(Catch stored)
    {
        var c = Copy(stored);
        c.Usernickname = Nickname(c.UserId);
        c.Image = Url(c.Image);
        c.Image2 = Url(c.Image2);
        return c;
    }

    string Url(string imageName) => imageName == null ? null : $"{BaseUrl}/images/{imageName}";

    string SaveImage(byte[] bytes)
    {
        if (bytes == null || bytes.Length == 0) return null;
        var name = Guid.NewGuid().ToString("N") + (bytes.Length > 3 && bytes[0] == 0x89 && bytes[1] == (byte)'P' ? ".png" : ".jpg");
        images[name] = bytes;
        return name;
    }

    static T Copy<T>(T value) => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value));
}
