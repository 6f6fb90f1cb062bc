/*
 * Backs the X-ray request form page. Its bound properties are loaded from the XrayForm of the last
 * active PatientVisitForm when the view model is built. They are written back to that stored form
 * whenever the user leaves by the previous or next command. The mine-work picker drives
 * showAddtnlInfo, and the extra-information text is kept only while that picker reads "Yes".
 * Nothing here talks to the server; the stored form is the only state shared with other pages.
 */
using JalteNia.DataModels.Models.FormModels;
using SOMobileEnterprise.Models;
using System.Windows.Input;

namespace JalteNia.ViewModels.Forms
{
    public class XrayFormPageViewModel : FormBaseViewModel
    {
        #region Constructor

        public XrayFormPageViewModel()
        {
            // With no active form, or one without an XrayForm, every field starts null and
            // showAddtnlInfo starts false.
            PatientVisitForm visitForm = SOMEnterprise.Dal.PatientVisitForms.GetLastActive();
            if(visitForm != null)
            {
                if(visitForm.XrayForm != null)
                {
                    entryLNMP = visitForm.XrayForm.LNMP;
                    entryAddntlInfo = visitForm.XrayForm.HistOfMineWorkOther;
                    entryHealthFacility = visitForm.XrayForm.HealthFacility;
                    entryMOInCharge = visitForm.XrayForm.MOInCharge;
                    entryPatHistory = visitForm.XrayForm.History;
                    entryPrevXrays = visitForm.XrayForm.PrevXRays;
                    entryWardOp = visitForm.XrayForm.WardOp;
                    entryXrayRequested = visitForm.XrayForm.XRayRequested;
                    pickerFormType = visitForm.XrayForm.FormType;
                    // Because this goes through the property setter, it also sets showAddtnlInfo
                    // from the stored value.
                    pickerHistOfWorkingInMine = visitForm.XrayForm.HistOfMineWork;
                }
            }
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// The pickerHistOfWorkingInMine setter overwrites this on every change.
        /// </summary>
        private bool _showAddtnlInfo;
        public bool showAddtnlInfo
        {
            get
            {
                return _showAddtnlInfo;
            }
            set
            {
                _showAddtnlInfo = value;
                RaisePropertyChangedEvent("showAddtnlInfo");
            }
        }

        /// <summary>
        /// The entry properties are plain text with change notification; none is validated or
        /// trimmed before SaveToDB stores it.
        /// </summary>
        private string _entryLNMP;
        public string entryLNMP
        {
            get
            {
                return _entryLNMP;
            }
            set
            {
                _entryLNMP = value;
                RaisePropertyChangedEvent("entryLNMP");
            }
        }

        private string _entryAddntlInfo;
        public string entryAddntlInfo
        {
            get
            {
                return _entryAddntlInfo;
            }
            set
            {
                _entryAddntlInfo = value;
                RaisePropertyChangedEvent("entryAddntlInfo");
            }
        }

        private string _entryPatHistory;
        public string entryPatHistory
        {
            get
            {
                return _entryPatHistory;
            }
            set
            {
                _entryPatHistory = value;
                RaisePropertyChangedEvent("entryPatHistory");
            }
        }

        private string _entryXrayRequested;
        public string entryXrayRequested
        {
            get
            {
                return _entryXrayRequested;
            }
            set
            {
                _entryXrayRequested = value;
                RaisePropertyChangedEvent("entryXrayRequested");
            }
        }

        private string _entryPrevXrays;
        public string entryPrevXrays
        {
            get
            {
                return _entryPrevXrays;
            }
            set
            {
                _entryPrevXrays = value;
                RaisePropertyChangedEvent("entryPrevXrays");
            }
        }

        private string _entryMOInCharge;
        public string entryMOInCharge
        {
            get
            {
                return _entryMOInCharge;
            }
            set
            {
                _entryMOInCharge = value;
                RaisePropertyChangedEvent("entryMOInCharge");
            }
        }

        private string _entryWardOp;
        public string entryWardOp
        {
            get
            {
                return _entryWardOp;
            }
            set
            {
                _entryWardOp = value;
                RaisePropertyChangedEvent("entryWardOp");
            }
        }

        private string _entryHealthFacility;
        public string entryHealthFacility
        {
            get
            {
                return _entryHealthFacility;
            }
            set
            {
                _entryHealthFacility = value;
                RaisePropertyChangedEvent("entryHealthFacility");
            }
        }
        private string _pickerHistOfWorkingInMine;
        public string pickerHistOfWorkingInMine
        {
            get
            {
                return _pickerHistOfWorkingInMine;
            }
            set
            {
                _pickerHistOfWorkingInMine = value;
                // The comparison is case-sensitive: "Yes" shows the extra-information field, while
                // "yes", null or any other value hides it.
                if(_pickerHistOfWorkingInMine == "Yes")
                    showAddtnlInfo = true;
                else
                    showAddtnlInfo = false;

                RaisePropertyChangedEvent("pickerHistOfWorkingInMine");
            }
        }

        /// <summary>
        /// Stored as FormType; unlike the mine-work picker, setting it has no side effects.
        /// </summary>
        private string _pickerFormType;
        public string pickerFormType
        {
            get
            {
                return _pickerFormType;
            }
            set
            {
                _pickerFormType = value;
                RaisePropertyChangedEvent("pickerFormType");
            }
        }

        #endregion Properties


        #region Commands

        public ICommand PrevPageCommand
        {
            get
            {
                // Each read builds a new DelegateCommand.
                return new DelegateCommand(PrevPage);
            }
        }

        /// <summary>
        /// Saving before navigating lets entries survive a return to this page, because the
        /// constructor reloads them from the stored form.
        /// </summary>
        public void PrevPage(object p)
        {
            //save info
            SaveToDB();
            //go back
            this.PreviousPage(null);
        }

        /// <summary>
        /// Saves before base.NextPage runs, so the stored form is current whichever way the user
        /// leaves.
        /// </summary>
        public override void NextPage(object p)
        {
            SaveToDB();
            base.NextPage(p);
        }

        /// <summary>
        /// Writes every bound field into the last active PatientVisitForm, creating the form and
        /// its XrayForm if absent, then saves.
        /// </summary>
        private void SaveToDB()
        {
            PatientVisitForm visitForm = SOMEnterprise.Dal.PatientVisitForms.GetLastActive();

            // A new form is saved once on its own here, then saved again below with the X-ray
            // fields.
            if (visitForm == null)
            {
                visitForm = new PatientVisitForm();
                SOMEnterprise.Dal.PatientVisitForms.SaveChanges(visitForm);
            }

            // Created in memory only; it reaches storage through the SaveChanges call below.
            if(visitForm.XrayForm == null)
            {
                visitForm.XrayForm = new XrayForm();                
            }

            visitForm.XrayForm.LNMP = entryLNMP;
            visitForm.XrayForm.HealthFacility = entryHealthFacility;
            visitForm.XrayForm.HistOfMineWork = pickerHistOfWorkingInMine;
            // Switching the picker away from "Yes" discards the typed extra information. It is
            // stored as an empty string, so reopening the page shows an empty field.
            visitForm.XrayForm.HistOfMineWorkOther = pickerHistOfWorkingInMine == "Yes" ? entryAddntlInfo : "";
            visitForm.XrayForm.History = entryPatHistory;
            visitForm.XrayForm.MOInCharge = entryMOInCharge;
            visitForm.XrayForm.PrevXRays = entryPrevXrays; 
            visitForm.XrayForm.WardOp = entryWardOp; 
            visitForm.XrayForm.XRayRequested = entryXrayRequested;
            visitForm.XrayForm.FormType = pickerFormType;

            SOMEnterprise.Dal.PatientVisitForms.SaveChanges(visitForm);

            visitForm = SOMEnterprise.Dal.PatientVisitForms.GetLastActive();
        }

        #endregion Commands
    }
}
