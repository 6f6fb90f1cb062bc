/*
 * Prepares the app at launch: it loads the XAML resources, sets the language, copies the SOEURL
 * resource into the stored settings and shows MainPage. The upload manager service is started on a
 * background task once during construction. It is started again on each change of connection type
 * for which Bus.AllowUpload returns true. OnStart starts App Center analytics and crash reporting
 * only on platforms other than UWP and iOS.
 */
using System;
using JalteNia.DataModels.Models;
using SOMEnterprise;
using JalteNia.Views;
using Xamarin.Forms;
using Plugin.Connectivity;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using JalteNia;

namespace JalteNia
{
    public partial class App : Application
    {
        private void SetDefaultSetting()
        {
            // Reads a resource that InitializeComponent loads, so the constructor calls this
            // method only after InitializeComponent.
            var soeUrl = Xamarin.Forms.Application.Current.Resources["SOEURL"].ToString();

            var appSettings = Dal.Settings.GetSettings();

            // With no stored settings, a new Setting is created so that the save below persists
            // one.
            if (appSettings == null)
            {
                appSettings = new Setting();
            }

            // The resource value replaces any stored URL on every launch.
            appSettings.SOEURL = soeUrl;

            Dal.Settings.SaveChanges(appSettings);

            appSettings = Dal.Settings.GetSettings();
        }

        public App()
        {
            Console.WriteLine("App initializing");

            InitializeComponent();

            Bus.SetLanguage(null);
            
            SetDefaultSetting();

            MainPage = new MainPage();
            
            // Upload permission is checked again on each change of connection type, not only once
            // at startup.
            CrossConnectivity.Current.ConnectivityTypeChanged += async (sender, args) => {
                if(Bus.AllowUpload())
                {
                    Task.Factory.StartNew(() => {
                        SOMEnterprise.Device.StartUploadManagerService();
                    });
                }
            };

            // Force start at app start
            Task.Factory.StartNew(() => {
                SOMEnterprise.Device.StartUploadManagerService();
            });

            Console.WriteLine("App done initializing");
        }

        protected override void OnStart()
        {
            Console.WriteLine("App OnStart");

            if (Xamarin.Forms.Device.RuntimePlatform != "UWP" && Xamarin.Forms.Device.RuntimePlatform != "iOS")
            {
                AppCenter.Start("android=<android-app-secret>;ios=<ios-app-secret>;uwp=<uwp-app-secret>;",
                    typeof(Analytics), typeof(Crashes));
            }
        }

        protected override void OnSleep()
        {
            Console.WriteLine("App OnSleep");
        }

        protected override void OnResume()
        {
            Console.WriteLine("App OnResume");
        }
    }
}
