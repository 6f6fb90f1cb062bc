/*
 * Loads the site list for the site selection form and exposes it as an observable collection,
 * showing the activity indicator while the request runs. It also offers a command back to the
 * previous page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Input;

using Xamarin.Forms;

using JalteNia.ViewModels;
using System.Collections.ObjectModel;
using static JalteNia.RestAPI.CRACResponse;
using SOMEnterprise;
using SOMobileEnterprise.Models;

namespace JalteNia.ViewModels.Forms
{
    public class SelectSiteFormViewModel : FormBaseViewModel
    {
        private ObservableCollection<SiteResponse> _Sites = null;
        public ObservableCollection<SiteResponse> Sites
        {
            get
            {
                // Created on first read so bindings never see null before GetSites runs.
                if(_Sites==null)
                {
                    _Sites = new ObservableCollection<SiteResponse>();
                }
                return _Sites;
            }
            set
            {
                _Sites = value;
                RaisePropertyChangedEvent("Sites");
            }
        }

        #region Constructor
        public SelectSiteFormViewModel()
        {

        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Declared async void, so callers can't await it. The collection is replaced first,
        /// clearing the list on screen, then filled one item at a time in Name order; a null result
        /// leaves it empty.
        /// </summary>
        public async void GetSites()
        {
            this.ShowActivityIndicator = true;
            Sites = new ObservableCollection<SiteResponse>();
             List<SiteResponse> sites = await new JalteNia.RestAPI.CRACMethods().SiteRequest(Security.CurrentUser);
            sites = sites?.OrderBy(x => x.Name).ToList();
            if(sites!=null)
            {
                foreach(SiteResponse site in sites)
                {
                    Sites.Add(site);
                }
            }
            this.ShowActivityIndicator = false;
        }

        #endregion Public Methods

        #region Commands

        public ICommand GoToLoginPageCommand
        {
            get
            {
                // Each read builds a new DelegateCommand.
                return new DelegateCommand(GoToLoginPage);
            }
        }

        public void GoToLoginPage(object p)
        {
            this.PreviousPage(null);
        }

        #endregion Commands
    }
}
