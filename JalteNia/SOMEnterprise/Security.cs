using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using JalteNia.DataModels.Models;
using JalteNia.RestAPI;
using Xamarin.Forms;
using static JalteNia.RestAPI.CRACRequest;

namespace SOMEnterprise
{
    /// <summary>
    /// Session state, the device's identity, sign-in tokens and the encryption of local data.
    /// </summary>
    public static class Security
    {
        public const string SOEAppDeveloperKey = "JalteNia-Mobile";

        public static string SOEURL
        {
            get { return Dal.Settings.GetSettings()?.SOEURL; }
        }

        public static string CurrentDeviceId
        {
            get
            {
                lock (Dal.dbLock)
                {
                    Setting setting = Dal.Settings.GetSettings() ?? new Setting();
                    if (string.IsNullOrEmpty(setting.DeviceId))
                    {
                        setting.DeviceId = Guid.NewGuid().ToString();
                        Dal.Settings.SaveChanges(setting);
                    }
                    return setting.DeviceId;
                }
            }
        }

        public static User CurrentUser { get; set; }
        public static bool CurrentUserIsPatient { get; set; }
        public static int CurrentPatientID { get; set; }
        public static int CurrentSiteID { get; set; }
        public static string CurrentSitename { get; set; }
        public static bool CurrentSiteIsBotswanaSite { get; set; }
        public static string CurrentSearchTerm { get; set; }
        public static string CurrentPatientInfo { get; private set; }

        /// <summary>
        /// e.g. "Smith, Ann (P-102)"
        /// </summary>
        public static void ChangeCurrentPatient(string first, string last, string visibleId)
        {
            CurrentPatientInfo = last + (string.IsNullOrEmpty(first) ? "" : ", " + first)
                + (string.IsNullOrEmpty(visibleId) ? "" : " (" + visibleId + ")");
        }

        private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        /// <summary>
        /// The user's last token while the server still accepts it, else a new sign-in; null when refused.
        /// </summary>
        public static async Task<string> GetLatestUserAuthToken(User u)
        {
            string key = u.SOEURL + "\n" + u.Username;
            string token;
            lock (tokens)
            {
                tokens.TryGetValue(key, out token);
            }
            var crac = new CRACMethods();
            if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty((await crac.AuthValidRequest(token, u.SOEURL))?.AuthToken))
            {
                return token;
            }
            token = (await crac.AuthRequest(new AuthRequest { Username = u.Username, Password = u.Password }, u.SOEURL))?.AuthToken;
            token = string.IsNullOrEmpty(token) ? null : token;
            lock (tokens)
            {
                tokens[key] = token;
            }
            return token;
        }

        /// <summary>
        /// AES with a key from the app's passphrase; each output starts with its random IV.
        /// </summary>
        public static class Encryption
        {
            private static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("JalteNia on-device data"));

            private static byte[] EncryptBytes(byte[] plain)
            {
                using (var aes = Aes.Create())
                {
                    aes.Key = key;
                    aes.GenerateIV();
                    using (var encryptor = aes.CreateEncryptor())
                    {
                        byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                        byte[] result = new byte[aes.IV.Length + cipher.Length];
                        aes.IV.CopyTo(result, 0);
                        cipher.CopyTo(result, aes.IV.Length);
                        return result;
                    }
                }
            }

            private static byte[] DecryptBytes(byte[] data)
            {
                using (var aes = Aes.Create())
                {
                    aes.Key = key;
                    byte[] iv = new byte[aes.BlockSize / 8];
                    Array.Copy(data, iv, iv.Length);
                    aes.IV = iv;
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    }
                }
            }

            public static string Encrypt(string text)
            {
                return text == null ? null : Convert.ToBase64String(EncryptBytes(Encoding.UTF8.GetBytes(text)));
            }

            public static string Decrypt(string text)
            {
                return text == null ? null : Encoding.UTF8.GetString(DecryptBytes(Convert.FromBase64String(text)));
            }

            public static void EncryptFile(string path)
            {
                File.WriteAllBytes(path, EncryptBytes(File.ReadAllBytes(path)));
            }

            public static void DecryptFile(string path)
            {
                File.WriteAllBytes(path, DecryptBytes(File.ReadAllBytes(path)));
            }

            public static ImageSource DecryptFileAsImageSource(string path)
            {
                byte[] image = DecryptBytes(File.ReadAllBytes(path));
                return ImageSource.FromStream(() => new MemoryStream(image));
            }
        }
    }
}
