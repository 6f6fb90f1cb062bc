using System.Globalization;
using System.Threading.Tasks;
using JalteNia;
using SOMobileEnterpriseNotification;
using Xamarin.Forms;

namespace SOMEnterprise
{
    /// <summary>
    /// The platform's IDevice (AndroidDevice on Android), as shared code calls it.
    /// </summary>
    public static class Device
    {
        private static IDevice Current
        {
            get
            {
                return DependencyService.Get<IDevice>();
            }
        }

        public static string GetDocumentsPath()
        {
            return Current.GetDocumentsPath();
        }

        public static CultureInfo GetDefaultCultureInfo()
        {
            return Current.GetDefaultCultureInfo();
        }

        public static CultureInfo GetCurrentCultureInfo()
        {
            return Current.GetCurrentCultureInfo();
        }

        public static void SetLocale(CultureInfo ci)
        {
            Current.SetLocale(ci);
        }

        public static GridLength GetStatusBarHeight()
        {
            return Current.GetStatusBarHeight();
        }

        public static Task<string> CompressVideo(string sourcePath)
        {
            return Current.CompressVideo(sourcePath);
        }

        public static Task<string> CompressImage(string sourcePath)
        {
            return Current.CompressImage(sourcePath);
        }

        public static Task<string> GetVideoThumbnail(string videoPath)
        {
            return Current.GetVideoThumbnail(videoPath);
        }

        public static Task<string> GetImageThumbnail(string imagePath)
        {
            return Current.GetImageThumbnail(imagePath);
        }

        public static Task<bool> CopyToVideosPath(string sourcePath)
        {
            return Current.CopyToVideosPath(sourcePath);
        }

        public static void CopyToPicturesPath(string sourcePath)
        {
            Current.CopyToPicturesPath(sourcePath);
        }

        public static void StartUploadManagerService()
        {
            Current.StartUploadManagerService();
        }

        public static void StopUploadManagerService()
        {
            Current.StopUploadManagerService();
        }

        public static void DoNotification(NotificationBuider props)
        {
            Current.DoNotification(props);
        }
    }
}
