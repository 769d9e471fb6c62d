/*
 * Integration tests call the backend through the app's CatchService instead of the UI. As switches
 * the identity by writing the credentials into Settings.Default and clearing AppCache. Each test
 * changes user between blocks of calls and then checks the replies, counts and stored files.
 * Create and Save fill the service's long argument lists with fixed values, so a test names only
 * the tournament, weight, photo and position it cares about. The last two tests cover refusal
 * paths: an unauthorized reply raises a MessagingCenter message and the call returns its fallback,
 * while other refusals pass the server's message back to the caller.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using AlsaNex.Common;
using AlsaNex.Localization;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using Xamarin.Forms;
using Xunit;

namespace AlsaNex.Tests
{
    /// <summary>
    /// The backend replacement driven through the app's own CatchService, with the login stored in Settings as the
    /// app's login code stores it; then CatchService's error paths.
    /// </summary>
    [Collection("App")]
    public class BackendTests
    {
        /// <summary>
        /// A fixed byte array used as the catch and profile photo; fetched images are compared with
        /// it byte for byte.
        /// </summary>
        static readonly byte[] Photo = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 };
        /// <summary>
        /// Id 1 with this name must be in the backend's fish-type list, which the tournament test
        /// checks.
        /// </summary>
        static readonly FishType Pike = new FishType { Id = 1, Name = "Pike" };
        readonly AppFixture app;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own service.
        /// </summary>
        readonly CatchService service = new CatchService();

        public BackendTests(AppFixture app)
        {
            this.app = app;
            // Start deletes the stored login and clears AppCache, so every test begins logged out.
            app.Start();
        }

        /// <summary>
        /// All four credentials are set together so no token from a previous user lingers. The
        /// cache is cleared so replies fetched as the previous user are not reused. The default
        /// password equals NewUser's default.
        /// </summary>
        static void As(string email = null, string password = "secret123", string facebook = null, string apple = null)
        {
            Settings.Default.LongLivedFacebookAccessToken = facebook;
            Settings.Default.AppleRefreshToken = apple;
            Settings.Default.Email = email;
            Settings.Default.Password = password;
            AppCache.Instance.Clear();
        }

        /// <summary>
        /// Returns the invitation code and a message: a custom code comes back with "" and a
        /// missing code gives a new Guid string. A code already taken returns the localized message
        /// as Item2.
        /// </summary>
        Task<Tuple<string, string>> Create(string name, string code = null) =>
            service.SaveTournamentAsync(Pike, TournamentType.MaxWeight, name, true, code, false, null, null, "info", "rules", false);

        Task<bool> Save(int? tournamentId, int weight, byte[] photo = null, bool position = false)
        {
            // Length is weight / 25 in integer division, so 3000 g gives 120 cm. Lat and Long stay
            // null unless a position is given.
            var m = new RegisterModel
            {
                FishType = Pike, WeightGrams = weight, LengthCentimeters = weight / 25, Bete = "worm", Image = photo, ImageHeight = 4,
                ImageWidth = 3, HasValidPosition = position, Lat = position ? 59.91 : (double?)null, Long = position ? 10.75 : (double?)null
            };
            // A null tournament id takes the overload without a tournament, so the catch belongs
            // to no tournament, as the log test shows.
            return tournamentId is int id ? service.SaveCatch(m, id) : service.SaveCatch(m);
        }

        static async Task<byte[]> Fetch(string url)
        {
            using var http = new HttpClient();
            // Throws if the URL is not served, so a missing image fails the test.
            return await http.GetByteArrayAsync(url);
        }

        [Fact]
        public async Task AccountsSignUpLogInRecoverAndProfile()
        {
            var email = $"eva.{Guid.NewGuid():N}@lake.example";
            var made = await service.SignUp(new Signup { Email = email, Password = "secret123", Firstname = "Eva", Lastname = "Lund" });
            Assert.Equal(HttpStatusCode.OK, made.Item2);
            As(email, "wrong-pass");
            // A wrong password gives null and not an exception.
            Assert.Null(await service.LoginWithCredentialAsync());
            As(email);
            var me = await service.LoginWithCredentialAsync();
            // A password account has FacebookUserId 0 and no password in the reply.
            Assert.Equal((made.Item1.UserId, "Eva Lund", 0L, null), (me.UserId, me.Nickname, me.FacebookUserId, me.Password));

            // The code is printed on the console, and RecoveryCode takes the last one printed for
            // this email.
            Assert.True(await service.RequestRecovercode(email));
            var code = int.Parse(app.RecoveryCode(email));
            // code + 1 is wrong, so it is refused.
            Assert.False(await service.IsRecoverycodeValid(code + 1, email));
            Assert.True(await service.IsRecoverycodeValid(code, email));
            Assert.True(await service.SetNewPassword(email, "newsecret1", code));
            // The code cannot be used twice: the second reset with the same code fails.
            Assert.False(await service.SetNewPassword(email, "again1234", code));
            // Settings still holds secret123, which no longer works.
            Assert.Null(await service.LoginWithCredentialAsync());
            As(email, "newsecret1");
            // Success gives null and also issues a fresh code, which the next line reads as the
            // newest one printed.
            Assert.Null(await service.RestoreAccount(email));
            Assert.True(await service.IsRecoverycodeValid(int.Parse(app.RecoveryCode(email)), email));

            var profile = await service.UpdateProfileAsync("Eva", "Strand", email, Photo);
            // A null photo keeps the stored image file name.
            Assert.Equal(profile.ProfileImageFileName, (await service.UpdateProfileAsync("Eva", "Strand", email, null)).ProfileImageFileName);
            var stored = await service.GetUserProfile();
            Assert.Equal(("Strand", profile.ProfileImageFileName), (stored.Lastname, stored.CustomProfileImage));
            Assert.Equal(Photo, await Fetch(app.BackendUri + "images/" + stored.CustomProfileImage));
            // A lower-case query finds the capitalized last name.
            Assert.Contains(await service.SearchCatcher("strand"), c => c.UserId == me.UserId);

            // Email and password both become null, so only the provider token below identifies the
            // user.
            As(password: null);
            var fb = await service.FacebookLogin("short-" + Guid.NewGuid().ToString("N"));
            Assert.NotEqual(0, fb.FacebookUserId);
            // The returned FacebookToken refreshes to the same user.
            Assert.Equal(fb.UserId, (await service.RefreshFacebookLogin(fb.FacebookToken)).UserId);
            As(password: null, facebook: fb.FacebookToken);
            Assert.Equal(fb.UserId, (await service.GetUserProfile()).UserId);

            var identity = "apple-" + Guid.NewGuid().ToString("N");
            var apple = await service.AppleLogin(identity, "Ole", "Dahl");
            // A later sign-in with empty names reaches the same user and keeps the nickname given
            // the first time.
            var again = await service.AppleLogin(identity, "", "");
            Assert.Equal((apple.UserId, "Ole Dahl"), (again.UserId, again.Nickname));
            Assert.Equal(apple.UserId, (await service.RefreshAppleLogin(apple.AppleRefreshToken)).UserId);
            As(password: null, apple: apple.AppleRefreshToken);
            Assert.Equal(apple.AppleUserId, (await service.GetUserProfile()).AppleUserId);
        }

        [Fact]
        public async Task TournamentsCreateJoinRankAndCount()
        {
            Assert.Contains(await service.GetAvailableFishTypesAsync(), f => f.Id == 1 && f.Name == "Pike");
            // Types 1 to 17, in order.
            Assert.Equal(Enumerable.Range(1, 17), await service.GetAvailableTournamentTypes());
            // Both accounts get NewUser's default last name, which the participant names below
            // rely on.
            string admin = app.NewUser("Ada"), guest = app.NewUser("Gus");
            var code = "pike-" + Guid.NewGuid().ToString("N");
            As(admin);
            var adminId = (await service.LoginWithCredentialAsync()).UserId;
            Assert.Equal(Tuple.Create(code, ""), await Create("Pike Cup", code));
            // Without a custom code the tournament gets a Guid code.
            var guid = (await Create("Old Cup")).Item1;
            Assert.True(Guid.TryParse(guid, out _));
            var old = (await service.GetUserTournamentAsync(false)).Single(t => t.Name == "Old Cup");
            Assert.True(await Save(old.Id, 3000));
            old.IsClosed = true;
            // The first cup gets one catch and is then closed, so it drops out of the open-only
            // list below but is still counted in the full list.
            Assert.True(await service.UpdateTournamentAsync(old));

            As(guest);
            // Joining returns the tournament name, and an unknown code returns "".
            Assert.Equal("Pike Cup", await service.JoinTournamentAsync(code));
            Assert.Equal("", await service.JoinTournamentAsync("no-such-code"));
            var cup = (await service.GetUserTournamentAsync(false)).Single();
            Assert.True(await Save(cup.Id, 2000));
            Assert.True(await Save(cup.Id, 2500));
            cup.Name = "Gus Cup";
            // The guest is not the admin, so the rename is refused.
            Assert.False(await service.UpdateTournamentAsync(cup));

            As(admin);
            Assert.True(await Save(cup.Id, 4000));
            Assert.Equal(2, (await service.GetUserTournamentAsync(false)).Count());
            var open = (await service.GetUserTournamentAsync(true)).Single();
            // Two participants and three catches (2000, 2500 and 4000), of which the admin made
            // one.
            Assert.Equal(("Pike Cup", 2, 3, 1, false), (open.Name, open.NumberOfParticipants, open.NumberOfCatch, open.MyCatchCount, open.IsClosed));
            var byId = await service.GetTournament(cup.Id.Value);
            Assert.Equal((code, adminId, true), (byId.CustomInvitationCode, byId.AdminUserId, new Uri(byId.ScoreboardPageUrl).IsAbsoluteUri));
            cup.Name = "Pike Cup II";
            Assert.True(await service.UpdateTournamentAsync(cup));
            Assert.Equal("Pike Cup II", (await service.GetTournament(cup.Id.Value)).Name);

            Assert.Equal(new[] { "Ada Berg", "Gus Berg" }, (await service.GetTournamentParticipants(cup.Id.Value)).Select(c => c.Nickname).OrderBy(n => n));
            var board = (await service.GetStandingAsync(cup.Id.Value)).ToList();
            // The admin's single 4000 g catch ranks above the guest's best 2500 g, although the
            // guest made two catches.
            Assert.Equal(new[] { (adminId, 4000, 1), (board[1].UserId, 2500, 2) }, board.Select(s => (s.UserId, s.Max, s.Count)));
            Assert.Equal(new int?[] { 2500, 2000 }, (await service.GetUserTopFishes(cup.Id.Value, board[1].UserId)).Select(c => c.Weight));
            // The guest's average is (2000 + 2500) / 2 = 2250.
            Assert.Equal(new[] { ("Gus", 2, 2250), ("Ada", 1, 4000) },
                (await service.GetStatsFishcount(cup.Id.Value)).Select(s => (s.Catcher.Firstname, s.FishCount, s.AvgWeight)));
            // The admin asks, so only the guest's two catches count.
            Assert.Equal(2, await service.GetTournamentCatchesCountNotMe(cup.Id.Value));
            Assert.Equal((1, 2), (await service.TotalWinsCount(), await service.TotalFishCount()));

            await service.DeleteTournament(old.Id.Value);
            // A deleted tournament gives null.
            Assert.Null(await service.GetTournament(old.Id.Value));
        }

        [Fact]
        public async Task CatchesSavedWithPhotosLikedJudgedAndLogged()
        {
            string admin = app.NewUser("Cleo"), angler = app.NewUser("Finn");
            As(admin);
            // With no custom code, Item1 is the generated Guid, which serves as the join code.
            var code = (await Create("Perch Open")).Item1;
            As(angler);
            await service.JoinTournamentAsync(code);
            var cup = (await service.GetUserTournamentAsync(false)).Single().Id.Value;
            // Three catches: 1200 g with photo and position in the cup, 800 g with photo outside
            // any tournament, and 900 g in the cup with neither.
            Assert.True(await Save(cup, 1200, Photo, position: true));
            Assert.True(await Save(null, 800, Photo));
            Assert.True(await Save(cup, 900));

            var latest = (await service.GetLatestAsync(cup, 500)).ToList();
            // Newest first; the 800 g catch is missing because it is in no tournament.
            Assert.Equal(new int?[] { 900, 1200 }, latest.Select(c => c.Weight));
            var caught = latest[1];
            Assert.Equal(Photo, await Fetch(caught.Image));
            // Only the catch saved with a position carries a pressure value above 900.
            Assert.Equal(("Finn Berg", DateTimeKind.Utc, 0, true), (caught.Usernickname, caught.Registered.Kind, caught.Likes.Count, caught.Pressure > 900));
            Assert.Null(latest[0].Pressure);
            // Arguments 2, 1 give the second of the two cup catches, and 3, 1 run past the end.
            Assert.Equal(new int?[] { 1200 }, (await service.GetTournamentCatchesAsync(cup, 2, 1)).Select(c => c.Weight));
            Assert.Empty(await service.GetTournamentCatchesAsync(cup, 3, 1));

            // HasImage1 false removes the photo. The edit leaves pressure and position as they
            // were.
            var edit = new UpdateCatchModel { FishType = Pike, WeightGrams = 1300, LengthCentimeters = 50, Bete = "spoon", HasImage1 = false };
            Assert.True(await service.UpdateCatch(edit, cup, caught.Id));
            var edited = await service.GetCatch(caught.Id);
            Assert.Equal((1300, "spoon", null, caught.Pressure, caught.Lat), (edited.Weight, edited.Bait, edited.Image, edited.Pressure, edited.Lat));
            // Only the admin may disqualify, so the angler's attempt fails.
            Assert.False(await service.DisqualifyCatch(caught.Id, true));

            As(admin);
            await service.LikeCatch(caught.Id);
            // A second like from the same user adds no new like.
            await service.LikeCatch(caught.Id);
            Assert.Equal("Cleo Berg", (await service.GetCatch(caught.Id)).Likes.Single().CatchLikerCatcherName);
            Assert.True(await service.DisqualifyCatch(caught.Id, true));
            Assert.True((await service.GetCatch(caught.Id)).Disqualified);
            Assert.True(await service.DisqualifyCatch(caught.Id, false));
            Assert.False((await service.GetCatch(caught.Id)).Disqualified);
            Assert.Equal(2, (await service.GetFeedAsync()).Count());

            As(angler);
            var log = (await service.GetUserLog()).ToList();
            // The angler's log, newest first: 900 g in the cup, 800 g without a tournament, then
            // 1200 g in the cup.
            Assert.Equal(new[] { "Perch Open", null, "Perch Open" }, log.Select(e => e.TournamentDescription));
            Assert.Equal(new int?[] { cup, null, cup }, log.Select(e => e.TournamentId));
            // Arguments 2, 2 give only the third and oldest entry.
            Assert.Equal(new[] { caught.Id }, (await service.GetUserLog(2, 2)).Select(e => e.Catch.Id));
            // Deletes the 800 g catch that is in no tournament.
            Assert.True(await service.DeleteCatch(log[1].Catch.Id));
            Assert.Null(await service.GetCatch(log[1].Catch.Id));

            var forecast = await service.GetForecast(59.91, 10.75);
            // The forecast for the same coordinates has a pressure above 900 and a rating from 0
            // to 10.
            Assert.True(forecast.HasResult && forecast.Pressure > 900 && forecast.ForecastRating >= 0 && forecast.ForecastRating <= 10);
        }

        [Fact]
        public async Task UnauthorizedSendsTheMessageAndGivesTheFallback()
        {
            var sent = 0;
            // Counts the unauthorized messages sent while this test runs.
            MessagingCenter.Subscribe<CatchService>(this, "UnAuthorized", _ => sent++);
            As(app.NewUser(), "wrong-pass");
            // An unauthorized reply gives an empty list rather than an exception.
            Assert.Empty(await service.GetUserTournamentAsync(false));
            Assert.Null(await service.LoginWithCredentialAsync());
            // The subscription ends before the count is checked.
            MessagingCenter.Unsubscribe<CatchService>(this, "UnAuthorized");
            // Between them, the two refused calls sent the message exactly once.
            Assert.Equal(1, sent);
        }

        [Fact]
        public async Task RefusalsHandOnWhatTheServerSaid()
        {
            var email = app.NewUser();
            As(email);
            var code = "taken-" + Guid.NewGuid().ToString("N");
            await Create("First", code);
            // A taken custom code comes back with the localized message in Item2.
            Assert.Equal(Tuple.Create(code, AppResources.CustomInvitationcodeAlreadyExist), await Create("Second", code));
            var signup = await service.SignUp(new Signup { Email = email, Password = "secret123", Firstname = "Anna", Lastname = "Berg" });
            // A registered email gives no user and the NotAcceptable status.
            Assert.Equal((null, HttpStatusCode.NotAcceptable), (signup.Item1, signup.Item2));
            // For an unknown email the server's own message is returned.
            Assert.Equal("No account is registered with this email.", await service.RestoreAccount("nobody@lake.example"));
        }
    }
}
