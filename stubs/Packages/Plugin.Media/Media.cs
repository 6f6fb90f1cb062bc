// Stand-in for the Plugin.Media package (not served by NuGet here): each capture or pick copies the file named by MEDIA_STANDIN_FILE.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
    }

    public class MediaFile : IDisposable
    {
        internal MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        Task<bool> Initialize();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        Task<MediaFile> PickPhotoAsync();

        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);

        Task<MediaFile> PickVideoAsync();
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new StandInMedia();
    }

    class StandInMedia : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Copy();

        public Task<MediaFile> PickPhotoAsync() => Copy();

        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options) => Copy();

        public Task<MediaFile> PickVideoAsync() => Copy();

        static Task<MediaFile> Copy()
        {
            var source = Environment.GetEnvironmentVariable("MEDIA_STANDIN_FILE");
            if (string.IsNullOrEmpty(source))
            {
                return Task.FromResult<MediaFile>(null);
            }
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(source));
            File.Copy(source, path);
            return Task.FromResult(new MediaFile(path));
        }
    }
}
