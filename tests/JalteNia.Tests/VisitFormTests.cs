using System;
using System.IO;
using System.Linq;
using System.Threading;
using AiForms.Layouts;
using Android;
using JalteNia.Localization;
using JalteNia.Renderers;
using JalteNia.Views;
using JalteNia.Views.Forms;
using SOMEnterprise;
using Xamarin.Forms;
using Xunit;
using static JalteNia.Tests.Harness;

namespace JalteNia.Tests
{
    public class VisitFormTests
    {
        static readonly string Dir = Directory.CreateDirectory(Path.Combine(Home, "VisitFormTests")).FullName;
        static readonly byte[] Media = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };

        // The patient's visit form; the stand-in camera hands back copies of a file of ours.
        static PatientVisitForm PatientForm()
        {
            Start();
            Login("patient", "patient3");
            File.WriteAllBytes(Path.Combine(Dir, "media.jpg"), Media);
            Environment.SetEnvironmentVariable("MEDIA_STANDIN_FILE", Path.Combine(Dir, "media.jpg"));
            return WaitShown<PatientVisitForm>();
        }

        static void Tap(View v)
        {
            var tap = v.GestureRecognizers.OfType<TapGestureRecognizer>().First();
            tap.Command.Execute(tap.CommandParameter);
        }

        static void Next(PatientVisitForm page) => Tap(Find<Frame>(page, f => f.Content is FAIconLabel l && l.Text == FAIconLabel.Icon.Arrow_Right));
        static XrayFormPage Xray(SelectFormPage page)
        {
            Tap(Find<Frame>(page, f => All(f).OfType<Label>().Any(l => l.Text == "X-ray form")));
            return Wait(() => Shown as XrayFormPage);
        }
        static RepeatableWrapLayout Tiles(Page page) => Find<RepeatableWrapLayout>(page);

        static void Select(Page page, Func<dynamic, bool> match)
        {
            var list = Find<ListView>(page);
            // retried while the list is still being filled
            list.SelectedItem = Wait(() => { try { return list.ItemsSource?.Cast<object>().FirstOrDefault(i => match(i)); } catch (InvalidOperationException) { return null; } });
        }

        static PatientVisitForm3 Reason(PatientVisitForm2 page, string text)
        {
            Find<Editor>(page).Text = text;
            Assert.True(Wait(() => Dal.PatientVisitForms.GetLastActive().VisitReason == text));
            Press(page, AppResources.Next);
            return WaitShown<PatientVisitForm3>();
        }

        // The patient logs in on the LoginPage shown after a logout.
        static void LoginAgain()
        {
            dynamic login = Model(WaitShown<LoginPage>());
            login.Username = "patient";
            login.Password = "patient3";
            login.TryLoginCommand.Execute(null);
        }

        static byte[] Plain(string encrypted)
        {
            var copy = Path.Combine(Dir, Path.GetFileName(encrypted));
            File.Copy(encrypted, copy, true);
            Security.Encryption.DecryptFile(copy);
            return File.ReadAllBytes(copy);
        }

        static void AssertTiles(Page page, params bool[] videos)
        {
            Assert.Equal(videos.Length, Tiles(page).Children.Count);
            for (int i = 0; i < videos.Length; i++)
            {
                var tile = (Grid)Tiles(page).Children[i];
                var shown = new MemoryStream();
                ((StreamImageSource)tile.Children.OfType<Image>().Single().Source).Stream(CancellationToken.None).Result.CopyTo(shown);
                Assert.Equal(Media, shown.ToArray());
                Assert.Equal(videos[i], tile.Children.OfType<FAIconLabel>().Single().IsVisible);
            }
        }

