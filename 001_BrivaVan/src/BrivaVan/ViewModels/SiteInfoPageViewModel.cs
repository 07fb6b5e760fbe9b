using System;
using System.Linq;
using Prism.Mvvm;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Details of the site of the current duty, as the site database holds them after the last sync.
    /// </summary>
    public class SiteInfoPageViewModel : BindableBase
    {
        private readonly ZumeroSites _site;

        public SiteInfoPageViewModel(IConfigurationManager configurationManager, IDependencyServiceWrapper dependencyService)
        {
            _site = dependencyService.Get<IDataService>().GetZumeroSite(configurationManager.PunchResponseData.SiteCardId);
        }

        public string SiteName => _site?.SiteName;

        public string CustomerName => _site?.CustomerName;

        public string Sin => _site?.LocationIdentificationNumber;

        /// <summary>
        /// Address lines, city and post code, one a line, leaving out blank ones.
        /// </summary>
        public string Address => _site == null ? null : string.Join(Environment.NewLine,
            new[] { _site.Address1, _site.Address2, _site.City, _site.ZipCode }.Where(line => !string.IsNullOrWhiteSpace(line)));

        public string Telephone => _site?.Telephone1;

        public string SiteInstructions => _site?.SiteInstructions;
    }
}
