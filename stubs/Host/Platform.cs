// The stand-in phone platform (stubs/Host): what an Android/iOS head gives Xamarin.Forms — platform services, device
// info, a timer-driven ticker, a folder-backed user store, system resources and Application.Properties kept in a file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AlsaNex.Host
{
    static class Platform
    {
        static bool ready;

        // Where the app's files live on this "phone": ALSANEX_DATA, else beside the program.
        public static string DataFolder =>
            Environment.GetEnvironmentVariable("ALSANEX_DATA") is string d && d != "" ? d : AppContext.BaseDirectory;

        // What Forms.Init and a head's startup do, once per process (Forms state is static).
        public static void Init()
        {
            if (ready) return;
            ready = true;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertyFile());
            AppServices.Register();
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        }
    }

    // Counts the HTTP requests under way, so the screen knows the app is still waiting for an answer.
    class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public static int Active;

        public void OnNext(DiagnosticListener listener) { if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this); }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref Active);
            else if (e.Key == "System.Net.Http.Response") Interlocked.Decrement(ref Active);
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }

    class PlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// IsInvokeRequired is always false, and BeginInvokeOnMainThread runs the action at once on
        /// the calling thread, where a head posts it to its UI thread.
        /// </summary>
        public bool IsInvokeRequired => false;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Environment.GetEnvironmentVariable("ALSANEX_PLATFORM") == "iOS" ? Device.iOS : Device.Android;
        public void BeginInvokeOnMainThread(Action action) => action();
        public Ticker CreateTicker() => new TimerTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;
        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore();
        /// <summary>
        /// OpenUriAction and QuitApplication only print a line, where a head opens the link or ends
        /// the app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);
        public void QuitApplication() => Console.WriteLine("[quit]");
        /// <summary>
        /// Every view measures 100 by 40 whatever the constraints, where a head measures the native
        /// control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small or NamedSize.Caption => 12, NamedSize.Medium => 16, NamedSize.Large => 20,
            NamedSize.Subtitle => 18, NamedSize.Header => 22, NamedSize.Title => 24, _ => 14
        };

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync(cancellationToken) : null;
        }

        // Calls back after each interval until the callback returns false.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            // The callback runs on a thread-pool thread, not on the main thread as
            // Device.StartTimer's callback does on a head.
            Timer timer = null;
            timer = new Timer(_ => { if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan); else timer.Dispose(); },
                null, interval, Timeout.InfiniteTimeSpan);
        }
    }

    // A phone in portrait: 411 x 823 device-independent units at 2.625 pixels each.
    class PhoneInfo : DeviceInfo
    {
        public override Size ScaledScreenSize => new Size(411, 823);
        public override double ScalingFactor => 2.625;
        public override Size PixelScreenSize => new Size(ScaledScreenSize.Width * ScalingFactor, ScaledScreenSize.Height * ScalingFactor);
    }

    // Drives Forms animations about 60 times a second while any runs.
    class TimerTicker : Ticker
    {
        Timer timer;
        /// <summary>
        /// Signals come every 16 ms from a thread-pool timer, not from the display's refresh on the
        /// main thread as on a head.
        /// </summary>
        protected override void EnableTimer() => timer = new Timer(_ => SendSignals(16), null, 16, 16);
        protected override void DisableTimer() { timer?.Dispose(); timer = null; }
    }

    class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary, where a head fills the system styles such as those behind
        /// Device.Styles, so styles built on them find nothing.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // The application's private storage: a folder "store" in the data folder.
    class FolderStore : IIsolatedStorageFile
    {
        readonly string root = Path.Combine(Platform.DataFolder, "store");

        public FolderStore() => Directory.CreateDirectory(root);
        string Full(string path) => Path.Combine(root, path);
        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }

    // Application.Properties in properties.json of the data folder: each value as [type name, invariant text], so
    // strings, bools, ints, longs, doubles and DateTimes come back as the types they were stored as.
    class PropertyFile : IDeserializer
    {
        static readonly object Gate = new object();
        static string FilePath => Path.Combine(Platform.DataFolder, "properties.json");
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();
            lock (Gate)
                if (File.Exists(FilePath))
                    foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
                        properties[kv.Key] = Read(kv.Value[0], kv.Value[1]);
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var stored = properties.ToArray().Where(kv => kv.Value != null).ToDictionary(kv => kv.Key,
                kv => new[] { kv.Value.GetType().Name, kv.Value is DateTime d ? d.ToString("o", Inv) : Convert.ToString(kv.Value, Inv) });
            lock (Gate)
            {
                Directory.CreateDirectory(Platform.DataFolder);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(stored));
            }
            return Task.CompletedTask;
        }

        static object Read(string type, string text) => type switch
        {
            nameof(Boolean) => bool.Parse(text),
            nameof(Int32) => int.Parse(text, Inv),
            nameof(Int64) => long.Parse(text, Inv),
            nameof(Double) => double.Parse(text, Inv),
            nameof(DateTime) => DateTime.Parse(text, Inv, DateTimeStyles.RoundtripKind),
            _ => text
        };
    }
}
