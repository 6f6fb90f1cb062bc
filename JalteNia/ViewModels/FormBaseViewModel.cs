using System;
using System.Windows.Input;
using JalteNia;
using SOMEnterprise;
using Xamarin.Forms;

namespace SOMobileEnterprise.Models
{
    /// <summary>
    /// Base of the form view models: the activity indicator, the current patient, and moving between pages by type name.
    /// </summary>
    public class FormBaseViewModel : ObservableObject
    {
        private bool _showActivityIndicator;
        public bool ShowActivityIndicator
        {
            get
            {
                return _showActivityIndicator;
            }
            set
            {
                _showActivityIndicator = value;
                RaisePropertyChangedEvent("ShowActivityIndicator");
            }
        }

        public string CurrentPatientInfoDisplay
        {
            get
            {
                return Security.CurrentPatientInfo;
            }
        }

        public ICommand NextPageCommand
        {
            get
            {
                return new DelegateCommand(NextPage);
            }
        }

        public ICommand NextDetailPageCommand
        {
            get
            {
                return new DelegateCommand(NextDetailPage);
            }
        }

        /// <summary>
        /// The flyout's Detail when the main page is a FlyoutPage, else the main page.
        /// </summary>
        private static INavigation CurrentNavigation
        {
            get
            {
                Page main = Application.Current.MainPage;
                return (main is FlyoutPage flyout ? flyout.Detail : main).Navigation;
            }
        }

        /// <summary>
        /// A page of this assembly from its full type name, e.g. "JalteNia.Views.Forms.SelectSiteForm".
        /// </summary>
        private static Page CreatePage(object pageTypeName)
        {
            return (Page)Activator.CreateInstance(typeof(FormBaseViewModel).Assembly.GetType((string)pageTypeName, true));
        }

        public virtual void NextPage(object pageTypeName)
        {
            if (ValidateFields())
            {
                CurrentNavigation.PushAsync(CreatePage(pageTypeName));
            }
        }

        public void PreviousPage(object p)
        {
            CurrentNavigation.PopAsync();
        }

        public void NextDetailPage(object pageTypeName)
        {
            var flyout = (FlyoutPage)Application.Current.MainPage;
            flyout.Detail = new NavigationPage(CreatePage(pageTypeName));
            flyout.IsPresented = false;
        }

        protected virtual bool ValidateFields()
        {
            return true;
        }
    }
}
