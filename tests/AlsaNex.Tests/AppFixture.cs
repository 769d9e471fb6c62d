extern alias backend;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using AlsaNex.Common;
using AlsaNex.Host;
using Xunit;

namespace AlsaNex.Tests
{
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture> { }

    /// <summary>
    /// Starts the backend replacement in-process on a free port, points the app at it, and starts the app on
    /// the stand-in platform as a phone would. All tests share one process (Forms state is static).
    /// </summary>
    public class AppFixture : IDisposable
    {
        readonly Microsoft.AspNetCore.Builder.WebApplication server;
        readonly StringWriter console = new StringWriter();
        public readonly string BackendUri, DataDir = Path.Combine(Path.GetTempPath(), "alsanex-tests-" + Guid.NewGuid().ToString("N"));
        public Screen Screen { get; private set; }

        public AppFixture()
        {
            Console.SetOut(console);
            server = backend::Backend.Server.Start("http://127.0.0.1:0");
            BackendUri = server.Urls.First() + "/";
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("ALSANEX_BACKEND_URI", BackendUri);
            Environment.SetEnvironmentVariable("ALSANEX_DATA", DataDir);
        }

        /// <summary>Starts the app anew; logged out unless keepLogin, as after a fresh install.</summary>
        public Screen Start(bool keepLogin = false)
        {
            if (!keepLogin)
            {
                File.Delete(Path.Combine(DataDir, "properties.json"));
            }
            Settings.Default.LatestPageFaceBook = false;
            Settings.Default.IsLastActivePageEnterRecoveryCode = false;
            AppCache.Instance.Clear();
            return Screen = Screen.Start(() => new App());
        }

        /// <summary>Runs input lines on the screen and returns the last screen.</summary>
        public string Do(params string[] lines) => lines.Aggregate("", (_, l) => Screen.Input(l));

        /// <summary>Runs input lines with the app pointed at a closed port, as with no connection; returns the last screen.</summary>
        public string Offline(params string[] lines)
        {
            Environment.SetEnvironmentVariable("ALSANEX_BACKEND_URI", "http://127.0.0.1:1/");
            try { return Do(lines); }
            finally { Environment.SetEnvironmentVariable("ALSANEX_BACKEND_URI", BackendUri); }
        }

        /// <summary>A new account on the backend, made through its sign-up path.</summary>
        public string NewUser(string first = "Anna", string last = "Berg", string password = "secret123")
        {
            var email = $"{first}.{Guid.NewGuid():N}@lake.example".ToLowerInvariant();
            using var http = new HttpClient { BaseAddress = new Uri(BackendUri) };
            var body = $"{{\"Email\":\"{email}\",\"Password\":\"{password}\",\"Firstname\":\"{first}\",\"Lastname\":\"{last}\"}}";
            http.PostAsync("api/v1/user/signup", new StringContent(body, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            return email;
        }

        /// <summary>Starts logged out and logs in through the login page.</summary>
        public string LogIn(string email, string password = "secret123")
        {
            Start();
            return Do($"type Email {email}", $"type Password {password}", "tap Log in");
        }

        /// <summary>The recovery code the backend printed in place of the mail it would send.</summary>
        public string RecoveryCode(string email) =>
            Regex.Matches(console.ToString(), $"Mail to {Regex.Escape(email)}: your AlsaNex recovery code is (\\d+)").Last().Groups[1].Value;

        /// <summary>All printed so far, e.g. the "[share] …", "[clipboard] …", "[launcher] …" lines of the device stand-in.</summary>
        public string Output => console.ToString();

        /// <summary>Calls the backend as the user (Basic auth, password secret123), the body sent as JSON; returns the reply.</summary>
        public string Api(string email, HttpMethod method, string path, object body = null)
        {
            using var http = new HttpClient { BaseAddress = new Uri(BackendUri) };
            var request = new HttpRequestMessage(method, path) { Content = body == null ? null : new StringContent(System.Text.Json.JsonSerializer.Serialize(body), Encoding.UTF8, "application/json") };
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(email + ":secret123")));
            var response = http.Send(request);
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>An element and all it holds, for what the text screen leaves out (e.g. icon glyphs).</summary>
        public static System.Collections.Generic.IEnumerable<Xamarin.Forms.Element> Tree(Xamarin.Forms.Element e) =>
            new[] { e }.Concat(((Xamarin.Forms.IElementController)e).LogicalChildren.SelectMany(Tree));

        public void Dispose() => server.StopAsync().Wait();
    }
}
