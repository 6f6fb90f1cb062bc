using Android;
using JalteNia.Views;
using SOMEnterprise;
using Xamarin.Forms;
using Xunit;

namespace JalteNia.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsInitialOptionsInTheFlyoutAndRunsAnEmptyUploadPass()
        {
            int stops = StandIn.ServicesStopped;
            Harness.Start(false);

            Assert.Equal(Application.Current.Resources["SOEURL"], Dal.Settings.GetSettings().SOEURL);
            var flyout = Assert.IsType<MainPage>(Application.Current.MainPage);
            Assert.IsType<MainMenuPage>(flyout.Flyout);
            Assert.IsType<InitialOptionsPage>(Harness.Shown);
            Assert.True(StandIn.ServicesStopped > stops);
            Assert.Empty(Dal.PatientVisitForms.GetAllPendingUploads());
        }
    }
}
