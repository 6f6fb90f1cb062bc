/*
 * Backs the patient search screen. Search validates the typed text, stores it in the shared
 * SOMEnterprise.Security.CurrentSearchTerm and moves to the patient selection form. Browse instead
 * clears that term and moves to site selection. Search also resets the shared current-site fields
 * first. PatientSearch, IsPatientSearchError and PatientSearchErrorText are chained, so entering
 * text clears the error and the error flag drives the message shown. A third command replaces the
 * root page to return to the login page.
 */
using Xamarin.Forms;
using System.Windows.Input;

using SOMEnterprise;
using JalteNia.Localization;
using SOMobileEnterprise.Models;
using static JalteNia.RestAPI.CRACResponse;
using JalteNia.Views;
using JalteNia.Views.Forms;

namespace JalteNia.ViewModels.Forms
{
    // ViewModel for the BrowsePatientForm
    public class BrowsePatientFormViewModel : FormBaseViewModel
    {

        private string _patientSearch;
        public string PatientSearch
        {
            get
            {
                return _patientSearch;
            }
            set
            {
                _patientSearch = value;
                RaisePropertyChangedEvent("PatientSearch");
                // Only a non-empty value clears the error; emptying the box again leaves the error
                // as it was, so the error is set again only through Search.
                if (!string.IsNullOrEmpty(value))
                {
                    IsPatientSearchError = false;
                }
            }
        }

        private Color _patientSearchTextColor;
        public Color PatientSearchTextColor
        {
            get
            {
                return _patientSearchTextColor;
            }
            set
            {
                _patientSearchTextColor = value;
                RaisePropertyChangedEvent("PatientSearchTextColor");
            }
        }

        private bool _isPatientSearchError;
        public bool IsPatientSearchError
        {
            get
            {
                return _isPatientSearchError;
            }
            set
            {
                _isPatientSearchError = value;
                // The message text follows the flag: true shows the localized PatientSearchError
                // and false empties it, and the PatientSearchErrorText setter raises its own
                // change event.
                PatientSearchErrorText = (value ? AppResources.PatientSearchError : "");
                RaisePropertyChangedEvent("IsPatientSearchError");
            }
        }

        private string _patientSearchErrorText;
        public string PatientSearchErrorText
        {
            get
            {
                return _patientSearchErrorText;
            }
            set
            {
                _patientSearchErrorText = value;
                RaisePropertyChangedEvent("PatientSearchErrorText");
            }
        }
        public ICommand SearchCommand
        {
            get
            {
                // Each read of the property builds a new DelegateCommand bound to Search, and the
                // other command properties here work the same way.
                return new DelegateCommand(Search);
            }
        }

        public async void Search()
        {
            // clear all site options (only needed for site forms)
            SOMEnterprise.Security.CurrentSiteID = -1;
            SOMEnterprise.Security.CurrentSitename = "";
            SOMEnterprise.Security.CurrentSiteIsBotswanaSite = false;
            ShowActivityIndicator = true;
            // An empty or null term sets the error and stays on this page; the site fields above
            // have already been cleared in either case.
            if (string.IsNullOrEmpty(PatientSearch))
            {
                IsPatientSearchError = true;
            }
            else
            {
                IsPatientSearchError = false;
                // move to filter and sort patient for this site page
                SOMEnterprise.Security.CurrentSearchTerm = PatientSearch;
                NextPage("JalteNia.Views.Forms.SelectPatientForm");
            }
            ShowActivityIndicator = false;

        }

        public ICommand BrowseCommand
        {
            get
            {
                return new DelegateCommand(Browse);
            }
        }

        public async void Browse()
        {
            ShowActivityIndicator = true;
            // Move to the SelectSite Form without a search term
            SOMEnterprise.Security.CurrentSearchTerm = "";
            NextPage("JalteNia.Views.Forms.SelectSiteForm");
            ShowActivityIndicator = false;
        }


        public BrowsePatientFormViewModel() : base()
        {
        }

        public ICommand GoToLoginPageCommand
        {
            get
            {
                return new DelegateCommand(GoToLoginPage);
            }
        }

        public void GoToLoginPage(object p)
        {
            // The whole root page is replaced rather than popped, and only then is the login page
            // requested as its detail.
            Application.Current.MainPage = new MainPage();
            NextDetailPage("JalteNia.Views.LoginPage");
        }
    }
}
