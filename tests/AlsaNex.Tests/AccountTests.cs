/*
 * UI tests drive the app through typed input lines on the shared fixture's text screen and check
 * the rendered text. They then confirm the result on the backend: through the two User overloads,
 * Settings.Default or image downloads. The shared "App" collection runs these tests one after
 * another with one fixture, so app and Forms state carry from test to test. Each test resets it
 * with Start or LogIn. Tests that change ALSANEX_PLATFORM or ALSANEX_PHOTO depend on Dispose to
 * put back the values captured when the instance was built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using AlsaNex.Common;
using AlsaNex.Common.CustomControls;
using AlsaNex.Model.Contract;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace AlsaNex.Tests
{
    /// <summary>
    /// The account jobs from the login page: password recovery, sign-up, Facebook, Sign in with Apple, edit profile.
    /// </summary>
    [Collection("App")]
    public class AccountTests : IDisposable
    {
        /// <summary>
        /// The file a test writes to disk as the chosen profile photo; the edit-profile test
        /// compares the backend's stored image with it byte for byte.
        /// </summary>
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");
        /// <summary>
        /// Captured before any test changes them. Either may be null, and setting an environment
        /// variable to null removes it, so Dispose also restores an unset variable.
        /// </summary>
        readonly string platform = Environment.GetEnvironmentVariable("ALSANEX_PLATFORM"), photo = Environment.GetEnvironmentVariable("ALSANEX_PHOTO");
        readonly AppFixture app;

        /// <summary>
        /// xUnit passes the one fixture shared by the collection and builds a new instance of this
        /// class for each test.
        /// </summary>
        public AccountTests(AppFixture app) => this.app = app;

        /// <summary>
        /// Runs after each test, so a platform or photo set by one test never reaches the next.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ALSANEX_PLATFORM", platform);
            Environment.SetEnvironmentVariable("ALSANEX_PHOTO", photo);
        }

        // The user as the backend knows the Facebook or Apple token; null when it refuses it.
        Catcher User(string token, string provider)
        {
            // Builds a fresh client per call and blocks on .Result. A refused token gives null
            // rather than an exception, unlike User(email), whose Api call throws
            // HttpRequestException on a failure status.
            using var http = new HttpClient { BaseAddress = new Uri(app.BackendUri) };
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // Tells the backend which provider the bearer token comes from.
            http.DefaultRequestHeaders.Add("X-authprovider", provider);
            var response = http.GetAsync("api/v1/user/info").Result;
            return response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<Catcher>(response.Content.ReadAsStringAsync().Result) : null;
        }

        // The user as the backend knows the email with password secret123; throws when it refuses it.
        Catcher User(string email) => JsonConvert.DeserializeObject<Catcher>(app.Api(email, HttpMethod.Get, "api/v1/user/info"));

        /// <summary>
        /// Downloads a stored image from the backend's images path. GetByteArrayAsync throws if the
        /// file is not served.
        /// </summary>
        byte[] Image(string name)
        {
            using var http = new HttpClient();
            return http.GetByteArrayAsync(app.BackendUri + "images/" + name).Result;
        }

        /// <summary>
        /// Starts logged out and leaves the app on the recovery-code page for this email.
        /// </summary>
        void OpenCodePage(string email)
        {
            app.Start();
            app.Do("tap Forgot password?", $"type Email {email}", "tap Next");
        }

        /// <summary>
        /// The first "tap Sign up" opens the sign-up page from the login page and the last submits
        /// it. Both passwords match and meet the length rule, so only the backend can refuse the
        /// form.
        /// </summary>
        static string[] SignUpForm(string email) => new[]
        {
            "tap Sign up", "type First name Nils", "type Last name Holm", $"type Email {email}", "type Password secret123",
            "type Repeat password secret123", "tap Sign up"
        };

        // A start keeping the login refreshes the user from the backend with the stored token.
        void AssertNextStartRefreshes(string name)
        {
            // A stale name in Settings means the later check can pass only if the start fetched
            // the user again.
            Settings.Default.CurrentUserName = "Stale";
            // keepLogin leaves properties.json in place, so the stored token or credentials are
            // used at start.
            app.Start(keepLogin: true);
            // The refresh runs asynchronously, so this waits for the name to reach the screen
            // before the home page is checked.
            Assert.True(app.Screen.WaitFor(name, 5000));
            // An empty input line reads the current screen.
            Assert.Contains("== Home ==", app.Do(""));
            Assert.Equal(name, Settings.Default.CurrentUserName);
        }

        /// <summary>
        /// Pre-order walk over logical children, the parent before its descendants, used to find
        /// controls that the text screen does not show.
        /// </summary>
        static IEnumerable<Element> All(Element e) => ((IElementController)e).LogicalChildren.SelectMany(All).Prepend(e);

        [Fact]
        public void EmailPageShowsItsErrorElseMovesOnToTheCodePage()
        {
            var email = app.NewUser();
            app.Start();
            // "anna@" has no domain, so the page stays and shows the validation message.
            Assert.Contains("! Email is invalid.", app.Do("tap Forgot password?", "type Email anna@", "tap Next"));
            Assert.Contains("Enter recovery code", app.Do($"type Email {email}", "tap Next"));
            // The backend prints the code to the captured console; a match for this email proves a
            // code was issued.
            Assert.NotEmpty(app.RecoveryCode(email));
        }

        [Fact]
        public void CodePageWantsACodeOfDigits()
        {
            OpenCodePage(app.NewUser());
            Assert.Contains("! Please enter a recovery code.", app.Do("tap Next"));
            // After "12ab" is typed the field still shows 12, so the letters do not get in.
            Assert.Contains("Recovery code: [12]", app.Do("type Recovery code 12", "type Recovery code 12ab"));
        }

        [Fact]
        public void NewPasswordPageShowsEachPasswordMessage()
        {
            var email = app.NewUser();
            OpenCodePage(email);
            app.Do($"type Recovery code {app.RecoveryCode(email)}", "tap Next");
            // Only one of the two password fields is filled.
            Assert.Contains("! All fields are required", app.Do("type Password newsecret1", "tap Next"));
            Assert.Contains("! The password is not valid.", app.Do("type Password short", "type Repeat password short", "tap Next"));
            // Repeat password still holds "short" from the previous line, so the pair differs. The
            // page stays open and the account keeps secret123, which the User call below relies
            // on.
            var screen = app.Do("type Password newsecret1", "tap Next");
            Assert.Contains("! The password and repeated password is not equal", screen);
            Assert.Contains("Account recovery", screen);
            Assert.Equal("Anna Berg", User(email).Nickname);
        }

        [Fact]
        public void ForgotPasswordRefusesAWrongCodeThenTheNewPasswordLogsIn()
        {
            // NewUser lowercases the address but keeps the '+', so the recovery flow is checked
            // with a plus sign in the email.
            var email = app.NewUser("Anna+Lake");
            OpenCodePage(email);
            Assert.Contains("! The Recoverycode is not valid.", app.Do("type Recovery code 99", "tap Next"));
            var screen = app.Do($"type Recovery code {app.RecoveryCode(email)}", "tap Next", "type Password newsecret1",
                "type Repeat password newsecret1", "tap Next");
            Assert.Contains("-- alert: Success --\nYour password has been updated", screen);
            Assert.Contains("[Forgot password?]", screen);
            Assert.Contains("== Home ==", app.Do("answer OK", $"type Email {email}", "type Password newsecret1", "tap Log in"));
            // The old password secret123 is now refused, so Api throws.
            Assert.Throws<HttpRequestException>(() => User(email));
        }

        [Fact]
        public void SignUpOpensHomeWithTheOnboardingOnce()
        {
            // A Guid makes the address new on every run, so sign-up cannot hit an existing
            // account.
            var email = $"nils.{Guid.NewGuid():N}@lake.example";
            app.Start();
            Assert.Contains("[Got it]", app.Do(SignUpForm(email)));
            var screen = app.Do("tap Got it");
            Assert.Contains("== Home ==", screen);
            Assert.Contains("Nils Holm", screen);
            Assert.DoesNotContain("Got it", screen);
            Assert.Equal("Nils Holm", User(email).Nickname);
            // A start that keeps the login must skip onboarding this time.
            app.Start(keepLogin: true);
            screen = app.Do("");
            Assert.Contains("== Home ==", screen);
            Assert.DoesNotContain("Got it", screen);
        }

        [Fact]
        public void SignUpShowsEachValidationMessageAndMakesNoAccount()
        {
            var email = $"nils.{Guid.NewGuid():N}@lake.example";
            app.Start();
            // The first tap opens the sign-up page and the second submits it empty.
            Assert.Contains("First name is missing", app.Do("tap Sign up", "tap Sign up"));
            Assert.Contains("Last name is missing", app.Do("type First name Nils", "tap Sign up"));
            Assert.Contains("Please enter a valid email", app.Do("type Last name Holm", "type Email nils@", "tap Sign up"));
            // Each line clears the previous error and brings up the next one, so every message is
            // seen in turn.
            Assert.Contains("Password: at least 8 characters", app.Do($"type Email {email}", "type Password short", "tap Sign up"));
            var screen = app.Do("type Password secret123", "type Repeat password secret12", "tap Sign up");
            Assert.Contains("The passwords are not equal", screen);
            Assert.Contains("== Sign up ==", screen);
            // No account was made, so Basic auth with the email fails.
            Assert.Throws<HttpRequestException>(() => User(email));
        }

        [Fact]
        public void SignUpWithARegisteredEmailIsRefused()
        {
            var email = app.NewUser();
            app.Start();
            Assert.Contains("-- alert: Failed --\nAn account with this email already exists", app.Do(SignUpForm(email)));
            Assert.Contains("== Sign up ==", app.Do("answer OK"));
            // A refused sign-up stores no password.
            Assert.Empty(Settings.Default.Password);
            Assert.Equal("Anna Berg", User(email).Nickname);
        }

        [Fact]
        public void FacebookLoginOpensHomeStoresTheLongLivedTokenAndTheNextStartRefreshesIt()
        {
            app.Start();
            var screen = app.Do("tap Log in with Facebook");
            Assert.Contains("== Home ==", screen);
            Assert.Contains("Facebook User", screen);
            // user?.UserId turns a refused token into a failed assertion rather than a
            // NullReferenceException.
            var user = User(Settings.Default.LongLivedFacebookAccessToken, "facebook");
            Assert.Equal(Settings.Default.CurrentUserId, user?.UserId);
            Assert.Equal(user.FacebookUserId, Settings.Default.CurrentUserFacebookUserId);
            AssertNextStartRefreshes("Facebook User");
        }

        [Fact]
        public void AppleSignInShowsOnIosOnlyOpensHomeAndStoresTheRefreshToken()
        {
            // Before ALSANEX_PLATFORM is set to iOS below, the login page has no Apple button.
            Assert.DoesNotContain("Sign in with Apple", app.Start().Render());
            Environment.SetEnvironmentVariable("ALSANEX_PLATFORM", "iOS");
            app.Start();
            // Single throws unless exactly one AppleSignInButton is in the page's logical tree.
            Assert.Equal(Color.Black, All(Application.Current.MainPage).OfType<AppleSignInButton>().Single().TextColor); // WhiteOutline
            var screen = app.Do("tap Sign in with Apple");
            Assert.Contains("== Home ==", screen);
            Assert.Contains("Apple User", screen);
            // The stored refresh token, sent as a bearer token with provider apple, must resolve
            // to the logged-in user.
            Assert.Equal(Settings.Default.CurrentUserId, User(Settings.Default.AppleRefreshToken, "apple")?.UserId);
        }

        [Fact]
        public void AppleUserIsRefreshedAtStartAndStaysTheSameAtTheNextSignIn()
        {
            Environment.SetEnvironmentVariable("ALSANEX_PLATFORM", "iOS");
            app.Start();
            app.Do("tap Sign in with Apple");
            // Kept so the sign-in after a logged-out start can be shown to reach the same account.
            var userId = Settings.Default.CurrentUserId;
            AssertNextStartRefreshes("Apple User");
            // Start without keepLogin logs out, so the next tap is a fresh sign-in and not a
            // refresh.
            app.Start();
            Assert.Contains("== Home ==", app.Do("tap Sign in with Apple"));
            Assert.Equal(userId, Settings.Default.CurrentUserId);
        }

        [Fact]
        public void EditProfileSavesNamesAndPhotoShownWhenOpenedAgain()
        {
            var email = app.NewUser("Edit", "Me");
            // DataDir is the fixture's temporary folder, which holds the app's files.
            var file = Path.Combine(app.DataDir, "profile.png");
            File.WriteAllBytes(file, Png);
            // The app reads this variable when a photo is picked on the edit page; Dispose
            // restores the old value.
            Environment.SetEnvironmentVariable("ALSANEX_PHOTO", file);
            app.LogIn(email);
            var screen = app.Do("tap Edit my profile");
            Assert.Contains("First name: [Edit]", screen);
            Assert.Contains("Last name: [Me]", screen);
            // The alert has an empty title, hence the two spaces after "alert:".
            Assert.Contains("-- alert:  --\nProfile updated", app.Do("type First name Ann", "type Last name Lee", "tap 1", "tap Save"));
            var user = User(email);
            Assert.Equal("Ann Lee", user.Nickname);
            // The stored file name is taken from the backend's user record, and the bytes it
            // serves must equal the file that was picked.
            Assert.Equal(Png, Image(user.CustomProfileImage));
            screen = app.Do("answer OK", "back");
            Assert.Contains("[Settings]\nAnn Lee\n", screen);
            // The menu renders the image source just before the My log entry, which shows the new
            // photo is in place.
            Assert.Contains(user.CustomProfileImage + ")\n  My log", screen);
            screen = app.Do("tap Edit my profile");
            Assert.Contains("First name: [Ann]", screen);
            Assert.Contains("Last name: [Lee]", screen);
            Assert.Contains(user.CustomProfileImage, screen);
        }

        [Fact]
        public void EditProfileWithAnEmptyNameShowsTheValidationMessage()
        {
            var email = app.NewUser("Edit", "Me");
            app.LogIn(email);
            var screen = app.Do("tap Edit my profile", "type First name", "tap Save");
            Assert.Contains("-- alert: Please check --\nFirst name is missing", screen);
            app.Do("answer OK"); // xunit waits for the alert's async void
            // Validation stopped the save, so the nickname is still built from "Edit" and "Me".
            Assert.Equal("Edit Me", User(email).Nickname);
        }

        [Fact]
        public void EditProfileWithNoConnectionSaysSoAndStillOpens()
        {
            var email = app.NewUser("Edit", "Me");
            app.LogIn(email);
            app.Do("tap Edit my profile", "type First name Ann");
            // Offline points the app at a closed port only while these lines run, then restores
            // the fixture's address.
            Assert.Contains("-- alert: Failed --\nConnection error", app.Offline("tap Save"));
            app.Do("answer OK");
            Assert.Equal("Edit Me", User(email).Nickname);
            // The page still opens with no connection.
            Assert.Contains("== Edit my profile ==", app.Offline("back", "tap Edit my profile"));
        }
    }
}
