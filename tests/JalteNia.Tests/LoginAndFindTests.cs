using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalteNia.DataModels.Models;
using JalteNia.Localization;
using JalteNia.Views;
using JalteNia.Views.Forms;
using SOMEnterprise;
using Xamarin.Forms;
using Xunit;
using static JalteNia.Tests.Harness;

namespace JalteNia.Tests
{
    public class LoginAndFindTests
    {
        static ListView List(Page page) => Find<ListView>(page);

        static dynamic[] Items(Page page) => List(page).ItemsSource.Cast<dynamic>().ToArray();

        static string[] Rows(Page page, string property) => Items(page).Select(i => (string)i.GetType().GetProperty(property).GetValue(i)).ToArray();

        // Browse from the search page: the site list, once all five sites are in it.
        static SelectSiteForm BrowseSites()
        {
            Press(WaitShown<BrowsePatientForm>(), AppResources.Browse);
            var sites = WaitShown<SelectSiteForm>();
            Assert.True(Wait(() => Items(sites).Length == 5));
            return sites;
        }

        static void Pick(Page page, Func<dynamic, bool> match) => List(page).SelectedItem = Items(page).First(match);

        static void PointAt(string url)
        {
            var setting = Dal.Settings.GetSettings();
            setting.SOEURL = url;
            Dal.Settings.SaveChanges(setting);
        }

        static Entry Fill(LoginPage login, string username, string password)
        {
            Find<Entry>(login, e => !e.IsPassword).Text = username;
            var entry = Find<Entry>(login, e => e.IsPassword);
            entry.Text = password;
            return entry;
        }

        static LoginPage OpenLogin()
        {
            Model(WaitShown<InitialOptionsPage>()).NextDetailPageCommand.Execute("JalteNia.Views.LoginPage");
            return WaitShown<LoginPage>();
        }

        [Fact]
        public void StaffLogsInFromTheButtonLogsOutAndAgainFromThePasswordEntryOnTheSameUserRow()
        {
            Start();
            var login = OpenLogin();
            Fill(login, "doctor", "doctor1");
            Press(login, AppResources.Login);
            var browse = WaitShown<BrowsePatientForm>();
            Assert.IsType<NavigationPage>(Application.Current.MainPage);
            var user = Assert.Single(Dal.Conn.Table<User>().ToList());
            Assert.Equal(("doctor", "doctor1", "Staff", 1, ServerUrl), (user.Username, user.Password, user.Role, user.EnterpriseUserId, user.SOEURL));
            Assert.False(Security.CurrentUserIsPatient);

            Press(browse, AppResources.Logout);
            Assert.IsType<MainPage>(Application.Current.MainPage);
            Fill(WaitShown<LoginPage>(), "doctor", "doctor1").SendCompleted();
            WaitShown<BrowsePatientForm>();
            Assert.Equal(user.Id, Assert.Single(Dal.Conn.Table<User>().ToList()).Id);
            Assert.Equal(user.Id, Dal.Users.GetByUsernameAndSite("doctor", ServerUrl).Id);
        }

        [Fact]
        public void PatientLogsInToTheVisitFormShowingThemselves()
        {
            Start();
            Login("patient", "patient3");
            var form = WaitShown<PatientVisitForm>();
            Assert.Equal("Dlamini, Peter (HC-0102)", Model(form).CurrentPatientInfoDisplay);
            Assert.NotNull(Find<Label>(form, l => l.Text == "Dlamini, Peter (HC-0102)"));
            Assert.Equal(102, Security.CurrentPatientID);
            var user = Dal.Users.GetByUsernameAndSite("patient", ServerUrl);
            Assert.Equal(("Patient", 102, "HC-0102", "Peter", "Dlamini"), (user.Role, user.PatientId, user.VisibleId, user.FirstName, user.LastName));
        }

        // A refused sign-in (401), an empty field (no request) and an unreachable server (the exception) all end in the error text.
        [Fact]
        public void WrongPasswordEmptyFieldOrUnreachableServerShowsTheErrorAndStays()
        {
            Start();
            foreach (var (name, pass, url) in new[] { ("doctor", "wrong", ServerUrl), ("", "doctor1", ServerUrl), ("doctor", "doctor1", "http://127.0.0.1:9/") })
            {
                PointAt(url);
                var login = OpenLogin();
                Fill(login, name, pass);
                Press(login, AppResources.Login);
                Assert.True(Wait(() => Model(login).LoginErrorText == AppResources.LoginError));
                Assert.True(Find<Label>(login, l => l.Text == AppResources.LoginError).IsVisible);
                Assert.Same(login, Shown);
                Model(login).NextDetailPageCommand.Execute("JalteNia.Views.InitialOptionsPage");
            }
            Assert.Empty(Dal.Conn.Table<User>().ToList());
        }

