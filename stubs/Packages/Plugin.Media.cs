// Stand-in for the Plugin.Media package: taking or picking a photo returns the picture file that the
// environment variable ALSANEX_PHOTO names, or null (cancelled) when it is unset. The file is read at once,
// so its streams are seekable and stay readable after Dispose.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Custom }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CustomPhotoSize { get; set; }
        public int CompressionQuality { get; set; }
        public bool RotateImage { get; set; }
        public bool SaveMetaData { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public bool SaveToAlbum { get; set; }
    }

    public class MediaFile : IDisposable
    {
        readonly byte[] _bytes;
        public MediaFile(byte[] bytes) => _bytes = bytes;
        public Stream GetStream() => new MemoryStream(_bytes, false);
        public Stream GetStreamWithImageRotatedForExternalStorage() => GetStream();
        public void Dispose() { }
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        public Task<bool> Initialize() => Task.FromResult(true);
        public bool IsPickPhotoSupported => true;
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options) => Task.FromResult(Photo());
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Photo());

        static MediaFile Photo()
        {
            var path = Environment.GetEnvironmentVariable("ALSANEX_PHOTO");
            return string.IsNullOrEmpty(path) ? null : new MediaFile(File.ReadAllBytes(path));
        }
    }
}
