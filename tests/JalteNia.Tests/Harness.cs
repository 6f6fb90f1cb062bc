using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android;
using Android.Content;
using JalteNia.DataModels.Models;
using JalteNia.DataModels.Models.FormModels;
using JalteNia.Droid;
using Microsoft.AspNetCore.Builder;
using SOMEnterprise;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalteNia.Tests
{
    // Runs the app as the launcher starts it, in a home folder of its own, against the server replacement.
    public static class Harness
    {
        public static readonly string Home = Directory.CreateTempSubdirectory("jaltenia-tests").FullName;
        public static readonly string Store = Path.Combine(Home, "server");
        internal static WebApplication server;
        public static string ServerUrl;

        static Harness()
        {
            Environment.SetEnvironmentVariable("HOME", Home);
            server = CracServer.Server.Build(new[] { "--urls", "http://127.0.0.1:0", "--store", Store, "--Logging:LogLevel:Default", "Warning" });
            server.StartAsync().Wait();
            ServerUrl = server.Urls.First() + "/";
        }

        // A clean database (a new one in the first run), the app started by MainActivity, the start-time upload pass over, and the
        // stored server address pointed at the replacement.
        public static void Start(bool pointAtServer = true)
        {
            if (Application.Current != null)
                lock (Dal.dbLock)
                {
                    Dal.Conn.DeleteAll<Attachment>();
                    Dal.Conn.DeleteAll<XrayForm>();
                    Dal.Conn.DeleteAll<PatientVisitForm>();
                    Dal.Conn.DeleteAll<User>();
                }
            // A device runs one App per process: the handlers of the Apps started before go.
            var connectivity = Plugin.Connectivity.CrossConnectivity.Current;
            connectivity.GetType().GetField("ConnectivityTypeChanged", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(connectivity, null);
            Plugin.Connectivity.CrossConnectivity.ChangeConnectionTypes(Plugin.Connectivity.Abstractions.ConnectionType.WiFi);
            Environment.SetEnvironmentVariable("MEDIA_STANDIN_FILE", null);
            var context = Android.App.Application.Context;
            context.StartActivity(new Intent(context, typeof(MainActivity)));
            Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(30)));
            if (!pointAtServer)
                return;
            var setting = Dal.Settings.GetSettings();
            setting.SOEURL = ServerUrl;
            Dal.Settings.SaveChanges(setting);
        }

        // The page on screen: the current page of the navigation shown (in the flyout's detail, if any).
        public static Page Shown
        {
            get
            {
                Page page = Application.Current.MainPage;
                if (page is FlyoutPage flyout)
                    page = flyout.Detail;
                return page is NavigationPage nav ? nav.CurrentPage : page;
            }
        }

        public static T Wait<T>(Func<T> value, int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            T v;
            while (((v = value()) == null || v.Equals(default(T)) || v.Equals(false)) && DateTime.UtcNow < end)
                Thread.Sleep(50);
            return v;
        }

        public static T WaitShown<T>() where T : Page
        {
            var page = Wait(() => Shown as T);
            Assert.NotNull(page);
            return page;
        }

        public static IEnumerable<Element> All(Element root)
        {
            yield return root;
            foreach (var child in ((IElementController)root).LogicalChildren)
                foreach (var e in All(child))
                    yield return e;
        }

        public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
            => All(root).OfType<T>().First(e => match == null || match(e));

        public static dynamic Model(Page page) => page.BindingContext;

        // The user presses the button with this text.
        public static void Press(Page page, string text)
        {
            var button = Find<Button>(page, b => b.Text == text);
            button.Command.Execute(button.CommandParameter);
        }

        // Logs in through LoginPage, reached from InitialOptionsPage as the user does.
        public static void Login(string username, string password)
        {
            Model(WaitShown<Views.InitialOptionsPage>()).NextDetailPageCommand.Execute("JalteNia.Views.LoginPage");
            var login = WaitShown<Views.LoginPage>();
            Model(login).Username = username;
            Model(login).Password = password;
            Model(login).TryLoginCommand.Execute(null);
        }

        // Queues a visit through the pages from the visit page on screen: a picture and a video from the camera, the X-ray form
        // when xrayRequested is given (reached as a Botswana visit reaches it), the reason, Submit.
        public static void SubmitVisit(string reason, string xrayRequested = null, int videoSize = 0x6000)
        {
            var visit = WaitShown<Views.Forms.PatientVisitForm>();
            void Camera(string name, int size)
            {
                var path = Path.Combine(Home, name);
                File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
                Environment.SetEnvironmentVariable("MEDIA_STANDIN_FILE", path);
            }
            Camera("picture.jpg", 100);
            Model(visit).TakePictureCommand.Execute(null);
            Camera("video.mp4", videoSize);
            Model(visit).TakeVideoCommand.Execute(null);
            Environment.SetEnvironmentVariable("MEDIA_STANDIN_FILE", null);
            Assert.True(Wait(() => (bool)(Model(visit).Attachments.Count == 2)));
            if (xrayRequested != null)
            {
                Model(visit).NextPageCommand.Execute("JalteNia.Views.Forms.SelectFormPage");
                Model(WaitShown<Views.Forms.SelectFormPage>()).XrayFormCommand.Execute(null);
                var xray = WaitShown<Views.Forms.XrayFormPage>();
                Model(xray).entryXrayRequested = xrayRequested;
                Model(xray).NextPageCommand.Execute("JalteNia.Views.Forms.PatientVisitForm2");
            }
            else
                Model(visit).NextPageCommand.Execute("JalteNia.Views.Forms.PatientVisitForm2");
            Model(WaitShown<Views.Forms.PatientVisitForm2>()).VisitReason = reason;
            Assert.True(Wait(() => Dal.PatientVisitForms.GetLastActive()?.VisitReason == reason));
            Model(Shown).NextPageCommand.Execute("JalteNia.Views.Forms.PatientVisitForm3");
            Model(WaitShown<Views.Forms.PatientVisitForm3>()).SubmitCommand.Execute(null);
            Assert.True(Wait(() => Shown is Views.Forms.PatientVisitForm page && page != visit));
        }
    }
}
