using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace SOMEnterprise
{
    /// <summary>
    /// Photos and videos from the camera or the gallery; null when the user cancels.
    /// </summary>
    public static class Camera
    {
        public static async Task<MediaFile> TakePicture()
        {
            await CrossMedia.Current.Initialize();
            return await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
        }

        public static async Task<MediaFile> TakeVideo()
        {
            await CrossMedia.Current.Initialize();
            return await CrossMedia.Current.TakeVideoAsync(new StoreVideoOptions());
        }

        public static async Task<MediaFile> SelectPicture()
        {
            await CrossMedia.Current.Initialize();
            return await CrossMedia.Current.PickPhotoAsync();
        }

        public static async Task<MediaFile> SelectVideo()
        {
            await CrossMedia.Current.Initialize();
            return await CrossMedia.Current.PickVideoAsync();
        }
    }
}
