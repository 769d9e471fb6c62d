// Stand-in for the FFImageLoading.Forms package (CachedImage and the FFImageLoading.Work/.Cache types the app
// uses). No image pipeline: the image reads its source's bytes once and keeps them, takes the pixel size from
// the PNG or JPEG header and raises Success with it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Cache
{
    /// <summary>
    /// Only None is declared in this stub; the package's CacheType also has Memory, Disk and All.
    /// </summary>
    public enum CacheType { None }
}

namespace FFImageLoading.Work
{
    public interface ITransformation { }

    public class ImageInformation
    {
        public int CurrentWidth { get; internal set; }
        public int CurrentHeight { get; internal set; }
    }
}

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation) => ImageInformation = imageInformation;
            public ImageInformation ImageInformation { get; }
        }
    }

    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource),
            typeof(CachedImage), null, propertyChanged: (b, o, n) => ((CachedImage)b).Load((ImageSource)n));

        // The bytes read from each source: a stream factory runs once, however many images show its source.
        static readonly ConditionalWeakTable<ImageSource, byte[]> Loaded = new ConditionalWeakTable<ImageSource, byte[]>();

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        /// <summary>
        /// Transformations, Aspect, DownsampleToViewSize, CacheDuration, CacheType and the retry
        /// settings are only stored here; the package acts on them when it loads an image.
        /// </summary>
        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();
        public Aspect Aspect { get; set; }
        public bool DownsampleToViewSize { get; set; }
        public TimeSpan? CacheDuration { get; set; }
        public CacheType? CacheType { get; set; }
        public int RetryCount { get; set; }
        public int RetryDelay { get; set; }
        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        /// <summary>
        /// Success comes at once, on the thread that set Source, from the file header alone; this
        /// stub has no Error or Finish event, which the package has.
        /// </summary>
        void Load(ImageSource source)
        {
            if (source == null) return;
            if (!Loaded.TryGetValue(source, out var bytes))
            {
                bytes = Read(source);
                if (bytes == null) return;
                Loaded.Add(source, bytes);
            }
            var size = PixelSize(bytes);
            if (size.HasValue)
                Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(
                    new ImageInformation { CurrentWidth = size.Value.Width, CurrentHeight = size.Value.Height }));
        }

        static byte[] Read(ImageSource source)
        {
            Stream stream = null;
            if (source is StreamImageSource s)
                stream = s.Stream(CancellationToken.None).GetAwaiter().GetResult();
            else if (source is UriImageSource u && u.Uri.OriginalString.StartsWith("resource://"))
                stream = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "AlsaNex")
                    ?.GetManifestResourceStream(u.Uri.OriginalString.Substring("resource://".Length));
            if (stream == null) return null;
            using (stream)
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        // Width and height from a PNG IHDR chunk or a JPEG start-of-frame segment; null for anything else.
        static (int Width, int Height)? PixelSize(byte[] b)
        {
            int Be16(int i) => b[i] << 8 | b[i + 1];
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                return (Be16(16) << 16 | Be16(18), Be16(20) << 16 | Be16(22));
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return null;
            for (int i = 2; i + 8 < b.Length;)
            {
                if (b[i] != 0xFF) return null;
                int marker = b[i + 1];
                if (marker == 0xFF) { i++; continue; }
                if (marker == 0x01 || marker >= 0xD0 && marker <= 0xD8) { i += 2; continue; }
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return (Be16(i + 7), Be16(i + 5));
                i += 2 + Be16(i + 2);
            }
            return null;
        }
    }
}
