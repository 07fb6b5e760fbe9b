using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using Plugin.Connectivity;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Settings;

namespace BrivaVan.Services.Webservice
{
    /// <summary>
    /// Network state for the web calls: whether the device is online, whether the OAuth token that
    /// RestService sends has expired, and the background sync of the site database when online.
    /// </summary>
    public class NetworkManager : INetworkManager
    {
        /// <summary>
        /// A token this close to its expiry counts as expired, so it is renewed before a call
        /// rather than running out during it.
        /// </summary>
        private const int TokenExpiryMarginSeconds = 60;

        private readonly IApplicationProperties _applicationProperties;
        private readonly IAlertService _alertService;
        private readonly ITranslator _translator;
        private readonly Lazy<ISyncService> _syncService;

        /// <summary>
        /// The sync service is resolved on first sync, as it builds on the web calls this class
        /// serves.
        /// </summary>
        public NetworkManager(IApplicationProperties applicationProperties, IAlertService alertService, ITranslator translator, Lazy<ISyncService> syncService)
        {
            _applicationProperties = applicationProperties;
            _alertService = alertService;
            _translator = translator;
            _syncService = syncService;
        }

        /// <summary>
        /// The form body of the OAuth token request (client credentials grant).
        /// </summary>
        public static HttpContent GetOAuthContent()
        {
            return new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { Constants.GRANT_TYPE_KEY, Constants.GRANT_TYPE_VALUE },
                { Constants.RESOURCE_KEY, Constants.RESOURCE_VALUE },
                { Constants.CLIENT_ID_KEY, Constants.CLIENT_ID_VALUE },
                { Constants.CLIENT_SECRET_KEY, Constants.CLIENT_SECRET_VALUE }
            });
        }

        /// <summary>
        /// Offline shows the "you are offline" toast unless showToast is false.
        /// </summary>
        public bool CanAccessWebservice(bool showToast = true)
        {
            var isConnected = CrossConnectivity.Current.IsConnected;
            if (!isConnected && showToast)
            {
                _alertService.DisplayToast(_translator.GetValue("YouAreOffline"));
            }
            return isConnected;
        }

        /// <summary>
        /// True when no token is stored or its expires_on (Unix seconds, from the token reply) is
        /// due.
        /// </summary>
        public bool IsTokenExpired()
        {
            if (!_applicationProperties.ContainsKey("access_token") || !_applicationProperties.ContainsKey("expires_on"))
            {
                return true;
            }
            var expiresOn = Convert.ToInt64(_applicationProperties.GetValueForKey("expires_on"), CultureInfo.InvariantCulture);
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= expiresOn - TokenExpiryMarginSeconds;
        }

        /// <summary>
        /// Starts a sync of the site database when the app has one to sync (service delivery in
        /// the employee app, a chosen site in the manager app), none is running and, unless
        /// checkForNetworkAccess is false, the device is online.
        /// </summary>
        public void AttemptBackgroundSync(IConfigurationManager configurationManager, IApplicationProperties applicationProperties, bool showToast = false, bool checkForNetworkAccess = true)
        {
            if (checkForNetworkAccess && !CanAccessWebservice(showToast))
            {
                return;
            }
            var hasSiteDatabase = CurrentApp.Name == AppName.ManagerApp ? configurationManager.IsManagerSiteTreeEnabled : configurationManager.IsServiceDeliveryEnabled;
            if (hasSiteDatabase && !_syncService.Value.IsSyncRunning)
            {
                _syncService.Value.StartBackgroundSync(configurationManager, false);
            }
        }
    }
}
