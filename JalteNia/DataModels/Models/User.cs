/*
 * Maps an app user to the user table. The username, password, visible id and names are kept
 * encrypted through SOMEnterprise.Security.Encryption, while the other fields stay plain.
 */
using SQLite;
using SOMEnterprise;
using static SOMEnterprise.Security;

namespace JalteNia.DataModels.Models
{
    [Table("user")]
    public class User : BaseModelProperties
    {
        public int EnterpriseUserId { get; set; }

        /// <summary>
        /// Only this backing property holds the encrypted text. Username encrypts on each set and
        /// decrypts on each get, and the other encrypted fields below follow the same pattern.
        /// </summary>
        internal string _username { get; set; }
        public string Username
        {
            get { return Encryption.Decrypt(_username); }
            set { _username = Encryption.Encrypt(value); }
        }

        /// <summary>
        /// The password is encrypted, not hashed, so it can be read back in plain form.
        /// </summary>
        internal string _password { get; set; }
        public string Password
        {
            get { return Encryption.Decrypt(_password); }
            set { _password = Encryption.Encrypt(value); }
        }

        public bool IsBotswanaUser { get; set; }

        public int PatientId { get; set; }

        public string Role { get; set; }

        internal string _visibleId { get; set; }
        public string VisibleId
        {
            get { return Encryption.Decrypt(_visibleId); }
            set { _visibleId = Encryption.Encrypt(value); }
        }
        internal string _firstName { get; set; }
        public string FirstName
        {
            get { return Encryption.Decrypt(_firstName); }
            set { _firstName = Encryption.Encrypt(value); }
        }
        internal string _lastName { get; set; }
        public string LastName
        {
            get { return Encryption.Decrypt(_lastName); }
            set { _lastName = Encryption.Encrypt(value); }
        }
    }
}
