/*
 * Stores device-wide preferences in the setting table, and SettingMethods.GetSettings reads back
 * the first row.
 */
using SQLite;

namespace JalteNia.DataModels.Models
{
    [Table("setting")]
    public class Setting : BaseModelProperties
    {
        public string DeviceId { get; set; }

        public bool UploadOnlyOnWifi { get; set; }

        public string LanguageCode { get; set; }
	}
}
