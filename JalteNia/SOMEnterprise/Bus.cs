using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalteNia.DataModels.Models.FormModels;
using JalteNia.Localization;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;

namespace SOMEnterprise
{
    /// <summary>
    /// App-wide steps: language, when to upload, file names, and the upload queue.
    /// </summary>
    public static class Bus
    {
        /// <summary>
        /// null: the stored language, else the device's.
        /// </summary>
        public static void SetLanguage(string code)
        {
            if (code == null)
            {
                code = Dal.Settings.GetSettings()?.LanguageCode;
            }
            CultureInfo ci = string.IsNullOrEmpty(code) ? Device.GetDefaultCultureInfo() : new CultureInfo(code);
            AppResources.Culture = ci;
            Device.SetLocale(ci);
        }

        public static bool AllowUpload()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                return false;
            }
            var setting = Dal.Settings.GetSettings();
            return setting == null || !setting.UploadOnlyOnWifi || CrossConnectivity.Current.ConnectionTypes.Contains(ConnectionType.WiFi);
        }

        /// <summary>
        /// A path in folder that does not exist yet, e.g. "x.jpg" with afterExtension ".Thumb" gives "x.Thumb.jpg" (or "x.Thumb_1.jpg").
        /// </summary>
        public static string GetNewFilePath(string source, string folder, string beforeExtension = "", string afterExtension = "")
        {
            string name = Path.GetFileNameWithoutExtension(source) + beforeExtension + afterExtension;
            string extension = Path.GetExtension(source);
            string path = Path.Combine(folder, name + extension);
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(folder, name + "_" + i + extension);
            }
            return path;
        }

        public static void DeleteAttachmentFiles(Attachment a)
        {
            File.Delete(a.source);
            File.Delete(a.thumbnail);
        }

        /// <summary>
        /// Pending attachments, compressed (and encrypted again) first when not yet, in upload order.
        /// </summary>
        public static async Task<List<Attachment>> GetSortedPendingFileUploads()
        {
            List<Attachment> pending = Dal.Attachments.GetAllPendingUploads();
            foreach (Attachment a in pending.Where(x => !x.isCompressed && File.Exists(x.source)))
            {
                Security.Encryption.DecryptFile(a.source);
                string compressed = await (a.isVideo ? Device.CompressVideo(a.source) : Device.CompressImage(a.source));
                Security.Encryption.EncryptFile(compressed);
                a.source = compressed;
                a.isCompressed = true;
                Dal.Attachments.SaveChanges(a);
            }
            return pending.OrderBy(x => x.PostId).ThenBy(x => x.AttachmentInstanceCount).ToList();
        }

        /// <summary>
        /// Removes the rows of what has been uploaded; a form goes with its X-ray form.
        /// </summary>
        public static void CleanUpDB()
        {
            foreach (PatientVisitForm f in Dal.PatientVisitForms.GetAllCompletedUploads())
            {
                if (f.XrayForm != null)
                {
                    Dal.XrayForms.DeleteById(f.XrayForm.Id);
                }
                Dal.PatientVisitForms.DeleteById(f.Id);
            }
            foreach (Attachment a in Dal.Attachments.GetAllCompletedUploads())
            {
                Dal.Attachments.DeleteById(a.Id);
            }
        }

        public static Page GetInitialFormAfterLogin()
        {
            return new JalteNia.Views.Forms.BrowsePatientForm();
        }
    }
}
