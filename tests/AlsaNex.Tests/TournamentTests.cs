/*
 * Tests tournament management through the app's screens: creating, joining, editing settings, the
 * home page's per-tournament menu and the information page. Data is seeded and checked through the
 * backend API via AppFixture, with the Tournament contract type serialized by Newtonsoft.Json.
 * Tests drive the app with text commands and read the rendered screen. Share, launcher and
 * clipboard actions are checked through app.Output. Each test makes its own users, so a user's
 * tournament list holds only that test's tournaments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using AlsaNex.Model.Contract;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace AlsaNex.Tests
{
    /// <summary>
    /// Tournaments: create, join, edit settings, the home page's tournament actions, the information page.
    /// </summary>
    [Collection("App")]
    public class TournamentTests
    {
        /// <summary>
        /// Start and end values that the create test picks in the form and other tests seed; they
        /// are compared against backend values.
        /// </summary>
        static readonly DateTime Start = new DateTime(2030, 5, 1, 7, 30, 0), End = new DateTime(2030, 5, 2, 18, 0, 0);
        readonly AppFixture app;

        public TournamentTests(AppFixture app) => this.app = app;

        /// <summary>
        /// Includes closed tournaments, so tests can see ones the app hides.
        /// </summary>
        List<Tournament> Tournaments(string email) =>
            JsonConvert.DeserializeObject<List<Tournament>>(app.Api(email, HttpMethod.Get, "api/v1/tournament/user?filteroutClosed=False"));

        // A tournament of Pike made on the backend by the user; its invitation code.
        string NewTournament(string email, string name, Action<Tournament> set = null)
        {
            // Defaults to heaviest-fish scoring, Pike and visible locations; set may override any
            // field before posting. Returns the invitation code the backend reports.
            var t = new Tournament { Name = name, TournamentType = TournamentType.MaxWeight, TournamentFishType = new FishType { Id = 1, Name = "Pike" }, CatchLocationVisible = true };
            set?.Invoke(t);
            return JsonConvert.DeserializeObject<string>(app.Api(email, HttpMethod.Post, "api/v1/tournament/create", t));
        }

        /// <summary>
        /// "C" plus ten hex digits from a new GUID, so custom codes don't clash between tests on
        /// the shared backend.
        /// </summary>
        static string UniqueCode() => "C" + Guid.NewGuid().ToString("N").Substring(0, 10);

        [Fact]
        public void CreateTournamentWithEveryFieldShowsItsCodeToShare()
        {
            var email = app.NewUser();
            var code = UniqueCode();
            app.LogIn(email);
            // Fills every field; the two toggles flip the form's defaults, so locations end up off
            // and locked ends up on.
            var screen = app.Do("tap Create tournament", "type Tournament name Pike Cup", "pick Scoring Longest fish", "pick Species Pike",
                "toggle Show catch locations", "toggle Locked", $"type Own invitation code (optional) {code}",
                "tap Start date", "pick date 2030-05-01", "tap Start time", "pick time 07:30",
                "tap End date", "pick date 2030-05-02", "tap End time", "pick time 18:00",
                "type Rules Only pike", "type Information Meet at the dock", "tap Save");
            Assert.Contains($"Tournament created\nInvitation code\n{code}\n[Share]", screen);

            // Share writes to app.Output a message with the sender's name, the tournament name and
            // the code.
            app.Do("tap Share");
            Assert.Contains($"[share] Invitation from Anna Berg: Anna Berg invites you to Pike Cup!  Join with this code:  {code}", app.Output);
            var t = Assert.Single(Tournaments(email));
            // "Longest fish" must be saved as MaxLength.
            Assert.Equal(("Pike Cup", TournamentType.MaxLength, "Pike", false, false, true, code),
                (t.Name, t.TournamentType, t.TournamentFishType.Name, t.IsMultipleSpecies, t.CatchLocationVisible, t.IsLocked, t.CustomInvitationCode));
            Assert.Equal((Start, End, "Only pike", "Meet at the dock"), (t.StartTime, t.EndTime, t.Rules, t.Information));
        }

        [Fact]
        public void CreateFormRefusesAMissingOrOverlongNameAndSavesMultipleSpecies()
        {
            var email = app.NewUser();
            app.LogIn(email);
            app.Do("tap Create tournament");
            // Reaches the create page through the flyout's navigation stack to set its scroll
            // position directly.
            var page = ((NavigationPage)((FlyoutPage)Application.Current.MainPage).Detail).CurrentPage;
            var scroll = page.FindByName<ScrollView>("TournamentScrollView");
            ((IScrollViewController)scroll).SetScrolledPosition(0, 500);

            // Saving with an empty name shows the error and scrolls back to the top so the error
            // is visible.
            var screen = app.Do("tap Save");
            Assert.Contains("Tournament name: []\n  ! Please enter a name", screen);
            Assert.Equal(0, scroll.ScrollY);
            Assert.Empty(Tournaments(email));

            // After "Zander Zone", a 28-character name is typed and must be refused, leaving the
            // field unchanged. Turning on multiple species disables the species picker.
            screen = app.Do("type Tournament name Zander Zone", "type Tournament name " + new string('x', 28), "toggle Multiple species");
            Assert.Contains("Tournament name: [Zander Zone]", screen);
            Assert.Contains("Species: <-> (disabled)", screen);
            Assert.Contains("Tournament created", app.Do("tap Save"));
            var t = Assert.Single(Tournaments(email));
            // Multiple species must be saved with the flag set and fish type Id 999.
            Assert.Equal(("Zander Zone", true, 999), (t.Name, t.IsMultipleSpecies, t.TournamentFishType.Id));
        }

        [Fact]
        public void CustomCodeInUseOrNoConnectionShowsTheMessageAndKeepsTheForm()
        {
            // Another user's tournament holds the code; it is typed below in lower case, so the
            // taken check must ignore case.
            var code = NewTournament(app.NewUser("Olle"), "Taken", t => t.CustomInvitationCode = UniqueCode());
            var email = app.NewUser();
            app.LogIn(email);
            var screen = app.Do("tap Create tournament", "type Tournament name Mine", $"type Own invitation code (optional) {code.ToLowerInvariant()}", "tap Save");
            Assert.Contains("-- alert: Failed --\nInvitation code already taken", screen);

            // After OK the form keeps its values and nothing is created.
            screen = app.Do("answer OK");
            Assert.Contains("Tournament name: [Mine]", screen);
            Assert.DoesNotContain("Tournament created", screen);
            Assert.Empty(Tournaments(email));

            // The empty type clears the code field, so this failure comes from the lost connection
            // rather than the taken code; the form survives that too.
            Assert.Contains("-- alert: Failed --\nConnection error", app.Offline("type Own invitation code (optional)", "tap Save"));
            Assert.Contains("Tournament name: [Mine]", app.Do("answer OK"));
        }

        [Fact]
        public void JoinWithCodeShowsTheTournamentOnTheHomePage()
        {
            // The code contains & and +, which must survive as a query parameter when joining.
            var code = NewTournament(app.NewUser("Olle"), "Perch Open", t => t.CustomInvitationCode = "Perch&Pike+" + UniqueCode());
            var email = app.NewUser();
            app.LogIn(email);
            var screen = app.Do("tap Join a challenge", $"type Invitation code {code}", "tap Join");
            Assert.Contains("-- alert: Success --\nYou have joined Perch Open", screen);

            screen = app.Do("answer OK");
            Assert.StartsWith("== Home ==", screen);
            Assert.Contains("- Perch Open\n  Pike\n  Heaviest fish", screen);
            // The owner and the joining user make two participants.
            Assert.Equal(2, Assert.Single(Tournaments(email)).NumberOfParticipants);
        }

        [Fact]
        public void JoinShowsMessagesForAnEmptyOrUnknownCode()
        {
            var email = app.NewUser();
            app.LogIn(email);
            // Both errors show under the field rather than as an alert.
            Assert.Contains("Invitation code: []\n  ! Enter an invitation code", app.Do("tap Join a challenge", "tap Join"));
            Assert.Contains("Invitation code: [NOSUCHCODE]\n  ! No challenge has this code", app.Do("type Invitation code NOSUCHCODE", "tap Join"));
            Assert.Empty(Tournaments(email));
        }

        [Fact]
        public void EditSettingsFromTheHomePageAndFromTheMenu()
        {
            var email = app.NewUser();
            var code = UniqueCode();
            NewTournament(email, "Bream Day", t =>
            {
                (t.CustomInvitationCode, t.StartTime, t.EndTime, t.Rules, t.Information) = (code, Start, End, "Barbless hooks", "Dock 4");
                (t.IsLocked, t.CatchLocationVisible) = (true, false);
            });
            app.LogIn(email);
            // "tap 1" opens the only tournament's menu on the home page; Edit must load every
            // seeded value into the form.
            var screen = app.Do("tap 1", "answer Edit");
            foreach (var shown in new[] { "== Edit tournament ==", "Tournament name: [Bream Day]", "Show catch locations: [off]", "Locked: [on]",
                         $"(optional): [{code}]", "Start time: [07:30]", "End time: [18:00]", "Rules: [Barbless hooks]", "Information: [Dock 4]" })
                Assert.Contains(shown, screen);

            // The end date changes but keeps its 18:00 time; Information is left alone and must
            // stay unchanged.
            screen = app.Do("type Tournament name Bream Night", "toggle Locked", "tap End date", "pick date 2030-06-01", "type Rules Any hooks", "tap Save");
            Assert.StartsWith("== Home ==", screen);
            Assert.Contains("- Bream Night", screen);
            var t = Tournaments(email).Single();
            Assert.Equal(("Bream Night", false, false, code), (t.Name, t.IsLocked, t.CatchLocationVisible, t.CustomInvitationCode));
            Assert.Equal((Start, new DateTime(2030, 6, 1, 18, 0, 0), "Any hooks", "Dock 4"), (t.StartTime, t.EndTime, t.Rules, t.Information));

            // Opened from the menu, the Edit tournament page lists tournaments, and saving returns
            // to that list, which has no Save button.
            screen = app.Do("menu", "tap Edit tournament", "tap Bream Night", "type Information Dock 5", "tap Save");
            Assert.Contains("== Edit tournament ==  (back)", screen);
            Assert.DoesNotContain("[Save]", screen);
            Assert.Equal("Dock 5", Tournaments(email).Single().Information);
        }

        [Fact]
        public void EditIsForTheAdminNeedsANameAndEndsWhenTheTournamentIsGone()
        {
            var owner = app.NewUser("Olle");
            var code = NewTournament(owner, "Carp Club");
            var member = app.NewUser();
            app.Api(member, HttpMethod.Get, "api/v2/tournament/join?invitationCode=" + code);
            app.LogIn(member);
            // A member's menu has no Edit or Delete, and the Edit tournament list leaves out
            // tournaments they don't run.
            Assert.Contains("-- choose: Carp Club --\nanswer: [Hide] [Share] [Cancel]", app.Do("tap 1"));
            Assert.DoesNotContain("Carp Club", app.Do("answer Cancel", "menu", "tap Edit tournament"));

            app.LogIn(owner);
            // Typing the name with no text clears it; the refused save leaves the backend name as
            // it was.
            var screen = app.Do("tap 1", "answer Edit", "type Tournament name", "tap Save");
            Assert.Contains("Tournament name: []\n  ! Please enter a name", screen);
            Assert.Equal("Carp Club", Tournaments(owner).Single().Name);

            app.Do("back", "menu", "tap Edit tournament");
            // Deleting through the API after the list is shown makes the tap fail; after OK the
            // list is empty.
            app.Api(owner, HttpMethod.Put, $"api/v1/tournament/{Tournaments(owner).Single().Id}/delete");
            Assert.Contains("-- alert: Oops --\nFailed", app.Do("tap Carp Club"));
            Assert.Equal("== Edit tournament ==  (back)  (menu)", app.Do("answer OK"));
        }

        [Fact]
        public void HomePageHidesSharesAndDeletesTournaments()
        {
            var email = app.NewUser();
            var code = NewTournament(email, "Roach Race");
            NewTournament(email, "Tench Trophy");
            app.LogIn(email);
            // Row 2 is Roach Race here, as the shared code in the output confirms.
            app.Do("tap 2", "answer Share");
            Assert.Contains($"invites you to Roach Race!  Join with this code:  {code}", app.Output);

            Assert.DoesNotContain("Roach Race", app.Do("tap 2", "answer Hide"));
            // Restarting with the login kept checks that a hidden tournament stays hidden across
            // launches.
            app.Start(keepLogin: true);
            Assert.DoesNotContain("Roach Race", app.Do(""));
            Assert.Contains("- Roach Race", app.Do("tap Settings", "tap Show hidden tournaments", "back"));

            // After showing hidden tournaments, row 1 is the other tournament. The owner's menu
            // offers Edit and Delete, and confirming the delete removes the tournament on the
            // backend too.
            Assert.Contains("answer: [Edit] [Hide] [Share] [Delete] [Cancel]", app.Do("tap 1"));
            var screen = app.Do("answer Delete", "answer Yes");
            Assert.DoesNotContain("Tench Trophy", screen);
            Assert.Equal("Roach Race", Tournaments(email).Single().Name);
        }

        [Fact]
        public void ClosedTournamentsAreLeftOutWhenTheSettingIsOn()
        {
            var email = app.NewUser();
            // An end time in the past makes this tournament closed.
            NewTournament(email, "Old Cup", t => t.EndTime = new DateTime(2020, 1, 1));
            NewTournament(email, "New Cup");
            app.LogIn(email);
            var screen = app.Do("tap Settings", "toggle Hide closed tournaments", "back");
            Assert.Contains("- New Cup", screen);
            Assert.DoesNotContain("Old Cup", screen);

            // The setting persists across a restart; turning it off shows the closed tournament
            // again.
            app.Start(keepLogin: true);
            Assert.DoesNotContain("Old Cup", app.Do(""));
            Assert.Contains("- Old Cup", app.Do("tap Settings", "toggle Hide closed tournaments", "back"));
        }

        [Fact]
        public void InformationPageShowsTextsDatesAndTheAdminLinks()
        {
            var email = app.NewUser();
            NewTournament(email, "Ide Open", t => (t.StartTime, t.EndTime, t.Rules, t.Information) = (Start, End, "No nets", "Boats at six"));
            app.LogIn(email);
            var screen = app.Do("tap Ide Open", "tap Information");
            foreach (var shown in new[] { "== Ide Open ==", "Admin information", "Start and end", "07:30", "18:00", "Information\nBoats at six", "Rules\nNo nets" })
                Assert.Contains(shown, screen);

            var t = Tournaments(email).Single();
            // Buttons 1, 4 and 5 are the admin links. Between them they must open the scoreboard
            // API URL in the launcher and copy the scoreboard page URL and the widget code, each
            // seen in app.Output.
            app.Do("tap 1", "tap 4", "tap 5");
            Assert.Contains($"[launcher] {t.ScoreBoardApiUrl}", app.Output);
            Assert.Contains($"[clipboard] {t.ScoreboardPageUrl}", app.Output);
            Assert.Contains($"[clipboard] {t.ScoreBoardWidgetCode}", app.Output);
        }

        [Fact]
        public void InformationPageForAParticipantLeavesOutTheAdminBlockAndEmptyParts()
        {
            var code = NewTournament(app.NewUser("Olle"), "Asp Cup");
            var email = app.NewUser();
            app.Api(email, HttpMethod.Get, "api/v2/tournament/join?invitationCode=" + code);
            app.LogIn(email);
            // The seeded tournament has no dates, rules or information, so a participant's page
            // must be exactly the header and the title.
            Assert.Equal("== Asp Cup ==  (back)  (menu)\nInformation", app.Do("tap Asp Cup", "tap Information"));
        }
    }
}
