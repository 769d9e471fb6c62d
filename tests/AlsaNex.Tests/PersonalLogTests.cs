/*
 * Covers the personal log page: its tabs, the feed with paging, pull refresh, photo popup, delete
 * and edit, and the map. Catches are seeded over the API, either with the CatchTests helpers or
 * with Perches. Each test then matches the screen text returned after its inputs.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using AlsaNex.Model.Contract;
using Xunit;

namespace AlsaNex.Tests
{
    /// <summary>The personal log: its tabs, the feed (paging, refresh, photo, delete, edit, add) and the map.</summary>
    [Collection("App")]
    public class PersonalLogTests
    {
        readonly AppFixture app;

        public PersonalLogTests(AppFixture app) => this.app = app;

        static readonly object Perch = new { Id = 2, Name = "Perch" };

        /// <summary>
        /// Posts one Perch for each number from from to to, both included, with weight 100 plus the
        /// number and note n plus the number. So 1 to 40 gives weights 101 to 140, and the notes
        /// later reveal the order on screen.
        /// </summary>
        void Perches(string email, int from, int to)
        {
            for (var i = from; i <= to; i++)
                app.Api(email, HttpMethod.Post, "api/v1/tournament/catch", new { FishType = Perch, WeightGrams = 100 + i, Note = "n" + i });
        }

        [Fact]
        public void OpenLogShowsFeedAndMapTabs()
        {
            app.LogIn(app.NewUser());
            var screen = app.Do("tap My log");
            Assert.Contains("== My log ==  (back)  (menu)\ntabs: *Latest* | Map\ntoolbar: [Add catch]", screen);
            Assert.Contains("No catches yet", screen);
        }

        [Fact]
        public void FeedShowsCatchOpensPhotoAndAddsFromToolbar()
        {
            var anna = app.NewUser();
            // With a null tournament the Catch helper posts to the untied catch endpoint. Grams
            // 1200 and no length make the row read Pike 1200 g.
            CatchTests.Catch(app, anna, null, grams: 1200, cm: null);
            app.LogIn(anna);
            var screen = app.Do("tap My log");
            Assert.Matches(@"Pike 1200 g\n  ""by the reeds""\n  -?\d*c, [\d.,]+ m/s \([\w-]+\), [\w -]+, \d+ hPa\n  \[image http", screen);
            // Group 1 is the photo address and group 2 the number to tap; the popup must show that
            // same address.
            var photo = Regex.Match(screen, @"\[image (http\S+) #(\d+)\]");
            Assert.Contains("-- popup --\n(image " + photo.Groups[1].Value + ")\n[Close]", app.Do("tap " + photo.Groups[2].Value));
            Assert.DoesNotContain("-- popup --", app.Do("tap Close"));

            Assert.Contains("Register catch", app.Do("tap Add catch"));
            app.Do("pick Species Pike", "pick Connect with challenge My log", "type Weight g 300", "tap Save", "answer OK");
            // The newer 300 g catch is listed before the older one, both on screen and in the API
            // log.
            Assert.Matches(@"Pike 300 g[\s\S]*Pike 1200 g", app.Do("back"));
            Assert.Equal(new int?[] { 300, 1200 }, CatchTests.Log(app, anna).Select(c => c.Catch.Weight));
        }

        /// <summary>
        /// All 40 rows appear just from opening the page, so the feed must keep loading pages until
        /// the end. After five more catches and a pull, the notes in screen order must run exactly
        /// from 45 down to 1, which rules out gaps and duplicates.
        /// </summary>
        [Fact]
        public void PagesRunToTheEndAndPullRefreshes()
        {
            var anna = app.NewUser();
            Perches(anna, 1, 40);
            app.LogIn(anna);
            var screen = app.Do("tap My log");
            Assert.Equal(40, Regex.Matches(screen, @"Perch \d+ g").Count);
            Assert.DoesNotContain("No catches yet", screen);

            Perches(anna, 41, 45);
            screen = app.Do("pull");
            var notes = Regex.Matches(screen, @"""n(\d+)""").Select(m => int.Parse(m.Groups[1].Value));
            Assert.Equal(Enumerable.Range(1, 45).Reverse(), notes);
        }

        /// <summary>
        /// Of a tournament catch and an untied Perch without a position, only the Perch gets a row
        /// menu, and it shows No weather data. Editing changes its species to Zander, and deleting
        /// it leaves just the tournament's Pike in the log.
        /// </summary>
        [Fact]
        public void OnlyOwnLogEntriesMayBeDeletedOrEdited()
        {
            var anna = app.NewUser();
            CatchTests.Catch(app, anna, CatchTests.Cup(app, anna, "Pike Cup", TournamentType.MaxLength));
            app.Api(anna, HttpMethod.Post, "api/v1/tournament/catch", new { FishType = Perch, WeightGrams = 250 });
            app.LogIn(anna);
            var screen = app.Do("tap My log");
            Assert.Contains("Perch 250 g\n  No weather data\n  menu: [Delete #1] [Edit #2]", screen);
            Assert.Single(Regex.Matches(screen, "menu:"));

            Assert.Contains("-- alert: Delete --\nAre you sure?", app.Do("tap Delete"));
            Assert.Contains("Perch 250 g", app.Do("answer Cancel"));
            screen = app.Do("tap Edit");
            Assert.Contains("Edit your catch\nSpecies: <Perch>", screen);
            Assert.Contains("Weight g: [250]", screen);
            Assert.Contains("Your catch is saved", app.Do("pick Species Zander", "tap Save"));
            Assert.Contains("Zander 250 g", app.Do("answer OK", "back"));

            app.Do("tap Delete", "answer OK");
            Assert.Equal(new[] { "Pike" }, CatchTests.Log(app, anna).Select(c => c.Catch.Fishtype.Name));
            // Render reads the current screen without sending any input.
            Assert.DoesNotContain("Zander", app.Screen.Render());
        }

        /// <summary>
        /// 1000 g is about 35.3 oz, shown as 2 lb 3 oz, and 50 cm is about 19.7 inch, shown as 20.
        /// </summary>
        [Fact]
        public void FeedShowsImperialUnits()
        {
            var anna = app.NewUser();
            CatchTests.Catch(app, anna, null, grams: 1000, cm: 50, position: false);
            app.LogIn(anna);
            Assert.Contains("Pike 2 lb 3 oz, 20 inch", app.Do("tap Settings", "toggle Imperial units", "back", "tap My log"));
        }

        /// <summary>
        /// Only the catch with a position becomes a pin. After the switch to satellite, a new
        /// ALSANEX_POSITION and tapping control 1 recentre the map on that position. The finally
        /// block removes the variable again.
        /// </summary>
        [Fact]
        public void MapShowsPinsSwitchesTypeAndFindsMyLocation()
        {
            var anna = app.NewUser();
            CatchTests.Catch(app, anna, null, grams: 1200);
            CatchTests.Catch(app, anna, null, position: false);
            app.LogIn(anna);
            var screen = app.Do("tap My log", "tab Map");
            Assert.Contains("map (Street, at 59.3,18.1)\n  pin: Anna Berg — Pike | 1200 g | Worm\nsegments: [Standard] [Satellite]", screen);
            Assert.Single(Regex.Matches(screen, "pin:"));
            Assert.Contains("map (Satellite, at 59.3,18.1)", app.Do("tap Satellite"));

            Environment.SetEnvironmentVariable("ALSANEX_POSITION", "60.5,17.2");
            try { Assert.Contains("map (Satellite, at 60.5,17.2)", app.Do("tap 1")); }
            finally { Environment.SetEnvironmentVariable("ALSANEX_POSITION", null); }
        }
    }
}
