/*
 * Opens the patient-selection form when a site is chosen in the attached ListView. The selected
 * SiteResponse's id, name and IsBotswanaSite flag are copied into the static Security state before
 * NextPage is called by type name through a new FormBaseViewModel. The ItemSelected handler is
 * added on attach and removed on detach.
 */
using SOMEnterprise;
using JalteNia.DataModels;
using SOMobileEnterprise.Models;
using static JalteNia.RestAPI.CRACResponse;
using JalteNia.ViewModels.Forms;
using Xamarin.Forms;

namespace JalteNia.Behaviors
{
    public class lvSelectedSiteBehavior: Behavior<ListView>
    {
        protected override void OnAttachedTo(ListView bindable)
        {
            bindable.ItemSelected += Bindable_ItemSelected;
        }

        private void Bindable_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A cleared selection, or an item that is not a SiteResponse, opens nothing.
            SiteResponse selectedSite = e.SelectedItem as SiteResponse;
            if (selectedSite == null)
                return;
            // These three values are written before navigation, so Security already holds the
            // chosen site when NextPage is called.
            Security.CurrentSiteID = selectedSite.SiteID;
            Security.CurrentSitename = selectedSite.Name;
            Security.CurrentSiteIsBotswanaSite = selectedSite.IsBotswanaSite;
            FormBaseViewModel FBVM = new FormBaseViewModel();
            FBVM.NextPage("JalteNia.Views.Forms.SelectPatientForm");
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemSelected -= Bindable_ItemSelected;
        }
    }
}
