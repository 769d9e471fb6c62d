/*
 * Drives the catch form, the catch detail and the tournament catch menu through the shared app
 * fixture. Each step goes to app.Do as text input, and the tests assert on the screen text it
 * returns. Cup, Catch and Log seed and read data straight through the backend API, and the
 * personal log and shell tests reuse them. xUnit builds a new instance per test, so the
 * constructor sets the photo and position before every test. Dispose then deletes both variables,
 * so nothing leaks into later classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using AlsaNex.Model.Contract;
using Newtonsoft.Json;
using Xunit;

namespace AlsaNex.Tests
{
    /// <summary>Catches: register (tournament tab, home), edit from the tournament menu, detail, photos.</summary>
    [Collection("App")]
    public class CatchTests : IDisposable
    {
        // A 4×3 PNG, as the camera or the gallery hands it over.
        internal static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR4nGP4z8AARww4OQD1MQv1NXv7ggAAAABJRU5ErkJggg==");

        readonly AppFixture app;

        public CatchTests(AppFixture app)
        {
            this.app = app;
            // The file sits in the fixture's data directory and is rewritten for each test with
            // the same bytes the Catch helper uploads.
            var photo = Path.Combine(app.DataDir, "catch.png");
            File.WriteAllBytes(photo, Png);
            Environment.SetEnvironmentVariable("ALSANEX_PHOTO", photo);
            Environment.SetEnvironmentVariable("ALSANEX_POSITION", "59.3,18.1");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ALSANEX_PHOTO", null);
            Environment.SetEnvironmentVariable("ALSANEX_POSITION", null);
        }

        /// <summary>A Pike tournament the members join; returns its id.</summary>
        internal static int Cup(AppFixture app, string admin, string name, TournamentType type, bool publicPositions = false, params string[] members)
        {
            // The create call answers with the invitation code as a JSON string, and each member
            // joins with it. The id is then found by name in the admin's list, so First throws if
            // the admin holds no tournament of that name; with a repeated name it takes the first
            // match.
            var code = JsonConvert.DeserializeObject<string>(app.Api(admin, HttpMethod.Post, "api/v1/tournament/create",
                new { Name = name, TournamentType = type, TournamentFishType = new { Id = 1, Name = "Pike" }, CatchLocationVisible = publicPositions }));
            foreach (var member in members) app.Api(member, HttpMethod.Get, "api/v2/tournament/join?invitationCode=" + code);
            return JsonConvert.DeserializeObject<List<Tournament>>(app.Api(admin, HttpMethod.Get, "api/v1/tournament/user")).First(t => t.Name == name).Id.Value;
        }

        /// <summary>A catch saved through the backend: Pike, 50 cm, Worm, a note, a photo and a position (weather).</summary>
        internal static void Catch(AppFixture app, string email, int? tournament, object fish = null, int? grams = null, int? cm = 50, bool position = true) =>
            app.Api(email, HttpMethod.Post, tournament == null ? "api/v1/tournament/catch" : $"api/v1/tournament/{tournament}/catch", new
            {
                FishType = fish ?? new { Id = 1, Name = "Pike" }, WeightGrams = grams, LengthCentimeters = cm, Bete = "Worm", Note = "by the reeds",
                Image = Png, ImageHeight = 3, ImageWidth = 4, HasValidPosition = position, Lat = 59.3, Long = 18.1
            });

        /// <summary>
        /// Reads every entry of the user's log; an entry saved without a tournament has a null
        /// TournamentId, as the imperial test checks.
        /// </summary>
        internal static List<CatchTournament> Log(AppFixture app, string email) =>
            JsonConvert.DeserializeObject<List<CatchTournament>>(app.Api(email, HttpMethod.Get, "api/v1/log/user"));

        /// <summary>
        /// Registering from inside a tournament preselects its species and challenge. Tap 2 is the
        /// only step that can attach the photo the saved entry must carry. The saved latitude 59.3
        /// comes from ALSANEX_POSITION.
        /// </summary>
        [Fact]
        public void RegisterFromTournamentTabShowsInLatestList()
        {
            var anna = app.NewUser();
            var cup = Cup(app, anna, "Pike Cup", TournamentType.MaxLength);
            app.LogIn(anna);
            var form = app.Do("tap Pike Cup", "tap Add catch");
            Assert.Contains("Species: <Pike>", form);
            Assert.Contains("Connect with challenge: <Pike Cup>", form);

            var screen = app.Do("type Length (cm) 50", "type Bait Worm", "type Note by the reeds", "tap 2", "tap Save");
            Assert.Contains("-- alert: Success --\nYour catch is saved", screen);
            // After OK the form is emptied for a new catch, while the bait field still suggests
            // the earlier Worm for the prefix wo.
            screen = app.Do("answer OK", "type Bait wo");
            Assert.Contains("Length (cm): []", screen);
            Assert.Contains("suggestions: Worm", screen);
            Assert.Contains("Pike 50 cm", app.Do("back"));

            var saved = Log(app, anna).Single();
            Assert.Equal((cup, 50, "Worm", "by the reeds", 59.3m), (saved.TournamentId, saved.Catch.Length, saved.Catch.Bait, saved.Catch.Note, saved.Catch.Lat));
            Assert.NotNull(saved.Catch.Image);
        }

        /// <summary>
        /// MaxCount needs neither measure, TotalLengthTop3 needs a length and MaxWeight needs a
        /// weight. The form keeps 900 g for the length check. It then clears the weight with an
        /// empty type step and enters 40 cm for the weight check. None of the three refused saves
        /// may reach the log.
        /// </summary>
        [Fact]
        public void TournamentChoiceAndItsRequiredMeasureAreChecked()
        {
            var anna = app.NewUser();
            Cup(app, anna, "Weight Cup", TournamentType.MaxWeight);
            Cup(app, anna, "Length Cup", TournamentType.TotalLengthTop3);
            var count = Cup(app, anna, "Count Cup", TournamentType.MaxCount);
            app.LogIn(anna);

            var screen = app.Do("tap Add catch", "pick Species Pike", "pick Connect with challenge Choose", "type Weight g 900", "tap Save");
            Assert.Matches(@"Connect with challenge: <Choose…>.*\n  ! \(marked in error\)", screen);
            Assert.Contains("This challenge needs a length", app.Do("pick Connect with challenge Length Cup", "tap Save"));
            screen = app.Do("pick Connect with challenge Weight Cup", "type Weight g", "type Length (cm) 40", "tap Save");
            Assert.Contains("This challenge needs a weight", screen);
            Assert.Empty(Log(app, anna));

            // The length is cleared too, so this entry carries no measure at all and is still
            // accepted for the count tournament.
            Assert.Contains("Your catch is saved", app.Do("pick Connect with challenge Count Cup", "type Length (cm)", "tap Save"));
            app.Do("answer OK");
            Assert.Equal(count, Log(app, anna).Single().TournamentId);
        }

        /// <summary>
        /// Imperial input is turned into metric before saving. 2 lb 4 oz is 36 oz, about 1020.6 g,
        /// stored as 1020; 12 inch is 30.48 cm, stored as 30. Picking My log leaves the tournament
        /// id null.
        /// </summary>
        [Fact]
        public void ImperialInputIsSavedInGramsAndCentimetres()
        {
            var anna = app.NewUser();
            app.LogIn(anna);
            var screen = app.Do("tap Settings", "toggle Imperial units", "back", "tap Add catch", "pick Connect with challenge My log",
                "type Weight lbs 2", "type Weight oz 4", "type Length (inch) 12", "tap Save");
            Assert.Contains("Your catch is saved", screen);
            app.Do("answer OK");
            var saved = Log(app, anna).Single();
            Assert.Equal((1020, 30, (int?)null), (saved.Catch.Weight, saved.Catch.Length, saved.TournamentId));
        }

        /// <summary>
        /// Tap 2 and tap 3 add two photos, and tapping 2 again hits the first photo and asks before
        /// deleting. After OK the saved catch has Image set and Image2 null, so the remaining photo
        /// moved up to the first slot.
        /// </summary>
        [Fact]
        public void DeletedFirstPhotoLeavesTheSecondInTheFirstSlot()
        {
            var anna = app.NewUser();
            app.LogIn(anna);
            var screen = app.Do("tap Add catch", "pick Connect with challenge My log", "tap 2", "tap 3", "tap 2");
            Assert.Contains("-- alert: Delete --\nAre you sure?", screen);
            Assert.Equal(2, Regex.Matches(app.Do("answer Cancel"), @"\[image photo #").Count);
            screen = app.Do("tap 2", "answer OK");
            Assert.Single(Regex.Matches(screen, @"\[image photo #"));

            app.Do("tap Save", "answer OK");
            var saved = Log(app, anna).Single().Catch;
            Assert.NotNull(saved.Image);
            Assert.Null(saved.Image2);
        }

        /// <summary>
        /// The edit form is filled from the stored catch, with the photo now loaded from an http
        /// address. Changing the length and note keeps that photo on save.
        /// </summary>
        [Fact]
        public void EditFromTournamentMenuShowsAndSavesTheCatch()
        {
            var anna = app.NewUser();
            Catch(app, anna, Cup(app, anna, "Pike Cup", TournamentType.MaxLength));
            app.LogIn(anna);
            var screen = app.Do("tap Pike Cup", "tap 1", "answer Edit");
            Assert.Contains("Edit your catch\nWeight g: []\nLength (cm): [50]\nBait: [Worm]\nNote: [by the reeds]", screen);
            Assert.Contains("[image http", screen);

            screen = app.Do("type Length (cm) 61", "type Note near the island", "tap Save");
            Assert.Contains("Your catch is saved", screen);
            Assert.Contains("Pike 61 cm", app.Do("answer OK", "back"));
            var saved = Log(app, anna).Single().Catch;
            Assert.Equal((61, "near the island", true), (saved.Length, saved.Note, saved.Image != null));
        }

        /// <summary>
        /// The weather line is matched by shape only: a whole temperature, a speed in m/s with a
        /// wind text, a description and a pressure in hPa. The map centres on the catch's own
        /// position, and the pin shows the catcher, species, length and bait.
        /// </summary>
        [Fact]
        public void CatchDetailShowsPhotoWeatherBaitNoteAndCentredPin()
        {
            var anna = app.NewUser();
            Catch(app, anna, Cup(app, anna, "Pike Cup", TournamentType.MaxLength));
            app.LogIn(anna);
            var screen = app.Do("tap Pike Cup", "tap 1", "answer Show details");
            Assert.Contains("== Pike 50 cm ==", screen);
            Assert.Matches(@"-?\d*c, [\d.,]+ m/s \([\w-]+\), [\w -]+, \d+ hPa\nBait\nWorm\nNote\nby the reeds\n\(image http", screen);
            Assert.Contains("map (Street, at 59.3,18.1)\n  pin: Anna Berg — Pike | 50 cm | Worm", screen);
        }

        /// <summary>
        /// Both tournaments get one catch by the same user at the same position and differ only in
        /// CatchLocationVisible. The lengths 40 and 45 tell the rows apart. The joined member sees
        /// the map only for the public one, while the hidden detail still shows its heading.
        /// </summary>
        [Fact]
        public void OthersSeeThePositionOnlyInPublicTournaments()
        {
            var (anna, bo) = (app.NewUser(), app.NewUser("Bo", "Ek"));
            Catch(app, anna, Cup(app, anna, "Open Cup", TournamentType.MaxLength, true, bo), cm: 40);
            Catch(app, anna, Cup(app, anna, "Closed Cup", TournamentType.MaxLength, false, bo), cm: 45);
            app.LogIn(bo);
            Assert.Contains("map (Street, at 59.3,18.1)", app.Do("tap Open Cup", "tap Pike 40 cm"));
            var hidden = app.Do("back", "back", "tap Closed Cup", "tap Pike 45 cm");
            Assert.Contains("== Pike 45 cm ==", hidden);
            Assert.DoesNotContain("map (", hidden);
        }
    }
}
