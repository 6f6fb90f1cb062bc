/*
 * Backs the form selection page. Its back command steps to the previous page and its only form
 * command opens the X-ray form page by name, while IsNotPatient reads the shared patient flag for
 * the back label.
 */
using System.Windows.Input;

using SOMEnterprise;
using Xamarin.Forms;
using SOMobileEnterprise.Models;
using JalteNia.Localization;
using static JalteNia.RestAPI.CRACResponse;

namespace JalteNia.ViewModels.Forms
{
    public class SelectFormPageViewModel : FormBaseViewModel
    {
        public bool IsNotPatient
        {
            // For site form entry - Back button label will be different (not the text "Logout"
            get
            {
                return (!SOMEnterprise.Security.CurrentUserIsPatient);
            }
        }
        public ICommand PrevPageCommand
        {
            get
            {
                return new DelegateCommand(PrevPage);
            }
        }
        public void PrevPage(object p)
        {
            PreviousPage(null);
        }

        public ICommand XrayFormCommand
        {
            get
            {
                return new DelegateCommand(OpenXrayForm);
            }
        }
        /// <summary>
        /// Navigation is by the view's full type name string, so renaming that page needs this
        /// string changed too.
        /// </summary>
        private async void OpenXrayForm()
        {
            NextPage("JalteNia.Views.Forms.XrayFormPage");
        }


        public SelectFormPageViewModel()
        {
            
        }
    }
}
