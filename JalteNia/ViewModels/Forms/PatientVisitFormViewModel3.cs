using System;
using System.Threading.Tasks;
using System.Linq;

using SOMEnterprise;
using JalteNia.Localization;
using SOMobileEnterprise.Models;
using static JalteNia.RestAPI.CRACResponse;
using JalteNia.DataModels.Models.FormModels;
using Xamarin.Forms;
using System.Windows.Input;

namespace JalteNia.ViewModels.Forms
{
    public class PatientVisitFormViewModel3 : FormBaseViewModel
    {

        private PatientVisitForm pForm; // load form on constructor


        public PatientVisitFormViewModel3() : base()
        {
            ShowActivityIndicator = true;

            pForm = Dal.PatientVisitForms.GetLastActive();
            if (pForm == null)
            {
                // *** On very first load, this form should have been loaded and saved already so that it's a pForm object exists for the user to post to.
                pForm = new PatientVisitForm();

                Dal.PatientVisitForms.SaveChanges(pForm);

            }

            ShowActivityIndicator = false;
        }


        public ICommand SubmitCommand
        {
            get
            {
                return new DelegateCommand(Submit);
            }
        }
        /// <summary>
        /// Stamps the form and each attachment with the same PostId, URL and author, then starts
        /// the upload service and resets the UI.
        /// </summary>
        private async void Submit()
        {
            ShowActivityIndicator = true;

            // A fresh PostId is created at submit time even when offline, so every submission gets
            // its own identifier.
            pForm.PostId = Guid.NewGuid().ToString(); // apply any final required info... -- exactly at submit time (even if offline)


            pForm.SOEURL = SOMEnterprise.Security.SOEURL;
            pForm.PatientID = SOMEnterprise.Security.CurrentPatientID;
            pForm.Author = SOMEnterprise.Security.CurrentUser;
            pForm.TotalAttachments = pForm.Attachments.Count();
            // Saved before the attachments so the form row holds the PostId they copy.
            Dal.PatientVisitForms.SaveChanges(pForm); // a save to flush the array with the additional info

            // now loop through the attachments and set the same base info.
            int counter = 0;
            foreach (Attachment att in pForm.Attachments)
            {
                att.PostId = pForm.PostId;
                att.SOEURL = pForm.SOEURL;
                att.Author = pForm.Author;
                att.TotalAttachments = pForm.Attachments.Count();
                // Pre-increment numbers the attachments 1..N, matching TotalAttachments N.
                att.AttachmentInstanceCount = ++counter; // starts at 1...
                Dal.Attachments.SaveChanges(att);
            }


            // *** Check the upload service is running.
            Task.Factory.StartNew(() => { SOMEnterprise.Device.StartUploadManagerService(); });

            if (SOMEnterprise.Security.CurrentUserIsPatient == true)
            {
                // Re-start form from scratch. (although the last form may not yet be available for upload).
                Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new JalteNia.Views.Forms.PatientVisitForm());
            }
            else
            {
                Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(Bus.GetInitialFormAfterLogin());
            }

            // This is an odd one ... Going back to the page above sometimes has a nav bar...
            try
            {
                // Last() throws on an empty stack; the exception is caught so navigation never
                // crashes here.
                NavigationPage.SetHasNavigationBar(Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last(), false);
            }
            catch (Exception e)
            {
                // don't crash on this.
            }
            
            ShowActivityIndicator = false;
        }

    }
}
