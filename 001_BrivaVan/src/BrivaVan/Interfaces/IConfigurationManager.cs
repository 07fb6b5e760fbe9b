/*
 * Declares the app-wide configuration holder. It exposes typed config and response models,
 * language settings, user mode, duty and feature flags, sync credentials and a logo image. It also
 * declares file and database cleanup, a current database path lookup, and site-switch data
 * returned for a given sync user as a tuple of database path, site id and password.
 */
using System;
using System.Collections.Generic;
using BrivaVan.Models;
using BrivaVan.Models.Config;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace BrivaVan.Interfaces
{
    /// <summary>
    /// App configuration manager interface
    /// </summary>
    public interface IConfigurationManager
    {
        /// <summary>
        /// Both setters take config as a string, while the matching Config and
        /// PortalConfigResponseData properties expose typed models.
        /// </summary>
        void SetBrivaVanConfig(string config);
        void SetEmployeePortalConfig(string config);
        void SetLogoUrl();

        UserMode AppUserMode { get; }

        BrivaVanConfig Config { get; }

        PortalConfigResponseData PortalConfigResponseData { get; }
        ImageSource LogoImageSource { get; }

        /// <summary>
        /// DefaultLanguageCode is the only settable property; every other property here is
        /// get-only.
        /// </summary>
        String DefaultLanguageCode { get; set; }

        Language CurrentLanguage { get; }

        List<LanguageInfo> LanguagesList { get; }

        PunchResponseData PunchResponseData { get; }

        SiteDetailsResponseData SiteDetailsResponseData { get; }

        bool IsStillOnDuty { get; }

        bool IsServiceDeliveryEnabled { get; }

        bool IsManagerSiteTreeEnabled { get; }

        String ZumeroUsername { get; }

        String ZumeroPassword { get; }

        bool DisableEnhancedEmployeeLogin{ get; }

        void SetPreviousSiteConnectionInfo();

        bool IsUserAuthExpired();

        Task DeletePreviousSiteIdFiles();
        Task DeleteUploadFiles();
        /// <summary>
        /// Of the three cleanup calls, only this one returns a bool result.
        /// </summary>
        Task<bool> DeleteCurrentDatabaseFile();
        /// <summary>
        /// UseCacheDatabase has the same name and false default as the flag on the IDataService
        /// writes.
        /// </summary>
        string GetCurrentAppPath(bool UseCacheDatabase = false);

        void ResetPreviousZumeroCredentials();
        (string databasePath, string siteId, string zumeroPassword) GetSiteSwitchInfo(string zumeroUser);
    }
}
