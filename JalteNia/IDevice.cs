/*
 * Declares the platform-specific operations that shared code calls through one interface: file
 * access, compressing and copying images and videos, thumbnails, culture lookup and setting,
 * status bar height, notifications, and starting or stopping an upload service.
 */
using System.Globalization;

namespace JalteNia
{
    //Base interface for device specific commands
    public interface IDevice
    {
        void TryForceAllFilesAccess();
        System.Threading.Tasks.Task<string> CompressVideo(string sourcePath);
        System.Threading.Tasks.Task<string> CompressImage(string sourcePath);
        void CloseNotification(int id);
        System.Threading.Tasks.Task<bool> CopyToVideosPath(string sourcePath);
        void CopyToPicturesPath(string sourcePath);
        string GetDocumentsPath();
        CultureInfo GetDefaultCultureInfo();
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
        Xamarin.Forms.GridLength GetStatusBarHeight();
        System.Threading.Tasks.Task<string> GetVideoThumbnail(string videoPath);
        System.Threading.Tasks.Task<string> GetImageThumbnail(string imagePath);
        /// <summary>
        /// Start and stop come as a pair; the interface holds nothing about whether the service is
        /// running.
        /// </summary>
        void StartUploadManagerService();
        void StopUploadManagerService();
        void DoNotification(SOMobileEnterpriseNotification.NotificationBuider props);
    }
}
