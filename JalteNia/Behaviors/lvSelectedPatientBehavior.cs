/*
 * Opens a patient's visit form when a patient row in the attached ListView is selected. The
 * handler casts the selected item to PatientListViewInfo, writes its id, first and last names and
 * VisibleId into the static Security state, then navigates by type name through a new
 * FormBaseViewModel. Attach and detach add and remove the ItemSelected handler.
 */
using SOMEnterprise;
using JalteNia.DataModels;
using SOMobileEnterprise.Models;
using JalteNia.ViewModels.Forms;
using Xamarin.Forms;

namespace JalteNia.Behaviors
{
    public class lvSelectedPatientBehavior: Behavior<ListView>
    {
        protected override void OnAttachedTo(ListView bindable)
        {
            bindable.ItemSelected += Bindable_ItemSelected;
        }

        private void Bindable_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A cleared selection carries no item and opens nothing.
            SelectPatientFormViewModel.PatientListViewInfo selectedPatient = e.SelectedItem as SelectPatientFormViewModel.PatientListViewInfo;
            if (selectedPatient == null)
                return;
            // Security is updated before navigating, so it already holds the new patient when
            // NextPage is called.
            Security.CurrentPatientID = selectedPatient.PatientId;
            Security.ChangeCurrentPatient(selectedPatient.Firstname, selectedPatient.Lastname, selectedPatient.VisibleId);
            // A new view model is created here only for its NextPage call, which takes the full
            // type name of the form.
            FormBaseViewModel FBVM = new FormBaseViewModel();
            FBVM.NextPage("JalteNia.Views.Forms.PatientVisitForm");
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemSelected -= Bindable_ItemSelected;
        }
    }
}
