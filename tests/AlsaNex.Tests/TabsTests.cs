/*
 * Drives one tournament's tabs end to end through AppFixture. Each test seeds users, a tournament
 * and catches through the backend API, then logs into the app and steps through it with text
 * commands. It checks the rendered screen text, and sometimes re-reads the backend to confirm a
 * change. Helpers build API bodies, open the tournament named "Lake Cup" and cut the rendered text
 * into rows and button numbers. The checks rely on the "- " row prefix, the "#n]" button markers
 * and the "answer:" line of choice sheets, so a change to that render format affects every test
 * here.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using AlsaNex.Model.Contract;
using AlsaNex.ViewModel.Tournament;
using Xamarin.Forms;
using Xunit;

namespace AlsaNex.Tests
{
    /// <summary>A tournament's tabs: latest catches, standings and a participant's page, map, stats.</summary>
    [Collection("App")]
    public class TabsTests
    {
        readonly AppFixture app;
        /// <summary>
        /// Emails of three users made per test instance. xUnit builds a new instance for each test,
        /// so every test gets fresh accounts and the creator's list holds only this test's
        /// tournaments.
        /// </summary>
        readonly string anna, bo, cai;

        public TabsTests(AppFixture app)
        {
            this.app = app;
            (anna, bo, cai) = (app.NewUser("Anna", "Berg"), app.NewUser("Bo", "Ek"), app.NewUser("Cai", "Lund"));
        }

        /// <summary>
        /// Request body for both create and update. Id stays null on create, while update passes
        /// the tournament's id, plus closed to close it. The species is always Id 1 named Pike,
        /// matching the catches that Catch posts.
        /// </summary>
        object Fields(TournamentType type, bool publicPositions, bool locked, int? id = null, bool closed = false, string name = "Lake Cup") => new
        {
            Id = id, Name = name, TournamentType = type, TournamentFishType = new { Id = 1, Name = "Pike" },
            CatchLocationVisible = publicPositions, IsLocked = locked, IsClosed = closed
        };

        // Anna's tournament of Pike, joined by Bo and Cai.
        int Tournament(TournamentType type = TournamentType.MaxWeight, bool publicPositions = true, bool locked = false)
        {
            // The create endpoint returns the invitation code as a JSON string, which both members
            // then use to join.
            var code = JsonSerializer.Deserialize<string>(app.Api(anna, HttpMethod.Post, "api/v1/tournament/create", Fields(type, publicPositions, locked)));
            foreach (var member in new[] { bo, cai }) app.Api(member, HttpMethod.Get, "api/v2/tournament/join?invitationCode=" + code);
            // Reads the creator's list with closed tournaments included and returns the Id of its
            // first entry.
            return JsonDocument.Parse(app.Api(anna, HttpMethod.Get, "api/v1/tournament/user?filteroutClosed=False")).RootElement[0].GetProperty("Id").GetInt32();
        }

        /// <summary>
        /// Weight and length are nullable, so length-only tournaments can post catches with no
        /// weight. HasValidPosition is true only when coordinates are given, and a photo is a short
        /// fixed byte array sent with fixed 800 by 600 dimensions.
        /// </summary>
        void Catch(string user, int tournament, int? weight, int? length = null, double[] at = null, bool photo = false) =>
            app.Api(user, HttpMethod.Post, $"api/v1/tournament/{tournament}/catch", new
            {
                FishType = new { Id = 1, Name = "Pike" }, WeightGrams = weight, LengthCentimeters = length,
                Lat = at?[0], Long = at?[1], HasValidPosition = at != null,
                Image = photo ? new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 1, 2 } : null, ImageWidth = 800, ImageHeight = 600
            });

        /// <summary>
        /// Read as the creator with a page size of 100, which covers the largest count seeded here
        /// (40).
        /// </summary>
        JsonElement Catches(int tournament) =>
            JsonDocument.Parse(app.Api(anna, HttpMethod.Get, $"api/v1/tournament/{tournament}/catches?page=1&pageSize=100")).RootElement;

        /// <summary>
        /// Returns the tournament's first screen, or the screen after switching to the named tab.
        /// </summary>
        string Open(string user, string tab = null)
        {
            app.LogIn(user);
            var screen = app.Do("tap Lake Cup");
            return tab == null ? screen : app.Do("tab " + tab);
        }

        // The rows of the list on screen, and the numbers of a row's unnamed buttons (menu first, like last).
        static string[] Chunks(string screen) => Regex.Split(screen, "\n(?=- )").Skip(1).ToArray();
        /// <summary>
        /// Chunks splits at each newline followed by "- ", where the lookahead keeps the dash in
        /// the row, and drops the text before the first row. First throws if no row contains the
        /// text, so a missing row fails the test at that point.
        /// </summary>
        static string Row(string screen, string text) => Chunks(screen).First(r => r.Contains(text));
        /// <summary>
        /// Button markers look like "#12]"; only the digits are kept, in screen order.
        /// </summary>
        static string[] Numbers(string row) => Regex.Matches(row, @"#(\d+)\]").Select(m => m.Groups[1].Value).ToArray();
        /// <summary>
        /// Flattens a row into one line: it drops the "- " prefix, trims each line and leaves out
        /// blank, image and button lines, so a standings row reads like "#1 DAN ASK Pike : 3000 g".
        /// </summary>
        static string[] Rows(string screen) => Chunks(screen).Select(r => string.Join(" ", r.Substring(2).Split('\n')
            .Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("(image") && !l.StartsWith("[")))).ToArray();

        /// <summary>
        /// Finds the last TabbedPage under the main page, then the first T inside its current tab,
        /// so a test can read a tab's binding context directly.
        /// </summary>
        static T OnTab<T>() => AppFixture.Tree(AppFixture.Tree(Application.Current.MainPage).OfType<TabbedPage>().Last().CurrentPage).OfType<T>().First();

        /// <summary>
        /// Taps the first numbered button of the row holding the text, which opens that row's menu,
        /// and returns the screen with the sheet.
        /// </summary>
        string Menu(string screen, string rowText) => app.Do("tap " + Numbers(Row(screen, rowText))[0]);

        [Theory]
        [InlineData(25)]
        [InlineData(40)]
        public void LatestPagesThroughEveryCatchOnce(int count)
        {
            var id = Tournament();
            for (int i = 0; i < count; i++) Catch(bo, id, 100 + i);
            var rows = Rows(Open(anna));
            // Both counts matter: a list of the right length could still repeat one catch and skip
            // another.
            Assert.Equal(count, rows.Length);
            Assert.Equal(count, rows.Distinct().Count());
            // The first catch posted, 100 g, must be the bottom row.
            Assert.Contains("Pike 100 g", rows.Last());
            Assert.DoesNotContain("No catches yet", app.Screen.Render());
        }

        [Fact]
        public void PullToRefreshMarksEveryNewCatch()
        {
            var id = Tournament();
            Catch(bo, id, 1000);
            Open(anna);
            // These two are posted after the list was loaded, so only they count as new at the
            // next pull.
            Catch(bo, id, 1100);
            Catch(cai, id, 1200);
            var screen = app.Do("pull");
            Assert.Contains("(New)", Row(screen, "Pike 1200 g"));
            Assert.Contains("(New)", Row(screen, "Pike 1100 g"));
            Assert.DoesNotContain("(New)", Row(screen, "Pike 1000 g"));

            // After 21 more catches and a pull, the first of them is still marked, while 1200 g,
            // new at the previous pull, has lost its mark.
            for (int i = 0; i < 21; i++) Catch(bo, id, 2000 + i);
            screen = app.Do("pull");
            Assert.Contains("(New)", Row(screen, "Pike 2000 g"));
            Assert.DoesNotContain("(New)", Row(screen, "Pike 1200 g"));
        }

        [Fact]
        public void LatestAndStandingsShowACatcherWhoJoinedAfterTheTournamentOpened()
        {
            var id = Tournament();
            // This list call omits filteroutClosed; element 0 is the only tournament this fresh
            // creator has.
            var code = JsonDocument.Parse(app.Api(anna, HttpMethod.Get, "api/v1/tournament/user")).RootElement[0].GetProperty("InvitationCode").GetString();
            Catch(bo, id, 1000);
            Open(anna);
            // A fourth user joins only after the creator's page is open, so both pull and the
            // standings tab must pick up a participant the loaded page did not know.
            var dan = app.NewUser("Dan", "Ask");
            app.Api(dan, HttpMethod.Get, "api/v2/tournament/join?invitationCode=" + code);
            Catch(dan, id, 3000);
            Assert.Contains("Pike 3000 g", app.Do("pull"));
            Assert.Equal("#1 DAN ASK Pike : 3000 g", Rows(app.Do("tab Standings"))[0]);
        }

        [Fact]
        public void LatestShowsEmptyAndLockedStates()
        {
            var id = Tournament(locked: true);
            // With no catches, the creator sees the empty-state text.
            Assert.Contains("No catches yet", Open(anna));
            Catch(bo, id, 1000);
            // A member of a locked tournament sees neither the catch nor the empty text, while the
            // creator still sees the catch.
            var screen = Open(cai);
            Assert.DoesNotContain("Pike 1000 g", screen);
            Assert.DoesNotContain("No catches yet", screen);
            Assert.Contains("Pike 1000 g", Open(anna));
        }

        [Fact]
        public void LikeCountsOnceAndNotOnOwnCatch()
        {
            var id = Tournament();
            Catch(bo, id, 1000);
            Catch(anna, id, 2000);
            var screen = Open(anna);
            // The like button is the last numbered button of a row; the first one is the menu.
            var like = Numbers(Row(screen, "Pike 1000 g")).Last();
            var own = Numbers(Row(screen, "Pike 2000 g")).Last();
            // Two taps on the same like and one tap on the creator's own catch must leave a single
            // like in total.
            screen = app.Do("tap " + like, "tap " + like, "tap " + own);
            Assert.Contains("\n  1", Row(screen, "Pike 1000 g"));
            Assert.DoesNotContain("\n  1", Row(screen, "Pike 2000 g"));
            // After reversing the API list, the first entry must have one like and the second
            // none.
            Assert.Equal("1 0", string.Join(" ", Catches(id).EnumerateArray().Reverse().Select(c => c.GetProperty("Likes").GetArrayLength())));
        }

        [Fact]
        public void AdminDisqualifiesApprovesAndDeletesWithQuestion()
        {
            var id = Tournament();
            Catch(bo, id, 1000);
            var screen = Open(anna);
            Menu(screen, "Pike 1000 g");
            screen = app.Do("answer Disqualify catch");
            Assert.Contains("Disqualified", Row(screen, "Pike 1000 g"));
            Assert.True(Catches(id)[0].GetProperty("Disqualified").GetBoolean());
            Menu(screen, "Pike 1000 g");
            screen = app.Do("answer Approve catch");
            Assert.DoesNotContain("Disqualified", Row(screen, "Pike 1000 g"));
            Assert.False(Catches(id)[0].GetProperty("Disqualified").GetBoolean());
            Menu(screen, "Pike 1000 g");
            // Delete first asks for confirmation, and Cancel must keep the catch.
            Assert.Contains("Are you sure?", app.Do("answer Delete"));
            Assert.Contains("Pike 1000 g", app.Do("answer Cancel"));
            Menu(screen, "Pike 1000 g");
            // OK confirms the delete, leaving the empty state on screen and no catches on the
            // backend.
            screen = app.Do("answer Delete", "answer OK");
            Assert.Contains("No catches yet", screen);
            Assert.Equal(0, Catches(id).GetArrayLength());
        }

        [Fact]
        public void ItemMenuChoicesFollowOwnerAdminAndOpenTournament()
        {
            var id = Tournament();
            Catch(bo, id, 1000);
            Catch(cai, id, 1100);
            var screen = Open(bo);
            // A member sees only one numbered button on another member's catch, so that catch has
            // no menu.
            Assert.Single(Numbers(Row(screen, "Pike 1100 g")));
            Assert.Equal("[Show details] [Edit] [Delete] [Cancel]", Choices(screen));
            // Closing the tournament through update trims the owner's choices to Show details,
            // while the admin keeps Edit, Disqualify and Delete.
            app.Api(anna, HttpMethod.Put, "api/v1/tournament/update", Fields(TournamentType.MaxWeight, true, false, id, closed: true));
            Assert.Equal("[Show details] [Cancel]", Choices(Open(bo)));
            Assert.Equal("[Show details] [Edit] [Disqualify catch] [Delete] [Cancel]", Choices(Open(anna)));
        }

        // The menu's choices for Bo's catch; the sheet is then closed (an open one would keep the test from ending).
        string Choices(string screen)
        {
            // Opens the menu on the 1000 g catch and keeps everything after "answer: " on that
            // screen.
            var choices = Regex.Match(Menu(screen, "Pike 1000 g"), "answer: (.*)").Groups[1].Value;
            app.Do("back");
            return choices;
        }

        [Fact]
        public void MenuAnswersForTheTournamentOpenedLast()
        {
            // The first tournament is renamed so the two can be told apart on the home page, and
            // it gets a 70 cm catch.
            var earlier = Tournament(TournamentType.MaxLength);
            app.Api(anna, HttpMethod.Put, "api/v1/tournament/update", Fields(TournamentType.MaxLength, true, false, earlier, name: "Pond Cup"));
            Catch(bo, earlier, null, 70);
            Catch(bo, Tournament(), 1000);
            app.LogIn(anna);
            // The other tournament is visited first, so the menu must act on the one shown last:
            // Edit must show its 1000 g weight.
            var screen = app.Do("tap Pond Cup", "back", "tap Lake Cup");
            Assert.Contains("answer: [Show details] [Edit] [Disqualify catch] [Delete] [Cancel]", Menu(screen, "Pike 1000 g"));
            Assert.Contains("Weight g: [1000]", app.Do("answer Edit"));
        }

        [Fact]
        public void PhotoOpensInPopupAndCloses()
        {
            var id = Tournament();
            Catch(bo, id, 1000, photo: true);
            Open(anna);
            // Taps the image line by its file ending.
            var screen = app.Do("tap .png");
            // The popup shows the image from the server's images path and a Close button.
            Assert.Matches(@"-- popup --\n\(image http://.*/images/\w+\.png\)\n\[Close\]", screen);
            Assert.DoesNotContain("-- popup --", app.Do("tap Close"));
        }

        [Fact]
        public void StandingsOpenAParticipantsTopCatches()
        {
            var id = Tournament();
            Catch(anna, id, 3000);
            Catch(bo, id, 2400);
            Catch(bo, id, 2500);
            Open(anna, "Standings");
            var medals = OnTab<ContentPage>().BindingContext as StandingsViewModel;
            // 3000 g takes gold and 2500 g silver; the third participant, with no catch, gets no
            // medal.
            Assert.Equal("gold silver -", string.Join(" ", medals.ResultList.Select(r => r.ShowGold ? "gold" : r.ShowSilver ? "silver" : r.ShowBronze ? "bronze" : "-")));
            var screen = app.Do("tap BO EK");
            // Bo's result page shows place #2 and the gap to the leader, 2500 - 3000 = -500 g.
            Assert.Matches(@"RESULT\n\(image .*\)\nBO EK\n#2\n\(3\)\n2500 g\n-500 g\nTOP CATCHES", screen);
            // Top catches are listed heaviest first; the trailing minutes since each catch are
            // stripped because they depend on when the test runs.
            Assert.Equal(new[] { "Pike 2500 g", "Pike 2400 g" }, Rows(screen).Select(r => Regex.Replace(r, " \\d+ min\\.$", "")));
            screen = app.Do("back");
            Menu(screen, "CAI LUND");
            // The row menu's "Show result" opens the same page; a participant with no catches
            // shows "-" for the place.
            Assert.Matches(@"RESULT\n\(image .*\)\nCAI LUND\n-\nTOP CATCHES\nNo catches yet", app.Do("answer Show result"));
        }

        [Theory]
        [InlineData(TournamentType.MaxWeight, "#1 ANNA BERG Pike : 3000 g", "#2 BO EK Pike : 2500 g -500 g")]
        [InlineData(TournamentType.MaxLength, "#1 ANNA BERG Pike : 90 cm", "#2 BO EK Pike : 70 cm -20 cm")]
        [InlineData(TournamentType.TotalWeightTop3, "#1 BO EK Pike : 5000 g(total) 2500 g | 2400 g  | 100 g", "#2 ANNA BERG Pike : 4000 g(total) -1000 g 3000 g | 1000 g  | -")]
        [InlineData(TournamentType.MaxCount, "#1 BO EK Pike : 3 pcs", "#2 ANNA BERG Pike : 2 pcs -1 pcs")]
        public void StandingsRankByTheTournamentType(TournamentType type, string first, string second)
        {
            // The first user holds (3000 g, 50 cm) and (1000 g, 90 cm); the second holds 2500/70,
            // 2400/60 and 100/10. Max weight compares 3000 with 2500 (-500), and max length 90
            // with 70 (-20). Top-3 total compares 2500+2400+100=5000 with 3000+1000=4000 (-1000,
            // with the empty third slot shown as "-"), and count compares 3 with 2 (-1). The third
            // user, with no catches, ranks as "# -".
            var id = Tournament(type);
            Catch(anna, id, 3000, 50);
            Catch(anna, id, 1000, 90);
            Catch(bo, id, 2500, 70);
            Catch(bo, id, 2400, 60);
            Catch(bo, id, 100, 10);
            Assert.Equal(new[] { first, second, "# - CAI LUND -" }, Rows(Open(anna, "Standings")));
        }

        [Fact]
        public void MapShowsPinsFiltersSwitchesTypeAndFindsMe()
        {
            var id = Tournament();
            Catch(anna, id, 2000, at: new[] { 59.3, 18.0 });
            Catch(bo, id, 3000, at: new[] { 59.4, 18.1 });
            // A catch without a position gets no pin.
            Catch(bo, id, 500);
            var screen = Open(anna, "Map");
            Assert.Contains("pin: Bo Ek — Pike | 3000 g\n  pin: Anna Berg — Pike | 2000 g\n", screen);
            Assert.DoesNotContain("| 500 g", screen);
            // The slider keeps pins of 2500 g or more, which hides the 2000 g pin.
            screen = app.Do("type slider 2500");
            Assert.Contains("Show catches from 2500 g", screen);
            Assert.DoesNotContain("pin: Anna Berg", screen);
            Assert.Contains("pin: Bo Ek", screen);
            Assert.Contains("map (Satellite", app.Do("tap Satellite"));
            // Sets ALSANEX_POSITION before tapping button 1 and expects the map to report that
            // position. The finally block clears it so later tests in the shared collection don't
            // see it.
            Environment.SetEnvironmentVariable("ALSANEX_POSITION", "60.5,17.25");
            try { Assert.Contains("map (Satellite, at 60.5,17.25)", app.Do("tap 1")); }
            finally { Environment.SetEnvironmentVariable("ALSANEX_POSITION", null); }
        }

        [Fact]
        public void PrivatePositionsShowOnlyOwnPinsFilteredByLength()
        {
            var id = Tournament(TournamentType.MaxLength, publicPositions: false);
            Catch(anna, id, null, 90, new[] { 59.3, 18.0 });
            Catch(bo, id, null, 50, new[] { 59.4, 18.1 });
            Catch(bo, id, null, 80, new[] { 59.5, 18.2 });
            // The second user sees both of their own pins but not the first user's 90 cm one.
            var screen = Open(bo, "Map");
            Assert.Contains("pin: Bo Ek — Pike | 80 cm\n  pin: Bo Ek — Pike | 50 cm\n", screen);
            Assert.DoesNotContain("90 cm", screen);
            // Setting the length slider to 60 drops the 50 cm pin.
            screen = app.Do("type slider 60");
            Assert.Contains("pin: Bo Ek — Pike | 80 cm", screen);
            Assert.DoesNotContain("50 cm", screen);
        }

        [Theory]
        [InlineData(TournamentType.MaxWeight, "Average weight\nchart: Anna B 2000 g, Bo E 2500 g")]
        [InlineData(TournamentType.MaxLength, "Average length\nchart: Anna Berg 70 cm, Bo Ek 60 cm")]
        public void StatsChartCountAndAveragePerParticipant(TournamentType type, string average)
        {
            var id = Tournament(type);
            // The first user averages (3000+1000)/2 = 2000 g or (90+50)/2 = 70 cm, and the second
            // 2500 g or 60 cm; the catch counts are 2 and 1.
            Catch(anna, id, 3000, 90);
            Catch(anna, id, 1000, 50);
            Catch(bo, id, 2500, 60);
            var screen = Open(anna, "Statistics");
            Assert.Contains("Number of fish\nchart: Anna B 2, Bo E 1", screen);
            Assert.Contains(average, screen);
        }
    }
}
