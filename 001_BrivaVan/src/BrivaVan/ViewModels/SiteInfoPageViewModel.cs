using System;
using System.Linq;
using Prism.Mvvm;
using BrivaVan.Interfaces;
using BrivaVan.Models.WebService;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Details of the site of the current duty, as the last punch returned them.
    /// </summary>
    public class SiteInfoPageViewModel : BindableBase
    {
        private readonly PunchResponseData _punchResponseData;

        public SiteInfoPageViewModel(IConfigurationManager configurationManager)
        {
            _punchResponseData = configurationManager.PunchResponseData;
        }

        public string SiteName => _punchResponseData?.SiteName;

        public string CustomerName => _punchResponseData?.CustomerName;

        public string Sin => _punchResponseData?.Sin;

        /// <summary>
        /// Address lines, city and post code, one a line, leaving out blank ones.
        /// </summary>
        public string Address => _punchResponseData == null ? null : string.Join(Environment.NewLine,
            new[] { _punchResponseData.SiteCardAddress1, _punchResponseData.SiteCardAddress2, _punchResponseData.SiteCardCity, _punchResponseData.SiteCardZipCode }
                .Where(line => !string.IsNullOrWhiteSpace(line)));

        public string Telephone => _punchResponseData?.SiteCardTel;

        public string SiteInstructions => _punchResponseData?.SiteInstructions;
    }
}
