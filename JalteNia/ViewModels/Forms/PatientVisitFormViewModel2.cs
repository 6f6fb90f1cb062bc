using System;

using SOMEnterprise;
using JalteNia.Localization;
using SOMobileEnterprise.Models;
using static JalteNia.RestAPI.CRACResponse;
using JalteNia.DataModels.Models.FormModels;
using System.Timers;
using Xamarin.Forms;


namespace JalteNia.ViewModels.Forms
{
    public class PatientVisitFormViewModel2 : FormBaseViewModel
    {

        private string _visitReason;
        public string VisitReason
        {
            get
            {
                return _visitReason;
            }
            set
            {
                // Each edit restarts the 400 ms one-shot timer, so typing saves only after a
                // pause; for example, five keystrokes 100 ms apart give one save 400 ms after the
                // last.
                _visitReason = value;
                // AutoSave Code here.
                autoSaveTimer.Stop();
                autoSaveTimer.Start();

                RaisePropertyChangedEvent("VisitReason");
            }
        }

        private string _reasonForVisitBehaviorTrigger;
        public string ReasonForVisitBehaviorTrigger
        {
            get
            {
                return _reasonForVisitBehaviorTrigger;
            }
            set
            {
                _reasonForVisitBehaviorTrigger = value;
                RaisePropertyChangedEvent("ReasonForVisitBehaviorTrigger");
            }
        }



        private PatientVisitForm pForm; // load form on constructor

        // AutoSave (No save button for this single entry).
        private Timer autoSaveTimer = new Timer
        {
            AutoReset = false,
            Interval = 400,
            Enabled = false
        };

        public PatientVisitFormViewModel2() : base()
        {

            autoSaveTimer.Elapsed += AutoSaveTimer_Elapsed;
            autoSaveTimer.Stop();
            autoSaveTimer.AutoReset = false; // ensure only one event per entry wait has interval has passed.

            ShowActivityIndicator = true;

            pForm = Dal.PatientVisitForms.GetLastActive();
            if (pForm == null)
            {
                // *** On very first load, this form should have been loaded and saved already so that it's a pForm object exists for the user to post to.
                pForm = new PatientVisitForm
                {
                    // brand new form ...
                    // Purposely not setting any values here  so that the fields are null.

                };
                Dal.PatientVisitForms.SaveChanges(pForm);
            }
            else
            {
                // Goes through the setter, which also starts the autosave timer and re-saves the
                // value just loaded.
                VisitReason = pForm.VisitReason;
            }


            ShowActivityIndicator = false;
        }


        /// <summary>
        /// Runs on a timer thread; it writes the latest _visitReason, so a save that lands late
        /// still stores the newest text.
        /// </summary>
        private void AutoSaveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // executed on a separate thread...  no ShowActivity available.
            pForm.VisitReason = _visitReason;


            Dal.PatientVisitForms.SaveChanges(pForm);
        }

        protected override bool ValidateFields()
        {
            bool submitOk = true;

            if (string.IsNullOrEmpty(VisitReason))
            {
                // A new unique value each time makes the view's trigger fire, even on repeated
                // failed submits.
                ReasonForVisitBehaviorTrigger = Guid.NewGuid().ToString();
                submitOk = false;
            }

            return submitOk;
        }
    }
}
