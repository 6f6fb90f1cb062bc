using System.Windows.Input;
using JalteNia.DataModels.Models;
using JalteNia.Localization;
using JalteNia.RestAPI;
using SOMEnterprise;
using SOMobileEnterprise.Models;
using Xamarin.Forms;

namespace JalteNia.ViewModels
{
    public class LoginPageViewModel : FormBaseViewModel
    {
        public string Username { get; set; }
        public string Password { get; set; }

        private string _loginErrorText;
        public string LoginErrorText
        {
            get
            {
                return _loginErrorText;
            }
            set
            {
                _loginErrorText = value;
                RaisePropertyChangedEvent("LoginErrorText");
            }
        }

        public ICommand TryLoginCommand
        {
            get
            {
                return new DelegateCommand(TryLogin);
            }
        }

        public async void TryLogin()
        {
            LoginErrorText = "";
            CRACResponse.AuthResponse auth = null;
            if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password))
            {
                ShowActivityIndicator = true;
                auth = await new CRACMethods().AuthRequest(new CRACRequest.AuthRequest { Username = Username, Password = Password }, Security.SOEURL);
                ShowActivityIndicator = false;
            }
            if (string.IsNullOrEmpty(auth?.AuthToken))
            {
                LoginErrorText = AppResources.LoginError;
                return;
            }

            User user = Dal.Users.GetByUsernameAndSite(Username, Security.SOEURL) ?? new User();
            user.EnterpriseUserId = auth.UserID;
            user.Username = Username;
            user.Password = Password;
            user.SOEURL = Security.SOEURL;
            user.IsBotswanaUser = auth.IsBotswanaUser;
            user.PatientId = auth.PatientID;
            user.Role = auth.IsPatient ? "Patient" : "Staff";
            user.VisibleId = auth.PatientVisibleId;
            user.FirstName = auth.PatientFirstname;
            user.LastName = auth.PatientLastname;
            Dal.Users.SaveChanges(user);

            Security.CurrentUser = user;
            Security.CurrentUserIsPatient = auth.IsPatient;
            // A new session starts with no site chosen.
            Security.CurrentSiteID = -1;
            Security.CurrentSitename = "";
            Security.CurrentSiteIsBotswanaSite = false;
            Page firstPage;
            if (auth.IsPatient)
            {
                Security.CurrentPatientID = auth.PatientID;
                Security.ChangeCurrentPatient(auth.PatientFirstname, auth.PatientLastname, auth.PatientVisibleId);
                firstPage = new Views.Forms.PatientVisitForm();
            }
            else
            {
                firstPage = Bus.GetInitialFormAfterLogin();
            }
            NavigationPage.SetHasNavigationBar(firstPage, false);
            Application.Current.MainPage = new NavigationPage(firstPage);
        }
    }
}