        [Fact]
        public void AttachMovesEncryptsAndSavesEachCaptureAndShowsItsTile()
        {
            var page = PatientForm();
            dynamic vm = Model(page);
            vm.TakePictureCommand.Execute(null);
            vm.SelectPictureCommand.Execute(null);
            vm.TakeVideoCommand.Execute(null);
            vm.SelectVideoCommand.Execute(null);
            Assert.True(Wait(() => Tiles(page).Children.Count == 4));
            AssertTiles(page, false, false, true, true);
            var saved = Dal.PatientVisitForms.GetLastActive().Attachments.OrderBy(a => a.Id).ToList();
            Assert.Equal(new[] { false, false, true, true }, saved.Select(a => a.isVideo));
            foreach (var a in saved) // moved out of the capture folder, file and thumbnail encrypted
            {
                Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), a.title)));
                Assert.Equal(Media, Plain(a.source));
                Assert.Equal(Media, Plain(a.thumbnail));
            }

            vm.PrevPageCommand.Execute(null); // a patient's back logs out; logging in again reopens the form
            LoginAgain();
            page = WaitShown<PatientVisitForm>();
            AssertTiles(page, false, false, true, true);

            Environment.SetEnvironmentVariable("MEDIA_STANDIN_FILE", null);
            Model(page).TakePictureCommand.Execute(null);
            Model(page).SelectVideoCommand.Execute(null);
            Assert.Equal(4, Tiles(page).Children.Count);
            Assert.Equal(4, Dal.PatientVisitForms.GetLastActive().Attachments.Count);
        }

        [Fact]
        public void TileActionsCopyADecryptedFileToTheGalleryAndDeleteOnlyAfterYes()
        {
            var page = PatientForm();
            Model(page).TakePictureCommand.Execute(null);
            Model(page).TakeVideoCommand.Execute(null);
            Assert.True(Wait(() => Tiles(page).Children.Count == 2));
            var saved = Dal.PatientVisitForms.GetLastActive().Attachments.OrderBy(a => a.Id).ToList();
            void Act(int tile, string action, bool? confirm = null)
            {
                Tap(Tiles(page).Children[tile]);
                Assert.NotNull(StandIn.WaitForActionSheet(TimeSpan.FromSeconds(10)));
                StandIn.Choose(action);
                if (confirm == null)
                    return;
                Assert.NotNull(StandIn.WaitForAlert(TimeSpan.FromSeconds(10)));
                StandIn.Answer(confirm.Value);
            }
            byte[] Copied(string folder, string name) => Wait(() => File.Exists(Path.Combine(Home, folder, name))) ? File.ReadAllBytes(Path.Combine(Home, folder, name)) : null;

            Act(0, AppResources.CopyToGalleryButtonText);
            Act(1, AppResources.CopyToGalleryButtonText);
            Assert.Equal(Media, Copied("Pictures", saved[0].title));
            Assert.Equal(Media, Copied("Movies", saved[1].title));

            Act(0, AppResources.DeleteItemButtonText, false);
            Assert.Equal(2, Tiles(page).Children.Count);
            Assert.True(File.Exists(saved[0].source));
            Act(0, AppResources.DeleteItemButtonText, true);
            Assert.True(Wait(() => Tiles(page).Children.Count == 1));
            AssertTiles(page, true);
            Assert.False(File.Exists(saved[0].source) || File.Exists(saved[0].thumbnail));
            Assert.Null(Dal.Attachments.GetById(saved[0].Id));
            Assert.Equal(saved[1].Id, Dal.PatientVisitForms.GetLastActive().Attachments.Single().Id);
        }

        [Fact]
        public void VisitReasonIsSavedAfterTypingStopsAndIsNeededForTheLastPage()
        {
            Next(PatientForm()); // not a Botswana site or user: straight to the reason
            var page = WaitShown<PatientVisitForm2>();
            dynamic vm = Model(page);
            Press(page, AppResources.Next);
            string trigger = vm.ReasonForVisitBehaviorTrigger;
            Press(page, AppResources.Next);
            Assert.False(string.IsNullOrEmpty(trigger));
            Assert.NotEqual(trigger, (string)vm.ReasonForVisitBehaviorTrigger);
            Assert.Same(page, Shown);

            foreach (var text in new[] { "C", "Co", "Cou" })
                Find<Editor>(page).Text = text;
            Assert.Null(Dal.PatientVisitForms.GetLastActive().VisitReason);
            Reason(page, "Cough");
        }

        [Fact]
        public void XrayFormOfABotswanaUserIsKeptOnBackAndNextWithMineWorkOnlyForYes()
        {
            Start();
            Login("nurse.bw", "nurse2");
            Model(WaitShown<BrowsePatientForm>()).PatientSearch = "Kabo";
            Model(Shown).SearchCommand.Execute(null);
            Select(WaitShown<SelectPatientForm>(), p => p.PatientId == 104);
            Next(WaitShown<PatientVisitForm>());
            var select = WaitShown<SelectFormPage>();
            Entry Field(Page p, string name) => Find<Entry>(p, e => e.Placeholder == name);
            Picker Mine(Page p) => Find<Picker>(p, x => x.Title == "History of working in a mine");
            (string, string, string, string) Saved() => Dal.PatientVisitForms.GetLastActive().XrayForm is var x
                ? (x.HealthFacility, x.FormType, x.HistOfMineWork, x.HistOfMineWorkOther) : default;

            var xray = Xray(select);
            Field(xray, "Health facility").Text = "Gaborone West";
            Find<Picker>(xray, x => x.Title == "Form type").SelectedIndex = 1;
            Assert.False(Field(xray, "Mine work details").IsVisible);
            Mine(xray).SelectedIndex = 0;
            Assert.True(Field(xray, "Mine work details").IsVisible);
            Field(xray, "Mine work details").Text = "Jwaneng";
            Press(xray, AppResources.Back);
            Assert.Same(select, Shown);
            Assert.Equal(("Gaborone West", "Urgent", "Yes", "Jwaneng"), Saved());

            xray = Xray(select);
            Assert.Equal("Gaborone West", Field(xray, "Health facility").Text);
            Assert.Equal("Yes", Mine(xray).SelectedItem);
            Assert.Equal("Jwaneng", Field(xray, "Mine work details").Text);
            Mine(xray).SelectedIndex = 1;
            Assert.False(Field(xray, "Mine work details").IsVisible);
            Press(xray, AppResources.Next);
            WaitShown<PatientVisitForm2>();
            Assert.Equal(("Gaborone West", "Urgent", "No", ""), Saved());
        }

        [Fact]
        public void SubmitStampsFormAndAttachmentsStartsTheUploadAndGivesAPatientANewForm()
        {
            var page = PatientForm();
            Model(page).TakePictureCommand.Execute(null);
            Model(page).SelectVideoCommand.Execute(null);
            Next(page);
            var last = Reason(WaitShown<PatientVisitForm2>(), "Cough");
            int started = StandIn.ServicesStarted;
            Dal.uploadLock.Wait(); // the upload pass waits until the stamps are read
            try
            {
                Press(last, AppResources.Submit);
                var again = WaitShown<PatientVisitForm>();
                Assert.NotSame(page, again);
                Assert.Empty(Dal.PatientVisitForms.GetLastActive().Attachments);
                Assert.True(Wait(() => StandIn.ServicesStarted > started));
                var sent = Assert.Single(Dal.PatientVisitForms.GetAllPendingUploads());
                Assert.Equal(("Cough", 102, ServerUrl, "patient", 2), (sent.VisitReason, sent.PatientID, sent.SOEURL, sent.Author.Username, sent.TotalAttachments));
                Assert.Equal(new[] { 1, 2 }, sent.Attachments.Select(a => a.AttachmentInstanceCount).OrderBy(n => n));
                Assert.All(sent.Attachments, a => Assert.Equal((sent.PostId, ServerUrl, "patient", 2), (a.PostId, a.SOEURL, a.Author.Username, a.TotalAttachments)));
            }
            finally
            {
                Dal.uploadLock.Release();
            }
            Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(60)));
        }

        [Fact]
        public void StaffAtABotswanaSiteGetTheXrayStepThenTheFirstPageAndLeaveNoSiteToTheNextLogin()
        {
            Start();
            Login("doctor", "doctor1");
            Model(WaitShown<BrowsePatientForm>()).BrowseCommand.Execute(null);
            Select(WaitShown<SelectSiteForm>(), s => s.Name == "Gaborone West");
            Select(WaitShown<SelectPatientForm>(), p => p.PatientId == 104);
            Next(WaitShown<PatientVisitForm>());
            Press(Xray(WaitShown<SelectFormPage>()), AppResources.Next);
            var last = Reason(WaitShown<PatientVisitForm2>(), "Chest pain");
            Dal.uploadLock.Wait();
            try
            {
                Press(last, AppResources.Submit);
                Model(WaitShown<BrowsePatientForm>()).GoToLoginPageCommand.Execute(null);
                var sent = Assert.Single(Dal.PatientVisitForms.GetAllPendingUploads());
                Assert.Equal((104, "doctor"), (sent.PatientID, sent.Author.Username));
                Assert.NotNull(sent.XrayForm);
            }
            finally
            {
                Dal.uploadLock.Release();
            }
            Assert.True(StandIn.WaitForServicesToStop(TimeSpan.FromSeconds(60)));

            LoginAgain(); // the site chosen in the staff session is not the patient's
            Next(WaitShown<PatientVisitForm>());
            WaitShown<PatientVisitForm2>();
        }
    }
}
