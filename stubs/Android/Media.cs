// Plain stand-in of the Android host (Mono.Android, Java types, Android MP4 transcoder binding): media, graphics, views; files keep their bytes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.Provider;
using Net.Ypresto.Androidtranscoder.Format;

namespace Java.Lang
{
    public class Object : IDisposable { public void Dispose() { } }

    public class RuntimeException : System.Exception { public RuntimeException(string message) : base(message) { } }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        readonly string name;
        static Locale chosen;
        Locale(string name) { this.name = name; }
        public Locale(string language, string country) : this(language.ToLowerInvariant() + "_" + country.ToUpperInvariant()) { }

        // The device locale: the system's, untouched by the .NET culture the app sets, or the one the user set.
        public static Locale Default
        {
            get => chosen ?? new Locale(CultureInfo.InstalledUICulture.Name is var n && n != "" ? n.Replace('-', '_') : "en_US");
            set => chosen = value;
        }
        public override string ToString() => name;
    }
}

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        readonly byte[] bytes;
        internal Bitmap(byte[] bytes) { this.bytes = bytes; }

        public enum CompressFormat { Jpeg, Png, Webp }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            stream.Write(bytes, 0, bytes.Length);
            return true;
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeFile(string pathName) => File.Exists(pathName) ? new Bitmap(File.ReadAllBytes(pathName)) : null;
    }

    public class Typeface : Java.Lang.Object
    {
        internal byte[] Data;

        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            var file = System.IO.Path.Combine(mgr.Root, path);
            if (!File.Exists(file))
                throw new Java.Lang.RuntimeException("Font asset not found " + path);
            return new Typeface { Data = File.ReadAllBytes(file) };
        }
    }
}

namespace Android.Provider
{
    public enum ThumbnailKind { MiniKind = 1, FullScreenKind = 2, MicroKind = 3 }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context) { }
        public Typeface Typeface { get; set; }
    }

    public class Button : TextView { public Button(Context context) : base(context) { } }
}

namespace Android.Media
{
    public static class MediaScannerConnection
    {
        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, object callback)
        {
            foreach (var path in paths)
                StandIn.Scan(path);
        }
    }

    public enum ThumnailExtractOptions { None = 0, RecycleInput = 2 }

    public static class ThumbnailUtils
    {
        public static Bitmap CreateVideoThumbnail(string filePath, ThumbnailKind kind) => BitmapFactory.DecodeFile(filePath);
        public static Bitmap ExtractThumbnail(Bitmap source, int width, int height, ThumnailExtractOptions options) => source;
    }

    public enum MediaCodecProfileType { Aacobjectlc = 2 }
    public enum MediaCodecCapabilities { Formatsurface = 0x7F000789 }
    public enum MetadataKey { Duration = 9 }

    public class MediaFormat : Java.Lang.Object
    {
        public const string KeyMime = "mime", KeyWidth = "width", KeyHeight = "height", KeySampleRate = "sample-rate",
            KeyChannelCount = "channel-count", KeyBitRate = "bitrate", KeyAacProfile = "aac-profile", KeyFrameRate = "frame-rate",
            KeyIFrameInterval = "i-frame-interval", KeyColorFormat = "color-format";
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        MediaFormat(string mime, string key1, int value1, string key2, int value2)
        {
            values[KeyMime] = mime;
            values[key1] = value1;
            values[key2] = value2;
        }

        public static MediaFormat CreateVideoFormat(string mime, int width, int height) => new MediaFormat(mime, KeyWidth, width, KeyHeight, height);
        public static MediaFormat CreateAudioFormat(string mime, int sampleRate, int channelCount) => new MediaFormat(mime, KeySampleRate, sampleRate, KeyChannelCount, channelCount);
        public int GetInteger(string name) => (int)values[name];
        public void SetInteger(string name, int value) => values[name] = value;
        public override string ToString() => "{" + string.Join(", ", values.Select(v => v.Key + "=" + v.Value)) + "}";
    }

    public class MediaMetadataRetriever : Java.Lang.Object
    {
        string path;

        public void SetDataSource(string path)
        {
            if (!File.Exists(path))
                throw new ArgumentException("no such file " + path);
            this.path = path;
        }

        // The duration (ms) is taken from the file's size, so a copy has the same duration.
        public string ExtractMetadata(MetadataKey key) => key == MetadataKey.Duration ? new FileInfo(path).Length.ToString() : null;

        public void Release() => path = null;
    }
}

namespace Net.Ypresto.Androidtranscoder.Format
{
    public interface IMediaFormatStrategy
    {
        MediaFormat CreateVideoOutputFormat(MediaFormat inputFormat);
        MediaFormat CreateAudioOutputFormat(MediaFormat inputFormat);
    }
}

namespace Xamarin.MP4Transcoder
{
    public class Transcoder
    {
        readonly IMediaFormatStrategy strategy;
        Transcoder(IMediaFormatStrategy strategy) { this.strategy = strategy; }

        public static Transcoder For(IMediaFormatStrategy strategy) => new Transcoder(strategy);

        // Every input is taken as 1280x720 video with 44.1 kHz stereo audio; the output is a copy.
        public Task ConvertAsync(Java.IO.File source, Java.IO.File destination) => Task.Run(() =>
        {
            var video = strategy.CreateVideoOutputFormat(MediaFormat.CreateVideoFormat("video/avc", 1280, 720));
            var audio = strategy.CreateAudioOutputFormat(MediaFormat.CreateAudioFormat("audio/mp4a-latm", 44100, 2));
            Console.WriteLine($"[Android] transcode {source.AbsolutePath}: video {video?.ToString() ?? "as is"}, audio {audio?.ToString() ?? "as is"}");
            File.Copy(source.AbsolutePath, destination.AbsolutePath, true);
        });
    }
}