        [Fact]
        public void SearchListsMatchesWithSiteNamesAndAnEmptyTermShowsTheError()
        {
            Start();
            Login("doctor", "doctor1");
            var browse = WaitShown<BrowsePatientForm>();
            Press(browse, AppResources.Search);
            Assert.True(Model(browse).IsPatientSearchError);
            Assert.True(Find<Label>(browse, l => l.Text == AppResources.PatientSearchError).IsVisible);
            Assert.Same(browse, Shown);

            Find<Entry>(browse).Text = "AN";
            Press(browse, AppResources.Search);
            var select = WaitShown<SelectPatientForm>();
            Assert.True(Wait(() => Items(select).Length == 2));
            Assert.Equal(new[] { "Banda, Grace (Hill Outpost)", "Mokoena, Anna (Hill Clinic)" }, Rows(select, "LastAndFirstnameAndSiteName"));
            Assert.NotNull(Find<Label>(select, l => l.Text == AppResources.TitleSearchResults));
        }

        [Fact]
        public void BrowseSitesByNamePickASiteSortItsPatientsAndPickOne()
        {
            Start();
            Login("doctor", "doctor1");
            var sites = BrowseSites();
            Assert.Equal(new[] { "Gaborone", "Gaborone West", "Hill Clinic", "Hill Outpost", "North Region" }, Rows(sites, "Name"));

            Press(sites, AppResources.Back);
            sites = BrowseSites();
            Pick(sites, s => s.Name == "Hill Clinic");
            var select = WaitShown<SelectPatientForm>();
            List(sites).SelectedItem = null; // a cleared selection opens nothing
            Assert.Same(select, Shown);
            Assert.True(Wait(() => Items(select).Length == 2));
            Assert.Equal(new[] { "Dlamini, Peter", "Mokoena, Anna" }, Rows(select, "LastAndFirstnameAndSiteName"));
            Assert.NotNull(Find<Label>(select, l => l.Text == "Hill Clinic"));
            Assert.NotNull(Find<Label>(select, l => l.Text == AppResources.TitleSelectPatientForm));
            Assert.False(Find<Label>(select, l => l.Text == AppResources.NoPatientsFound).IsVisible);

            Press(select, AppResources.SortByVisibleId);
            Assert.Equal(new[] { "HC-0101", "HC-0102" }, Rows(select, "VisibleId"));
            Press(select, AppResources.SortByLastname);
            Assert.Equal(new[] { "HC-0102", "HC-0101" }, Rows(select, "VisibleId"));

            Pick(select, p => p.VisibleId == "HC-0102");
            var form = WaitShown<PatientVisitForm>();
            Assert.Equal("Dlamini, Peter (HC-0102)", Model(form).CurrentPatientInfoDisplay);
            Assert.Equal(102, Security.CurrentPatientID);
            List(select).SelectedItem = null;
            Assert.Same(form, Shown);
        }

        [Fact]
        public void ASiteWithNoPatientsShowsTheEmptyMessage()
        {
            Start();
            Login("doctor", "doctor1");
            var sites = BrowseSites();
            Pick(sites, s => s.Name == "North Region");
            var select = WaitShown<SelectPatientForm>();
            Assert.True(Wait(() => Find<Label>(select, l => l.Text == AppResources.NoPatientsFound).IsVisible));
            Assert.Empty(Items(select));
        }

        // The server's own replacement run apart: first its tokens are refused (it restarted and the password changed there),
        // then it is gone. The pages get CRACMethods' default replies: empty lists.
        [Fact]
        public async Task RefusedTokenAndUnreachableServerReachThePagesAsEmptyLists()
        {
            Start();
            var dir = Directory.CreateDirectory(Path.Combine(Home, "crac")).FullName;
            var data = Path.Combine(dir, "data.json");
            File.WriteAllText(data, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")).Replace("doctor1", "changed"));
            var first = CracServer.Server.Build(new[] { "--urls", "http://127.0.0.1:0", "--store", dir, "--Logging:LogLevel:Default", "Warning" });
            await first.StartAsync();
            var url = first.Urls.First() + "/";
            PointAt(url);
            Login("doctor", "doctor1");
            Press(BrowseSites(), AppResources.Back);
            await first.StopAsync();

            var again = CracServer.Server.Build(new[] { "--urls", url.TrimEnd('/'), "--data", data, "--store", dir, "--Logging:LogLevel:Default", "Warning" });
            await again.StartAsync();
            foreach (var server in new[] { again, null })
            {
                Press(WaitShown<BrowsePatientForm>(), AppResources.Browse);
                var sites = WaitShown<SelectSiteForm>();
                Assert.True(Wait(() => !(bool)Model(sites).ShowActivityIndicator));
                Assert.Empty(Items(sites));
                Press(sites, AppResources.Back);
                Find<Entry>(WaitShown<BrowsePatientForm>()).Text = "anna";
                Press(Shown, AppResources.Search);
                var select = WaitShown<SelectPatientForm>();
                Assert.True(Wait(() => Find<Label>(select, l => l.Text == AppResources.NoPatientsFound).IsVisible));
                Model(select).PreviousPage(null);
                if (server != null)
                    await server.StopAsync();
            }
        }
    }
}
