/*
 * Starts data loading for the page's view model when triggered: sites for a
 * SelectSiteFormViewModel, patients for a SelectPatientFormViewModel.
 */
using JalteNia.ViewModels.Forms;
using System;
using Xamarin.Forms;

namespace JalteNia.TriggerActions
{
    public class AppearingTriggerAction : TriggerAction<ContentPage>
    {
        #region Constructor

        public AppearingTriggerAction()
        {
        }

        #endregion Constructor

        protected override void Invoke(ContentPage sender)
        {
            try
            {
                // Uses exact type comparison, so subclasses are ignored. A null BindingContext
                // throws here and is swallowed by the empty catch.
                if (sender.BindingContext.GetType() == typeof(SelectSiteFormViewModel))
                {
                    ((SelectSiteFormViewModel)sender.BindingContext).GetSites();
                }
                else if (sender.BindingContext.GetType() == typeof(SelectPatientFormViewModel))
                {
                    ((SelectPatientFormViewModel)sender.BindingContext).GetPatients();
                }
            }
            catch (Exception e)
            {

            }
        }
    }
}
