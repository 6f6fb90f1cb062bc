/*
 * Fills and orders the patient list shown after a search or a site selection. GetPatients reads
 * the current user and SOMEnterprise.Security.CurrentSearchTerm, which the browse screen sets to
 * the typed text or to an empty string. It asks the REST API for matching patients, sorts them by
 * name and wraps each in a PatientListViewInfo for display. The two sort commands reorder the same
 * collection in place and share the IsSortedByLastName flag, whose setter also swaps the two
 * button colors between the Primary and Secondary resources. IsEmptyList and IsNotEmptyList drive
 * the empty-list message.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;

using SOMEnterprise;
using Xamarin.Forms;
using JalteNia.Localization;
using SOMobileEnterprise.Models;
using static JalteNia.RestAPI.CRACResponse;

namespace JalteNia.ViewModels.Forms
{
    // ViewModel for the SelectPatientForm
    public class SelectPatientFormViewModel : FormBaseViewModel
    {

        #region UI Modal Properties
        /// <summary>
        /// Read straight from the shared security state each time; no change event is raised for it
        /// here.
        /// </summary>
        public string CurrentSitename
        {
            get
            {
                return SOMEnterprise.Security.CurrentSitename;
            }
        }


        public class PatientListViewInfo
        {
            public int PatientId { get; set; }

            public string Firstname { get; set; }
            public string Lastname { get; set; }
            public string VisibleId { get; set; }

            public string LastAndFirstnameAndSiteName { get; set; }
            public string SiteName { get; set; }


            /// <param name="displaySiteNameInName">
            /// Append the site name to the displayed name (used when patientResponse came from a general search).
            /// </param>
            public PatientListViewInfo(PatientResponse patientResponse, bool displaySiteNameInName)
            {
                PatientId = patientResponse.PatientID;

                Firstname = patientResponse.FirstName;
                Lastname = patientResponse.LastName;

                VisibleId = patientResponse.VisibleID;

                SiteName = patientResponse.SiteName;

                // Example: LastName "Aa", FirstName "Bb" and SiteName "S1" with the flag on give
                // "Aa, Bb (S1)". An empty FirstName drops the comma part, giving "Aa (S1)", and
                // with the flag off the site part is left out.
                LastAndFirstnameAndSiteName = patientResponse.LastName + (string.IsNullOrEmpty(patientResponse.FirstName) ? "" : ", " + patientResponse.FirstName) + (displaySiteNameInName ? (" (" + patientResponse.SiteName + ")") : "");

                



            }
        }

        private ObservableCollection<PatientListViewInfo> _Patients;
        public ObservableCollection<PatientListViewInfo> Patients
        {
            get
            {
                if (_Patients == null)
                {
                    _Patients = new ObservableCollection<PatientListViewInfo>();
                }
                return _Patients;
            }
            set
            {
                _Patients = value;
                RaisePropertyChangedEvent("Patients");
            }
        }

        private bool _isSortedByLastName;
        public bool IsSortedByLastName
        {
            get
            {
                return _isSortedByLastName;
            }
            set
            {
                // Setting the flag recolors the buttons: the active sort's button takes the
                // Secondary resource color and the other takes Primary. Both keys must exist in
                // the application resources, or the lookup throws.
                _isSortedByLastName = value;
                // Change the sort buttons UI
                if (_isSortedByLastName)
                {
                    SortByLastnameBGColor = (Color)Application.Current.Resources["Secondary"];
                    SortByVisibleIdBGColor = (Color)Application.Current.Resources["Primary"];
                }
                else
                {
                    SortByLastnameBGColor = (Color)Application.Current.Resources["Primary"];
                    SortByVisibleIdBGColor = (Color)Application.Current.Resources["Secondary"];
                }
                RaisePropertyChangedEvent("IsSortedByLastName");
            }
        }


        private Color _sortByLastnameBGColor;
        public Color SortByLastnameBGColor
        {
            get
            {
                return _sortByLastnameBGColor;
            }
            set
            {
                _sortByLastnameBGColor = value;
                RaisePropertyChangedEvent("SortByLastnameBGColor");
            }
        }

        private Color _sortByVisibleIdBGColor;
        public Color SortByVisibleIdBGColor
        {
            get
            {
                return _sortByVisibleIdBGColor;
            }
            set
            {
                _sortByVisibleIdBGColor = value;
                RaisePropertyChangedEvent("SortByVisibleIdBGColor");
            }
        }

        #endregion UI Modal Properties
        #region Constructor
        public SelectPatientFormViewModel() : base()
        {
        }
        #endregion Constructor

        // Empty message properties
        private bool _isEmptyList;
        public bool IsEmptyList
        {
            get
            {
                return _isEmptyList;
            }
            set
            {
                _isEmptyList = value;
                RaisePropertyChangedEvent("IsEmptyList");
                RaisePropertyChangedEvent("IsNotEmptyList");
            }
        }
        /// <summary>
        /// Its change event is raised by the IsEmptyList setter.
        /// </summary>
        public bool IsNotEmptyList
        {
            get
            {
                return !IsEmptyList;
            }
        }



        // AsyncCall to the Rest API
        public async void GetPatients()
        {
            ShowActivityIndicator = true;
            // A new collection replaces the old one first, so the previous results disappear while
            // the request is pending.
            Patients = new ObservableCollection<PatientListViewInfo>();

            List<PatientResponse> pResponse = await new JalteNia.RestAPI.CRACMethods().PatientRequest(SOMEnterprise.Security.CurrentUser, SOMEnterprise.Security.CurrentSearchTerm);

            // A null response and an empty list both count as empty.
            if (pResponse != null && pResponse.Count > 0)
            {
                IsEmptyList = false;
            }
            else
            { 
                IsEmptyList = true;
            }

            // Resets the sort state to last name, so pressing the last-name button does nothing
            // until the VisibleId sort has been used.
            IsSortedByLastName = true;
            // The default key always includes the site name, whether or not it is shown. The
            // null-conditional keeps a null response null, so the loop below is skipped.
            pResponse = pResponse?.OrderBy(x => x.LastName + (string.IsNullOrEmpty(x.FirstName) ? "" : ", " + x.FirstName) + " (" + x.SiteName +")").ToList(); // default

            if (pResponse != null)
            {
                bool displaySiteName = (string.IsNullOrEmpty(SOMEnterprise.Security.CurrentSearchTerm) == false); // is a search, so displaySiteName must be true.
                foreach (PatientResponse p in pResponse)
                {
                    Patients.Add(new PatientListViewInfo(p, displaySiteName));
                }
            }
            ShowActivityIndicator = false;
        }

        #region Sort buttons
        public ICommand SortByLastnameCommand
        {
            get
            {
                return new DelegateCommand(SortByLastname);
            }
        }

        private async void SortByLastname()
        {
            // Only sorts when switching from the VisibleId order; pressing the active button again
            // does nothing.
            if (IsSortedByLastName == false)
            {
                IsSortedByLastName = true;
                // This key always joins Lastname, ", ", Firstname and the site in brackets; with
                // an empty Firstname it reads "Aa,  (S1)".
                List<PatientListViewInfo> patientsByLastname = Patients.OrderBy(x => x.Lastname + ", " + x.Firstname + " (" + x.SiteName + ")").ToList();

                // The existing collection is cleared and refilled rather than replaced, so the
                // bound view receives the change notifications of that same instance.
                Patients.Clear();
                foreach (PatientListViewInfo p in patientsByLastname)
                {
                    Patients.Add(p);
                }
            }
        }







        public ICommand SortByVisibleIdCommand
        {
            get
            {
                return new DelegateCommand(SortByVisibleId);
            }
        }

        private async void SortByVisibleId()
        {
            if (IsSortedByLastName == true)
            {
                IsSortedByLastName = false;
                // VisibleId is compared as a string, so for example "10" sorts before "9".
                List<PatientListViewInfo> patientsByVisibleId = Patients.OrderBy(x => x.VisibleId).ToList();

                Patients.Clear();
                foreach (PatientListViewInfo p in patientsByVisibleId)
                {
                    Patients.Add(p);
                }
            }
        }
        #endregion Sort buttons
    }
}
