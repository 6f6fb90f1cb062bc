/*
 * Implements IDevice for Android and registers itself through the assembly-level Xamarin.Forms
 * Dependency attribute, so shared code resolves it through DependencyService. Culture lookups turn
 * an Android locale string such as "in_ID" into a hyphenated name and remap a few codes. They then
 * try the full culture, then the language code alone, and finally "en". SetLocale stores the name
 * that GetCurrentCultureInfo later reads. Upload work goes to SOUploadService, which is started
 * only when it is not already running and Bus.AllowUpload() agrees. Media helpers copy files to
 * public folders, write JPEG thumbnails into the documents folder, and compress images and videos
 * into ".SOEComp" paths, which later calls recognise and return unchanged.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Xamarin.Forms;
using System.IO;
using System;
using System.Threading.Tasks;
using JalteNia.Localization;
using System.Globalization;
using System.Threading;
using JalteNia.Droid;
using SOMobileEnterpriseNotification;
using SOMEnterprise;
using Java.Util;
using Plugin.CurrentActivity;
using Net.Ypresto.Androidtranscoder.Format;
using Xamarin.MP4Transcoder;

[assembly: Xamarin.Forms.Dependency(typeof(AndroidDevice))]
namespace JalteNia.Droid
{
    public class AndroidDevice : IDevice
    {
        public void TryForceAllFilesAccess()
        {
            //On Android there is no need
        }

        public void CloseNotification(int id)
        {
            // Reaches the notification service through the activity that the CurrentActivity
            // plugin is tracking, then cancels by the id the notification was posted with.
            var notificationManager = (NotificationManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.NotificationService);
            notificationManager.Cancel(id);
        }

        public string GetDocumentsPath()
        {
            // Every thumbnail and compressed file produced by this class is written under this
            // folder.
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
        }

        /// <summary>
        /// SetLocale sets this to CultureInfo.Name and GetCurrentCultureInfo reads it. It starts as
        /// "en", so that method has a value before any SetLocale call.
        /// </summary>
        private string currentLanguageCode = "en";
        public CultureInfo GetDefaultCultureInfo()
        {

            var androidLocale = Java.Util.Locale.Default;
            // Java prints locales with underscores, such as "gsw_CH". After Replace this becomes
            // "gsw-CH", which AndroidToDotnetLanguage maps to "de-CH".
            var netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-")); // find it in the list below    
            CultureInfo cultureInfo = null;

            try
            {
                cultureInfo = new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException enf)
            {
                try
                {
                    cultureInfo = new CultureInfo(ToDotnetFallbackLanguage(new JalteNia.Localization.PlatformCulture(netLanguage)));
                }
                catch (CultureNotFoundException enf2)
                {
                    cultureInfo = new CultureInfo("en");
                }
            }
            return cultureInfo;
        }

        /// <summary>
        /// Changes the culture of the calling thread only, and other threads keep theirs. Storing
        /// the name makes GetCurrentCultureInfo return this culture later; for example,
        /// SetLocale(new CultureInfo("de-CH")) leaves currentLanguageCode as "de-CH".
        /// </summary>
        public void SetLocale(CultureInfo ci)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
            currentLanguageCode = ci.Name;
        }

        /// <summary>
        /// Follows the same lookup chain as GetDefaultCultureInfo but starts from the stored name.
        /// Names saved by SetLocale already use hyphens, so the Replace only matters for underscore
        /// input.
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            var androidLanguage = currentLanguageCode;
            var netLanguage = AndroidToDotnetLanguage(androidLanguage.Replace("_", "-")); // find it in the list below    
            CultureInfo cultureInfo = null;
            try
            {
                cultureInfo = new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException e)
            {
                try
                {
                    cultureInfo = new CultureInfo(ToDotnetFallbackLanguage(new JalteNia.Localization.PlatformCulture(netLanguage)));
                }
                catch (CultureNotFoundException enf2)
                {
                    cultureInfo = new CultureInfo("en");
                }
            }
            return cultureInfo;
        }

        /// <summary>
        /// Maps Android locale names that .NET rejects or spells differently. Any name not listed,
        /// such as "fr-FR", comes back unchanged.
        /// </summary>
        private string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;
            //certain languages need to be converted to CultureInfo equivalent
            switch (androidLanguage)
            {
                case "ms-BN":   // "Malaysian (Brunei)" not supported .NET culture
                case "ms-MY":   // "Malaysian (Malaysia)" not supported .NET culture
                case "ms-SG":   // "Malaysian (Singapore)" not supported .NET culture
                    netLanguage = "ms"; // closest supported
                    break;
                case "in-ID":  // "Indonesian (Indonesia)" has different code in  .NET
                    netLanguage = "id-ID"; // correct code for .NET
                    break;
                case "gsw-CH":  // "Swiss German" not supported .NET culture
                    netLanguage = "de-CH"; // closest supported
                    break;
                case "es-MX":
                    netLanguage = "es-MX";
                    break;
            }
            return netLanguage;
        }

        /// <summary>
        /// Runs only after the full name has failed. The code "gsw" becomes "de-CH", and any other
        /// language code is returned as it is for the caller to try.
        /// </summary>
        private string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);
            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH";  // equivalent to German (Switzerland) for this app
                    break;
            }
            return netLanguage;
        }


        public GridLength GetStatusBarHeight()
        {
            // Android reports no extra status bar height here.
            return 0.0;
        }

        public void StopUploadManagerService()
        {
            // Stops SOUploadService through an explicit intent on the application context. The
            // service also stops itself when a run ends, so this request can come from outside the
            // run.
            Intent intent = new Intent(global::Android.App.Application.Context, typeof(SOUploadService));
            global::Android.App.Application.Context.StopService(intent);
        }

        public void StartUploadManagerService()
        {
            // Nothing starts if an instance is already running or if Bus.AllowUpload() refuses.
            // StartForegroundService obliges the service to call StartForeground soon, and
            // SOUploadService does that first in OnStartCommand.
            if (!IsServiceRunning(global::Android.App.Application.Context, typeof(SOUploadService)))
            {
                if (Bus.AllowUpload())
                {
                    Intent intent = new Intent(global::Android.App.Application.Context, typeof(SOUploadService));
                    global::Android.App.Application.Context.StartForegroundService(intent);
                }
            }
        }

        /// <summary>
        /// Matches a running service whose process name equals the package name and whose class
        /// name ends with the type's short name, such as "...SOUploadService". A service running in
        /// a separate process would not match. GetRunningServices(int.MaxValue) asks for the whole
        /// list.
        /// </summary>
        private bool IsServiceRunning(Context context, System.Type serviceClass)
        {
            var manager = (ActivityManager)context.GetSystemService(Context.ActivityService);
            foreach (var service in manager.GetRunningServices(int.MaxValue))
            {
                if (service.Process == context.PackageName && service.Service.ClassName.EndsWith(serviceClass.Name))
                {
                    return true;
                }
            }
            return false;
        }

        public void DoNotification(NotificationBuider props)
        {
            // Passes the builder straight to SONotificationManager.
            SONotificationManager.createNotification(props);            
        }

        /// <summary>
        /// Copies the file into the public Movies folder and decrypts the copy in place. It then
        /// asks the media scanner to index the copy so gallery apps can see it, and the source is
        /// left as it is. Returns true whether or not the source existed.
        /// </summary>
        public async Task<bool> CopyToVideosPath(string sourcePath)
        {
            if (File.Exists(sourcePath))
            {
                var dest = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryMovies).AbsolutePath; 

                var destPath = Bus.GetNewFilePath(sourcePath, dest);

                File.Copy(sourcePath, destPath);
                SOMEnterprise.Security.Encryption.DecryptFile(destPath);
                MediaScannerConnection.ScanFile(global::JalteNia.Droid.MainActivity.Instance,
                    new string[] { destPath }, null, null);
            }

            return true;
        }

        /// <summary>
        /// Follows the same steps as CopyToVideosPath but writes into the public Pictures folder
        /// and returns nothing.
        /// </summary>
        public void CopyToPicturesPath(string sourcePath)
        {
            if (File.Exists(sourcePath))
            {
                var dest = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryPictures).AbsolutePath;

                var destPath = Bus.GetNewFilePath(sourcePath, dest);

                File.Copy(sourcePath, destPath);
                SOMEnterprise.Security.Encryption.DecryptFile(destPath);
                MediaScannerConnection.ScanFile(global::JalteNia.Droid.MainActivity.Instance,
                    new string[] { destPath }, null, null);
            }
        }

        public async Task<string> GetVideoThumbnail(string sourcePath)
        {            
            // Derives the thumbnail name from the source with a ".Thumb" suffix in the documents
            // folder. FileMode.CreateNew below throws an IOException if that file already exists.
            var thumbNailPath = Bus.GetNewFilePath(sourcePath, GetDocumentsPath(),"",".Thumb");

            // MiniKind asks Android for a small frame. The bitmap is encoded as JPEG at quality
            // 100 and then disposed.
            Android.Graphics.Bitmap thumbnail = ThumbnailUtils.CreateVideoThumbnail(sourcePath, Android.Provider.ThumbnailKind.MiniKind);
            using (var fileStream = new FileStream(thumbNailPath, FileMode.CreateNew))
            {
                thumbnail.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, fileStream);
            }
            thumbnail.Dispose();
            thumbnail = null;

            return thumbNailPath;
        }

        public async Task<string> GetImageThumbnail(string sourcePath)
        {
            var thumbNailPath = Bus.GetNewFilePath(sourcePath, GetDocumentsPath(), "", ".Thumb");

            // Decodes the full image and scales and crops it to 512 by 512. RecycleInput lets
            // ThumbnailUtils recycle the decoded source bitmap once the thumbnail exists.
            Android.Graphics.Bitmap thumbnail = ThumbnailUtils.ExtractThumbnail(Android.Graphics.BitmapFactory.DecodeFile(sourcePath), 512, 512, ThumnailExtractOptions.RecycleInput);
            using (var fileStream = new FileStream(thumbNailPath, FileMode.CreateNew))
            {
                thumbnail.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, fileStream);
            }
            thumbnail.Dispose();
            thumbnail = null;

            return thumbNailPath;
        }

        /// <summary>
        /// Android gives the duration metadata in milliseconds, and integer division drops the
        /// fractional seconds, so 5750 ms gives 5 s. A missing file gives zero, and the retriever
        /// is released even if reading throws.
        /// </summary>
        private TimeSpan GetVideoDuration(string path)
        {
            if (File.Exists(path))
            {
                Android.Media.MediaMetadataRetriever retriever = new Android.Media.MediaMetadataRetriever();
                try
                {
                    retriever.SetDataSource(path);
                    return TimeSpan.FromSeconds(System.Convert.ToInt32(retriever.ExtractMetadata(Android.Media.MetadataKey.Duration)) / 1000);
                }
                finally
                {
                    retriever.Release();
                }
            }
            return new TimeSpan(0);
        }

        public async Task<string> CompressVideo(string sourcePath)
        {
            // A path that already contains ".SOEComp" is treated as compressed and returned as is,
            // so repeated calls do not compress twice.
            if (sourcePath.Contains(".SOEComp"))
                return sourcePath;

            var destPath = Bus.GetNewFilePath(sourcePath, GetDocumentsPath(), ".SOEComp", "");


            var original = new Java.IO.File(sourcePath);
            var dest = new Java.IO.File(destPath);

            // The duration is measured before transcoding so the output can be checked against it.
            var originalDurationTS = GetVideoDuration(sourcePath);

            // Transcodes to MP4 into destPath using the ForCustomFormat strategy with the
            // arguments 568 and 320.
            await Transcoder.For(new JalteNia.Droid.MP4TranscoderStretegies.ForCustomFormat(568, 320)).ConvertAsync(original, dest);

            FileInfo compFI = new FileInfo(destPath);

            // The output is kept only if it exists, is larger than 0x5000 bytes and has the same
            // whole-second duration as the source; in that case the source is deleted. Otherwise
            // the output is deleted and the source file is moved to destPath. Either way the
            // caller gets destPath, and the source path no longer exists.
            if (compFI.Exists && compFI.Length > 0x5000)
            {
                if (GetVideoDuration(destPath) == originalDurationTS)
                    File.Delete(sourcePath);
                else
                {
                    File.Delete(destPath);
                    File.Move(sourcePath, destPath);
                }
            }                 
            else 
            {
                File.Delete(destPath);
                File.Move(sourcePath, destPath);                               
            }

            compFI = null;
            dest.Dispose();

            return destPath;
        }

        public async Task<string> CompressImage(string sourcePath)
        {
            if (sourcePath.Contains(".SOEComp"))
                return sourcePath;

            var destPath = Bus.GetNewFilePath(sourcePath, GetDocumentsPath(), ".SOEComp", "");

            // Decodes the source and re-encodes it into destPath as JPEG at quality 20.
            Android.Graphics.Bitmap img = Android.Graphics.BitmapFactory.DecodeFile(sourcePath);
            bool successful;
            using (Stream s = File.Create(destPath))
            {
                successful = img.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 20, s);
            }

            img.Dispose();
            img = null;

            // On success the source is removed and destPath is returned. If Compress reports
            // failure, the partial output is removed and the untouched source path is returned
            // instead.
            if (successful)
                File.Delete(sourcePath);
            else
            {
                File.Delete(destPath);
                destPath = sourcePath;
            }

            return destPath;
        }


    }
}
