using System.Globalization;
using System.Windows.Input;
using JalteNia.DataModels.Models;
using JalteNia.Views;
using SOMEnterprise;
using SOMobileEnterprise.Models;
using Xamarin.Forms;

namespace JalteNia.ViewModels
{
    public class SettingsPageViewModel : FormBaseViewModel
    {
        public string LanguageCode { get; set; }
        public bool UploadOnlyOnWifi { get; set; }

        public SettingsPageViewModel()
        {
            Setting setting = Dal.Settings.GetSettings();
            if (setting != null)
            {
                LanguageCode = setting.LanguageCode;
                UploadOnlyOnWifi = setting.UploadOnlyOnWifi;
            }
        }

        public ICommand SaveSettingsCommand
        {
            get
            {
                return new DelegateCommand(SaveSettings);
            }
        }

        public void SaveSettings()
        {
            try
            {
                Bus.SetLanguage(LanguageCode);
            }
            catch (CultureNotFoundException)
            {
                return;
            }
            Setting setting = Dal.Settings.GetSettings() ?? new Setting();
            setting.LanguageCode = LanguageCode;
            setting.UploadOnlyOnWifi = UploadOnlyOnWifi;
            Dal.Settings.SaveChanges(setting);
            Application.Current.MainPage = new MainPage();
        }
    }
}
