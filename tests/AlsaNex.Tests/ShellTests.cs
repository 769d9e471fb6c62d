/*
 * Runs the app from its start through the shell: login routing and checks, the home list with
 * counts and badges, the menu, settings and forecast pages, logout and an expired login.
 * Tournaments are made over the API with type 1 and species id 1, which the home row shows as Pike
 * and Heaviest fish. Row builds the expected text of a home row. Glyphs reads the row's icons from
 * the live Xamarin.Forms tree, and RowMenu finds the input that opens a row's menu. The backend
 * alias lets the forecast test call the backend's weather code directly.
 */
extern alias backend;
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using AlsaNex.Common;
using AlsaNex.Common.Const;
using AlsaNex.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace AlsaNex.Tests
{
    /// <summary>
    /// The start and the shell: login routing, home page, menu, settings and forecast flyouts, logout, expired login.
    /// </summary>
    [Collection("App")]
    public class ShellTests
    {
        readonly AppFixture app;

        public ShellTests(AppFixture app) => this.app = app;

        /// <summary>
        /// Name, id and invitation code of a tournament made by the Tournament helper.
        /// </summary>
        record Cup(string Name, int Id, string Code);

        Cup Tournament(string admin)
        {
            // A random suffix keeps the name unique, so the lookup by name and the screen checks
            // match only this tournament.
            var name = "Cup " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var code = JsonConvert.DeserializeObject<string>(app.Api(admin, HttpMethod.Post, "api/v1/tournament/create",
                new { Name = name, TournamentType = 1, TournamentFishType = new { Id = 1 } }));
            // The id is read from the raw JSON by name, while the code comes from the create
            // call's JSON string.
            var id = (int)JArray.Parse(app.Api(admin, HttpMethod.Get, "api/v1/tournament/user")).First(t => (string)t["Name"] == name)["Id"];
            return new Cup(name, id, code);
        }

        /// <summary>
        /// The update resends name, type and species along with IsClosed true.
        /// </summary>
        void Close(string admin, Cup cup) => app.Api(admin, HttpMethod.Put, "api/v1/tournament/update",
            new { cup.Id, cup.Name, TournamentType = 1, TournamentFishType = new { Id = 1 }, IsClosed = true });

        void Join(string email, Cup cup) => app.Api(email, HttpMethod.Get, "api/v2/tournament/join?invitationCode=" + cup.Code);

        /// <summary>
        /// Every catch is a Pike of 900 g in the given tournament.
        /// </summary>
        void Catch(string email, Cup cup) =>
            app.Api(email, HttpMethod.Post, $"api/v1/tournament/{cup.Id}/catch", new { FishType = new { Id = 1 }, WeightGrams = 900 });

        /// <summary>
        /// The row lists name, species, type text, participants and catches, then the badge
        /// argument. Pass a count plus a newline when a badge shows, or [# when the row's menu
        /// button comes next. For example, Row(cup, 2, 3, "2" plus newline) expects two
        /// participants, three catches and a badge of 2.
        /// </summary>
        static string Row(Cup cup, int participants, int catches, string badge) =>
            $"- {cup.Name}\n  Pike\n  Heaviest fish\n  {participants}\n  {catches}\n  {badge}";

        // The icon glyphs of a home row, which the text screen leaves out.
        static string Glyphs(Cup cup) => string.Concat(AppFixture.Tree(AppFixture.Tree(Application.Current.MainPage).OfType<ListView>()
            .SelectMany(l => ((ITemplatedItemsView<Cell>)l).TemplatedItems).OfType<ViewCell>()
            .First(c => (c.BindingContext as TournamentItem)?.Title == cup.Name).View).OfType<Label>().Select(l => l.Text));

        // The input that opens a home row's menu (its button shows only a number on Android).
        static string RowMenu(string screen, Cup cup) =>
            "tap " + Regex.Match(screen, $"- {cup.Name}\n(?:  .*\n)*?  \\[#(\\d+)\\]").Groups[1].Value;

        /// <summary>
        /// Sets ALSANEX_POSITION for one action and restores the previous value, null included,
        /// even when the action throws.
        /// </summary>
        static void AtPosition(string position, Action act)
        {
            var saved = Environment.GetEnvironmentVariable("ALSANEX_POSITION");
            Environment.SetEnvironmentVariable("ALSANEX_POSITION", position);
            try { act(); }
            finally { Environment.SetEnvironmentVariable("ALSANEX_POSITION", saved); }
        }

        [Fact]
        public void StartLoggedOutShowsTheLoginPage()
        {
            // Start without keepLogin opens logged out, and an empty input only renders the
            // screen.
            app.Start();
            var screen = app.Do("");
            foreach (var line in new[] { "[Sign up]", "[Log in with Facebook]", "Email: []", "Password: []", "[Forgot password?]", "[Log in]" })
                Assert.Contains(line, screen);
        }

        [Fact]
        public void LogInOpensHomeStoresTheLoginAndTheNextStartRefreshesTheName()
        {
            var email = app.NewUser("Lena", "Hav");
            // The password from NewUser ends up in Settings but not as plain text in
            // properties.json. After the profile changes on the backend, a restart that keeps the
            // login must show the new last name within five seconds.
            Assert.Contains("== Home ==  (menu)\ntoolbar: [Menu] [Fishing forecast] [Settings]\nLena Hav", app.LogIn(email));
            Assert.Equal((email, "secret123"), (Settings.Default.Email, Settings.Default.Password));
            Assert.DoesNotContain("secret123", System.IO.File.ReadAllText(System.IO.Path.Combine(app.DataDir, "properties.json")));

            app.Api(email, HttpMethod.Post, "api/v1/user/profile", new { Firstname = "Lena", Lastname = "Strand" });
            app.Start(keepLogin: true);
            Assert.True(app.Screen.WaitFor("Lena Strand", 5000), app.Screen.Render());
            Assert.Contains("== Home ==", app.Screen.Render());
        }

        [Fact]
        public void LoginRefusesBadInputAndAWrongPassword()
        {
            var email = app.NewUser();
            app.Start();
            // The checks come one at a time, each behind an alert: email format first, then
            // password length, then the backend's answer. A refused login leaves no password
            // stored.
            Assert.Contains("Please enter a valid email", app.Do("type Email anna@", "tap Log in"));
            Assert.Contains("Password: at least 8 characters", app.Do("answer OK", $"type Email {email}", "tap Log in"));
            Assert.Contains("Wrong email or password", app.Do("answer OK", "type Password wrongpass1", "tap Log in"));
            Assert.Contains("[Log in]", app.Do("answer OK"));
            Assert.Equal("", Settings.Default.Password);
        }

        [Fact]
        public void HomeListsTheTournamentsWithCountsAndBadge()
        {
            var email = app.NewUser("Hedda", "Lund");
            var other = app.NewUser();
            var cup = Tournament(email);
            var old = Tournament(email);
            Join(other, cup);
            Catch(other, cup);
            Catch(other, cup);
            Catch(email, cup);
            Catch(email, old);
            Close(email, old);

            var screen = app.LogIn(email);
            Assert.Contains("Hedda Lund\n2\nNumber of fish\n1\nWins", screen);
            Assert.Contains("My log\n  My personal log\n- ", screen);
            Assert.Contains(Row(cup, 2, 3, "2\n"), screen);
            Assert.Contains(Row(old, 1, 1, "[#"), screen);
            Assert.Contains(IconFontsSegoe.ActiveTournament, Glyphs(cup));
            Assert.Contains(IconFontsSegoe.ClosedTournament, Glyphs(old));
        }

        [Fact]
        public void HomeCommandsOpenTheirPages()
        {
            var email = app.NewUser();
            var cup = Tournament(email);
            app.LogIn(email);
            // Each command must open its page, and back must return to the home page before the
            // next pair runs.
            foreach (var (input, page) in new[]
                     {
                         ("tap Menu", "== Menu =="), ("tap Fishing forecast", "== Fishing forecast =="), ("tap Settings", "== Settings =="),
                         ("tap Add catch", "Register catch"), ("tap Create tournament", "== Create tournament =="),
                         ("tap Join a challenge", "Invitation code"), ("tap Edit my profile", "== Edit my profile =="),
                         ($"tap {cup.Name}", $"== {cup.Name} ==  (back)  (menu)\ntabs: *Latest*"), ("tap My log", "== My log ==")
                     })
            {
                Assert.Contains(page, app.Do(input));
                Assert.Contains("== Home ==  (menu)", app.Do("back"));
            }
        }

        /// <summary>
        /// The first badge counts the other member's one catch, and opening the cup and going back
        /// resets it. Then two more catches by the other member and one by the owner give a badge
        /// of 2 and four catches in all after a pull.
        /// </summary>
        [Fact]
        public void BadgeCountsTheOthersCatchesSinceTheTournamentWasLastOpened()
        {
            var email = app.NewUser();
            var other = app.NewUser();
            var cup = Tournament(email);
            Join(other, cup);
            Catch(other, cup);
            Assert.Contains(Row(cup, 2, 1, "1\n"), app.LogIn(email));
            app.Do($"tap {cup.Name}", "back");

            Catch(other, cup);
            Catch(other, cup);
            Catch(email, cup);
            Assert.Contains(Row(cup, 2, 4, "2\n"), app.Do("pull"));
        }

        /// <summary>
        /// A joined participant's menu has no Edit or Delete, while the admin's has both. Delete
        /// with Yes removes the tournament from the home page and from the backend list.
        /// </summary>
        [Fact]
        public void RowMenuOffersWhatTheTournamentAllows()
        {
            var email = app.NewUser();
            var other = app.NewUser();
            var mine = Tournament(email);
            var theirs = Tournament(other);
            Join(email, theirs);
            var screen = app.LogIn(email);

            Assert.Contains("answer: [Hide] [Share] [Cancel]", app.Do(RowMenu(screen, theirs)));
            screen = app.Do("answer Cancel");
            Assert.Contains("answer: [Edit] [Hide] [Share] [Delete] [Cancel]", app.Do(RowMenu(screen, mine)));
            Assert.Contains($"Tournament name: [{mine.Name}]", app.Do("answer Edit"));

            screen = app.Do("back");
            Assert.DoesNotContain(mine.Name, app.Do(RowMenu(screen, mine), "answer Delete", "answer Yes"));
            Assert.DoesNotContain(mine.Name, app.Api(email, HttpMethod.Get, "api/v1/tournament/user"));
        }

        [Fact]
        public void MenuOpensItsPagesAndEditTournamentListsTheAdministeredOnes()
        {
            var email = app.NewUser();
            var other = app.NewUser();
            var mine = Tournament(email);
            var theirs = Tournament(other);
            Join(email, theirs);
            app.LogIn(email);

            // Only tournaments the user administers are listed for editing.
            var screen = app.Do("tap Menu", "tap Edit tournament");
            Assert.Contains($"- {mine.Name}", screen);
            Assert.DoesNotContain(theirs.Name, screen);
            Assert.Contains($"Tournament name: [{mine.Name}]", app.Do($"tap {mine.Name}"));
            Assert.Contains("== Create tournament ==", app.Do("menu", "tap Create tournament"));
            Assert.Contains("Invitation code", app.Do("menu", "tap Join a challenge"));
            screen = app.Do("menu", "tap Home");
            Assert.Contains("== Home ==  (menu)\n", screen);
            Assert.Contains(theirs.Name, screen);
        }

        /// <summary>
        /// Answering No keeps the stored login. Yes clears email and password, so even a restart
        /// that keeps the login shows the login page.
        /// </summary>
        [Fact]
        public void LogoutAsksFirstAndForgetsTheLogin()
        {
            app.LogIn(app.NewUser());
            Assert.Contains("Do you want to log out?", app.Do("tap Menu", "tap Log out"));
            Assert.Contains("== Menu ==", app.Do("answer No"));
            Assert.Equal("secret123", Settings.Default.Password);

            Assert.Contains("[Log in]", app.Do("tap Log out", "answer Yes"));
            Assert.Equal(("", ""), (Settings.Default.Email, Settings.Default.Password));
            app.Start(keepLogin: true);
            Assert.Contains("[Log in]", app.Do(""));
        }

        /// <summary>
        /// A position is available throughout, so a missing Lat in the backend log can only come
        /// from switching off Save the position. The imperial toggle turns the weight field into
        /// lbs.
        /// </summary>
        [Fact]
        public void UnitAndPositionSettingsAreReadByTheCatchForm()
        {
            var email = app.NewUser();
            app.LogIn(email);
            AtPosition("59.3,18.1", () =>
            {
                Assert.Contains("Weight lbs: []", app.Do("tap Settings", "toggle Imperial units", "toggle Save the position", "back", "tap Add catch"));
                Assert.Contains("Your catch is saved", app.Do("pick Species Pike", "pick Connect with challenge My log", "type Weight lbs 3", "tap Save"));
                app.Do("answer OK");
            });
            Assert.DoesNotContain("\"Lat\"", app.Api(email, HttpMethod.Get, "api/v1/log/user"));
        }

        /// <summary>
        /// Toggling Hide closed tournaments, and hiding a row from its menu, both drop rows as soon
        /// as the home page returns. Show hidden tournaments brings the hidden open one back.
        /// </summary>
        [Fact]
        public void ListSettingsReloadTheHomeAtOnce()
        {
            var email = app.NewUser();
            var open = Tournament(email);
            var closed = Tournament(email);
            Close(email, closed);
            Assert.Contains(closed.Name, app.LogIn(email));

            var screen = app.Do("tap Settings", "toggle Hide closed tournaments", "back");
            Assert.DoesNotContain(closed.Name, screen);
            Assert.DoesNotContain(open.Name, app.Do(RowMenu(screen, open), "answer Hide"));
            Assert.Contains(open.Name, app.Do("tap Settings", "tap Show hidden tournaments", "back"));
        }

        /// <summary>
        /// Without a position no pressure is shown. With one, the page must show the pressure the
        /// backend's forecast gives for that point now.
        /// </summary>
        [Fact]
        public void ForecastShowsTheWeatherAtThePositionAndNoneWithout()
        {
            app.LogIn(app.NewUser());
            AtPosition(null, () => Assert.DoesNotContain("hPa", app.Do("tap Fishing forecast")));
            AtPosition("59.3,18.1", () =>
            {
                var pressure = backend::Backend.Weather.Forecast(59.3, 18.1, DateTime.UtcNow).Pressure;
                Assert.Contains($"{pressure} hPa", app.Do("back", "tap Fishing forecast"));
            });
        }

        /// <summary>
        /// The stored password no longer matches, so the next page that loads data must bring back
        /// the login page and clear CurrentUserId.
        /// </summary>
        [Fact]
        public void ExpiredLoginBringsTheLoginPageBack()
        {
            app.LogIn(app.NewUser());
            Settings.Default.Password = "changed-elsewhere";
            Assert.Contains("[Log in]", app.Do("tap Menu", "tap Edit tournament"));
            Assert.Null(Settings.Default.CurrentUserId);
        }

        /// <summary>
        /// Each case stores some mix of Facebook token, Apple refresh token, email and password,
        /// then restarts keeping the login. Facebook wins when both tokens are stored, and the
        /// Apple login shows the names sent with it. Email with password logs in as usual, and a
        /// password alone ends on the login page.
        /// </summary>
        [Theory]
        [InlineData("facebook", "Facebook User")]
        [InlineData("apple", "Ada Lind")]
        [InlineData("facebook apple", "Facebook User")]
        [InlineData("email password", "Pia Moe")]
        [InlineData("password", "[Log in]")]
        public void StartPicksThePageByTheStoredLogin(string stored, string shown)
        {
            var email = app.NewUser("Pia", "Moe");
            app.Start();
            // Token calls a login endpoint without a user and reads one field from the JSON
            // answer; each call uses a new random id.
            string Token(string path, string key) => (string)JObject.Parse(app.Api(null, HttpMethod.Get, path))[key];
            if (stored.Contains("facebook"))
                Settings.Default.LongLivedFacebookAccessToken = Token("api/v1/user/login?access_token=" + Guid.NewGuid(), "FacebookToken");
            if (stored.Contains("apple"))
                Settings.Default.AppleRefreshToken = Token($"api/v1/user/login/apple?identityCode={Guid.NewGuid()}&firstname=Ada&lastname=Lind", "AppleRefreshToken");
            if (stored.Contains("email")) Settings.Default.Email = email;
            if (stored.Contains("password")) Settings.Default.Password = "secret123";

            app.Start(keepLogin: true);
            Assert.True(app.Screen.WaitFor(shown, 5000), app.Screen.Render());
            // The home page must show exactly when the expected text is a name rather than the
            // login button.
            Assert.Equal(shown != "[Log in]", app.Screen.Render().Contains("== Home =="));
        }
    }
}
