using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using Android;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using JalteNia.DataModels.Models;
using JalteNia.DataModels.Models.FormModels;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using SOMEnterprise;
using Xamarin.Forms;
using Xunit;

namespace JalteNia.Tests
{
    public class UploadTests
    {
        static int Received(string kind) => Directory.GetFiles(Harness.Store, kind + "-*.json").Length;

        static JsonObject Last(string kind) => (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(Harness.Store, $"{kind}-{Received(kind)}.json")));

        [Fact]
        public void SubmittedVisitReachesTheServerThenItsFilesAndRowsGoAndTheServiceStops()
        {
            Harness.Start();
            int referrals = Received("referral"), xrays = Received("xray"), stops = StandIn.ServicesStopped;
            var documents = Directory.GetFiles(SOMEnterprise.Device.GetDocumentsPath());

            Harness.Login("patient", "patient3");
            Harness.SubmitVisit("Cough for two weeks", "Chest PA");
            Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(30), stops + 1));

            Assert.Equal(referrals + 1, Received("referral"));
            Assert.Equal(xrays + 1, Received("xray"));
            var referral = Last("referral");
            string postId = (string)referral["PostID"];
            Assert.Equal("Cough for two weeks", (string)referral["Body"]);
            Assert.Equal(102, (int)referral["PatientID"]);
            Assert.Equal(2, (int)referral["TotalAttachments"]);
            Assert.Equal(postId, (string)Last("xray")["PostID"]);
            Assert.Equal("Chest PA", (string)Last("xray")["XRayRequested"]);
            // The referral, its X-ray form, the picture, then the video compressed on its way.
            var sent = Directory.GetFiles(Path.Combine(Harness.Store, postId), "*.json").Select(f => (f, JsonNode.Parse(File.ReadAllText(f))))
                .OrderBy(x => (string)x.Item2["AttachmentInstanceCount"]).ToList();
            Assert.Equal(new[] { "1", "2" }, sent.Select(x => (string)x.Item2["AttachmentInstanceCount"]));
            Assert.All(sent, x => Assert.Equal("2", (string)x.Item2["totalattachments"]));
            Assert.DoesNotContain(".SOEComp", sent[0].f);
            Assert.Contains(".SOEComp", sent[1].f);
            var times = new[] { $"referral-{referrals + 1}.json", $"xray-{xrays + 1}.json", sent[0].f[..^5], sent[1].f[..^5] }
                .Select(f => File.GetLastWriteTimeUtc(Path.Combine(Harness.Store, f))).ToList();
            Assert.Equal(times.OrderBy(t => t), times);

            Assert.Equal("Upload complete.", StandIn.Notifications[postId.GetHashCode()].Text);
            Assert.Empty(Directory.GetFiles(SOMEnterprise.Device.GetDocumentsPath()).Except(documents));
            Assert.Empty(Dal.Conn.Table<Attachment>().ToList());
            Assert.Empty(Dal.Conn.Table<XrayForm>().ToList());
            Assert.Empty(Dal.PatientVisitForms.GetAllPendingUploads());
            Assert.Empty(Dal.PatientVisitForms.GetAllCompletedUploads());
        }

        [Fact]
        public void NothingIsSentWhileUploadIsNotAllowed_NoStartOfflineNorOffWifiWhenWifiOnly_APassStopsWhenTheConnectionGoes()
        {
            Harness.Start();
            int referrals = Received("referral"), started = StandIn.ServicesStarted, wait = Notification.failureWaitTimeMilliSeconds;
            try
            {
                Notification.failureWaitTimeMilliSeconds = 1000;
                CrossConnectivity.ChangeConnectionTypes();
                Harness.Login("patient", "patient3");
                Harness.SubmitVisit("Rash");
                Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(10)));
                Assert.Equal(started, StandIn.ServicesStarted);

                // The patient logs out and asks for uploads on Wi-Fi only; a mobile connection comes.
                Harness.Model(Harness.Shown).PrevPageCommand.Execute(null);
                Harness.Model(((FlyoutPage)Application.Current.MainPage).Flyout).NextDetailPageCommand.Execute("JalteNia.Views.SettingsPage");
                var settings = Harness.WaitShown<Views.SettingsPage>();
                Harness.Model(settings).UploadOnlyOnWifi = true;
                Harness.Model(settings).SaveSettingsCommand.Execute(null);
                CrossConnectivity.ChangeConnectionTypes(ConnectionType.Cellular);
                Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(10)));
                Assert.Equal(started, StandIn.ServicesStarted);

                // Wi-Fi starts a pass that keeps trying a closed port; the connection goes: the pass stops, no failure shown.
                SetAuthorUrl(ClosedPort());
                int stops = StandIn.ServicesStopped;
                CrossConnectivity.ChangeConnectionTypes(ConnectionType.WiFi);
                Assert.True(Harness.Wait(() => StandIn.RunningServices.Count > 0));
                CrossConnectivity.ChangeConnectionTypes();
                Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(30), stops + 1));
                string postId = Dal.PatientVisitForms.GetAllPendingUploads().Single().PostId;
                Assert.False(StandIn.Notifications.ContainsKey(postId.GetHashCode()));
                Assert.Equal(started + 1, StandIn.ServicesStarted);
                Assert.Equal(referrals, Received("referral"));
            }
            finally
            {
                Restore(wait);
            }
        }

        [Fact]
        public void ServerFailureOffersRetryThatSendsTheQueueOnceTheServerAnswers_AStartMeanwhileAddsNoPass()
        {
            Harness.Start();
            int referrals = Received("referral"), wait = Notification.failureWaitTimeMilliSeconds;
            try
            {
                Notification.failureWaitTimeMilliSeconds = 1000;
                int stops = StandIn.ServicesStopped;
                Harness.Login("patient", "patient3");
                Harness.WaitShown<Views.Forms.PatientVisitForm>();
                // The author, stored with the visit at Submit, points at a closed port; a type change comes during the pass.
                Security.CurrentUser.SOEURL = ClosedPort();
                Harness.SubmitVisit("Headache");
                Assert.True(Harness.Wait(() => StandIn.RunningServices.Count > 0));
                CrossConnectivity.ChangeConnectionTypes(ConnectionType.WiFi);
                Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(30), stops + 1));

                string postId = Dal.PatientVisitForms.GetAllPendingUploads().Single().PostId;
                var failure = StandIn.Notifications[postId.GetHashCode()];
                Assert.Equal("Upload failed. Tap Retry to try again.", failure.Text);
                Assert.Equal("Retry", failure.Actions.Single().Title);
                // The server answers again: only the retry sends the queue.
                SetAuthorUrl(Harness.ServerUrl);
                Thread.Sleep(2500);
                Assert.Equal(referrals, Received("referral"));
                Assert.Equal(stops + 1, StandIn.ServicesStopped);

                failure.Actions[0].ActionIntent.Send();
                Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(30), stops + 2));
                Assert.Equal(referrals + 1, Received("referral"));
                Assert.Empty(Dal.PatientVisitForms.GetAllPendingUploads());
                Assert.Equal("Upload complete.", StandIn.Notifications[postId.GetHashCode()].Text);
            }
            finally
            {
                Restore(wait);
            }
        }

        // The server takes the referral but refuses the video, over its request size limit: the file is tried until the failure
        // offers Retry and the pass stops, its row keeping the compressed file; once the server takes it, Retry sends it.
        [Fact]
        public void AFileTheServerRefusesKeepsItsCompressedSourceAndRetrySendsIt()
        {
            Harness.Start();
            var limits = Harness.server.Services.GetRequiredService<IOptions<KestrelServerOptions>>().Value.Limits;
            long? limit = limits.MaxRequestBodySize;
            int referrals = Received("referral"), wait = Notification.failureWaitTimeMilliSeconds, stops = StandIn.ServicesStopped;
            try
            {
                Notification.failureWaitTimeMilliSeconds = 1000;
                Harness.Login("patient", "patient3");
                Harness.SubmitVisit("Swollen ankle", videoSize: 31 << 20);
                Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(60), stops + 1));
                Assert.Equal(referrals + 1, Received("referral"));
                var video = Dal.Attachments.GetAllPendingUploads().Single();
                Assert.True(video.isCompressed && video.source.Contains(".SOEComp") && File.Exists(video.source));
                var failure = StandIn.Notifications[video.PostId.GetHashCode()];
                Assert.Equal("Retry", failure.Actions.Single().Title);

                limits.MaxRequestBodySize = null;
                failure.Actions[0].ActionIntent.Send();
                Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(60), stops + 2));
                Assert.True(File.Exists(Path.Combine(Harness.Store, video.PostId, Path.GetFileName(video.source))));
                Assert.Empty(Dal.Attachments.GetAllPendingUploads());
                Assert.Empty(Dal.PatientVisitForms.GetAllPendingUploads());
            }
            finally
            {
                limits.MaxRequestBodySize = limit;
                Restore(wait);
            }
        }

        // The server takes the referral but cannot store its X-ray form (a folder stands where the file goes), then a queued
        // picture's file is gone from the phone: each is tried until the failure offers Retry and the pass stops.
        [Fact]
        public void AnXrayTheServerCannotStoreAndAFileGoneFromThePhoneEachEndThePassWithRetry()
        {
            Harness.Start();
            int xrays = Received("xray"), wait = Notification.failureWaitTimeMilliSeconds, stops = StandIn.ServicesStopped;
            var blocked = Directory.CreateDirectory(Path.Combine(Harness.Store, $"xray-{xrays + 1}.json")).FullName;
            try
            {
                Notification.failureWaitTimeMilliSeconds = 1000;
                Harness.Login("patient", "patient3");
                Harness.SubmitVisit("Chest pain", "Chest PA");
                Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(30), stops + 1));
                var failure = StandIn.Notifications[Dal.PatientVisitForms.GetAllPendingUploads().Single().PostId.GetHashCode()];
                Assert.Equal("Retry", failure.Actions.Single().Title);
                Directory.Delete(blocked);
                failure.Actions[0].ActionIntent.Send();
                Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(30), stops + 2));
                Assert.Equal(xrays + 1, Received("xray"));
                Assert.Empty(Dal.PatientVisitForms.GetAllPendingUploads());

                CrossConnectivity.ChangeConnectionTypes();
                Harness.SubmitVisit("Chest pain again");
                var picture = Dal.Attachments.GetAllPendingUploads().First(a => !a.isVideo);
                File.Delete(picture.source);
                CrossConnectivity.ChangeConnectionTypes(ConnectionType.WiFi);
                Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(30), stops + 3));
                Assert.Equal("Retry", StandIn.Notifications[picture.PostId.GetHashCode()].Actions.Single().Title);
                Assert.Equal(picture.Id, Dal.Attachments.GetAllPendingUploads().Single().Id);
            }
            finally
            {
                if (Directory.Exists(blocked))
                    Directory.Delete(blocked);
                Restore(wait);
            }
        }

        static string ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"http://127.0.0.1:{port}/";
        }

        // Offline, so no pass runs on until Harness.Start; the wait between tries and the Wi-Fi-only setting as they were.
        static void Restore(int wait)
        {
            CrossConnectivity.ChangeConnectionTypes();
            StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(30));
            Notification.failureWaitTimeMilliSeconds = wait;
            var setting = Dal.Settings.GetSettings();
            setting.UploadOnlyOnWifi = false;
            Dal.Settings.SaveChanges(setting);
        }

        static void SetAuthorUrl(string url)
        {
            var author = Dal.Conn.Table<User>().Single();
            author.SOEURL = url;
            Dal.Users.SaveChanges(author);
        }
    }
}
