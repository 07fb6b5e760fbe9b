/*
 * Reads, caches and persists app configuration and session data in the application property store:
 * the app config and employee portal config JSON, punch and site-detail responses, an encrypted
 * manager auth token, language and logo settings. Punch, site-detail and token getters deserialize
 * from the store on every read. Config, PortalConfigResponseData and LogoImageSource keep a cached
 * object and reload it only when it is null or a flag property is true. Zumero credentials come
 * from the punch data in the Staff app and from site details otherwise, and the decrypted username
 * names the per-site .db3 file. The site-switching methods save the previous site's path and
 * credentials, compare them with a new user, and delete database files, photo folders and files of
 * other sites through PCLStorage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Config;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;
using Xamarin.Forms;
using PCLStorage;

namespace BrivaVan
{
    public class ConfigurationManager : IConfigurationManager
    {

        #region Private Properties
        private readonly IJsonManager _jsonManager;
        private readonly IEncryptor _encryptor;
        private readonly IApplicationProperties _applicationProperties;
        private readonly ILoggingService _loggingService;
        private readonly IXamarinApplication _application;

        /// <summary>
        /// GetCurrentAppPath(true) turns this into "cache.db3", and DeletePreviousSiteIdFiles keeps
        /// any file whose name contains it.
        /// </summary>
        private const string CacheDatabaseName = "cache";
        /// <summary>
        /// Each cached field keeps the last deserialized value, so when its key is later missing or
        /// null the getter returns that older object, or null if nothing was ever loaded.
        /// </summary>
        private PunchResponseData _punchResponseData;
        private SiteDetailsResponseData _siteDetailsResponseData;
        private UserAuthTokenDecrypt _userAuthTokenResponseData;
        private BrivaVanConfig _config;
        private PortalConfigResponseData _portalConfigResponseData;
        private ImageSource _logoImageSource;

        #endregion

        #region Public Properties
        public static string ConfigFileName { get; set; }
        #endregion

        public ConfigurationManager(IJsonManager jsonManager, IEncryptor encryptor, IApplicationProperties applicationProperties, ILoggingService loggingService, IXamarinApplication xamarinApplication)
        {
            _jsonManager = jsonManager;
            _encryptor = encryptor;
            _applicationProperties = applicationProperties;
            _loggingService = loggingService;
            _application = xamarinApplication;
        }

        #region Public Methods
        /// <summary>
        /// The raw JSON is stored as is; Config only deserializes it again when its cache is empty
        /// or "IsThemeChanged" is true.
        /// </summary>
        public void SetBrivaVanConfig(string config)
        {
            _applicationProperties.SaveProperty("BrivaVanConfig", config, true);
        }

        /// <summary>
        /// PortalConfigResponseData picks this up once its cache is empty or
        /// "PortalConfigRefreshed" is true.
        /// </summary>
        public void SetEmployeePortalConfig(string config)
        {
            _applicationProperties.SaveProperty("EmployeePortalConfig", config, true);
        }

        /// <summary>
        /// Copies the URL from the loaded Config, which must already be available; LogoImageSource
        /// then takes the presence of the "LogoUrl" key as the sign to load a remote logo.
        /// </summary>
        public void SetLogoUrl() {
            _applicationProperties.SaveProperty("LogoUrl", Config.LogoUrl, true);
        }

        public string DefaultLanguageCode
        {
            get
            {
                // The default is seeded from the _config field, not the Config property, so Config
                // must have been read at least once before the first access.
                if (!_applicationProperties.ContainsKey("DefaultLanguageCode"))
                {
                    _applicationProperties.SaveProperty("DefaultLanguageCode", _config.DefaultLanguage, true);
                }

                return (string)_applicationProperties.GetValueForKey("DefaultLanguageCode");
            }
            set
            {
                // Trim is called on the value, so a null assignment throws.
                _applicationProperties.SaveProperty("DefaultLanguageCode", value.Trim(), true);
            }
        }

        public List<LanguageInfo> LanguagesList
        {
            get
            {
                // A language code that CultureInfo does not recognise makes this throw
                // CultureNotFoundException instead of being skipped.
                return Config.Languages.Select(language => new LanguageInfo(new CultureInfo(language.LanguageCode).DisplayName, language.LanguageCode)).ToList();
            }
        }

        public Language CurrentLanguage
        {
            get
            {
                // Matching is an exact, case-sensitive Equals against DefaultLanguageCode; with no
                // match the first configured language is used, and an empty list makes that index
                // throw.
                var language = Config?.Languages.Where(kvp => kvp.LanguageCode.Equals(DefaultLanguageCode)).FirstOrDefault();
                if (language != null)
                {
                    return language;
                }
                return Config?.Languages[0];
            }
        }

        public PunchResponseData PunchResponseData
        {
            get
            {
                // Nothing is cached between reads when the key holds a value, so callers always
                // see the latest stored punch response.
                if (_application.Current != null && _applicationProperties.ContainsKey("PunchResponseData") && _applicationProperties.GetValueForKey("PunchResponseData") != null)
                {
                    _punchResponseData = _jsonManager.DeserializeFromJson<PunchResponseData>((string)_applicationProperties.GetValueForKey("PunchResponseData"));
                }

                return _punchResponseData;
            }
        }

        public SiteDetailsResponseData SiteDetailsResponseData
        {
            get
            {
                if (Xamarin.Forms.Application.Current != null && _applicationProperties.ContainsKey("SiteDetailsResponseData") &&
                    _applicationProperties.GetValueForKey("SiteDetailsResponseData") != null)
                {
                    _siteDetailsResponseData = _jsonManager.DeserializeFromJson<SiteDetailsResponseData>((string)_applicationProperties.GetValueForKey("SiteDetailsResponseData"));
                }

                return _siteDetailsResponseData;
            }
        }

        public UserAuthTokenDecrypt UserAuthTokenResponseData
        {
            get
            {
                if (Xamarin.Forms.Application.Current != null && _applicationProperties.ContainsKey("ManagerUserAuthToken") && _applicationProperties.GetValueForKey("ManagerUserAuthToken") != null)
                {
                    // The token is stored encrypted, so it is decrypted first and the resulting
                    // JSON is then deserialized.
                    var userAuthTokenString = _encryptor.Decrypt((string)_applicationProperties.GetValueForKey("ManagerUserAuthToken"));
                    _userAuthTokenResponseData = _jsonManager.DeserializeFromJson<UserAuthTokenDecrypt>(userAuthTokenString);
                }
                return _userAuthTokenResponseData;
            }
        }

        public bool IsUserAuthExpired()
        {
            // With no token data the lifted comparison of a null date yields false, so a missing
            // token counts as not expired.
            return UserAuthTokenResponseData?.ExpiaryDateTime <= DateTime.UtcNow;
        }

        public bool IsStillOnDuty
        {
            get
            {
                // Find returns only the first call of each type. With an In call, the Break call
                // decides the result; without one, the Out call decides. Comparisons against a
                // missing call or date evaluate to false.
                if (PunchResponseData?.DutyCallsReponse?.callList != null)
                {
                    var callList = PunchResponseData.DutyCallsReponse.callList;
                    var callInData = callList?.Find(c => c.type == (int)CallType.In);
                    var callOutData = callList?.Find(c => c.type == (int)CallType.Out);
                    var AllowCallsOutsideTimeWindow = PunchResponseData.AllowCallsOutsideTimeWindow;

                    if (callInData != null)
                    {
                        var callBreakIn = callList?.Find(c => c.type == (int)CallType.Break);
                        var breakInPostTime = callBreakIn?.postTime.ToUniversalTime();

                        // Still on duty if the break is posted in the future or, when
                        // outside-window calls are allowed, the Out call was posted less than
                        // Constants.EIGHT_HOURS hours ago. For example, with an Out post time two
                        // hours ago and the flag set, the window is still open.
                        if (breakInPostTime > DateTime.UtcNow || (AllowCallsOutsideTimeWindow && callOutData?.postTime.ToUniversalTime().AddHours(Constants.EIGHT_HOURS) > DateTime.UtcNow))
                        {
                            // Inside the window, the call counts as pending when its actual time
                            // is null or earlier than Constants.MINDATE_ONE_DAY; a real recorded
                            // time ends the duty.
                            return callBreakIn?.actualTime == null || callBreakIn?.actualTime < Constants.MINDATE_ONE_DAY;
                        }
                        return false;
                    }
                    else
                    {
                        if (callOutData?.postTime.ToUniversalTime() > DateTime.UtcNow || (AllowCallsOutsideTimeWindow && callOutData?.postTime.ToUniversalTime().AddHours(Constants.EIGHT_HOURS) > DateTime.UtcNow))
                        {
                            return callOutData?.actualTime == null || callOutData?.actualTime < Constants.MINDATE_ONE_DAY;
                        }
                        return false;
                    }
                }
                return false;
            }
        }

        public bool IsManagerSiteTreeEnabled
        {
            // Any site-details response that carries Zumero credentials enables the site tree.
            get { return (SiteDetailsResponseData?.ZumeroCredentials != null); }
        }

        public bool IsServiceDeliveryEnabled
        {
            get
            {
                if (PunchResponseData == null)
                {
                    return false;
                }

                // A missing "AllowService" key counts as false. For example, a licence with no key
                // gives false, and a licence with the key set to true gives true.
                bool allowService = _applicationProperties.ContainsKey("AllowService");
                allowService = allowService && (bool)_applicationProperties.GetValueForKey("AllowService");

                return PunchResponseData.hasServiceDeliveryLicence & allowService;
            }
        }

        public string ZumeroUsername
        {
            get
            {
                string zumeroUsername = null;
                // A null or empty username is returned unchanged; only non-empty values go through
                // Decrypt.
                zumeroUsername = CurrentApp.Name == AppName.Staff ? PunchResponseData?.ZumeroCredentials?.username : SiteDetailsResponseData?.ZumeroCredentials?.username;
                return string.IsNullOrEmpty(zumeroUsername) ? zumeroUsername : _encryptor.Decrypt(zumeroUsername);
            }
        }

        public string ZumeroPassword
        {
            get
            {
                string zumeroUsername = null;
                // The same source rule as ZumeroUsername applies, so the Staff app reads the
                // password from punch data and other apps read it from site details.
                zumeroUsername = CurrentApp.Name == AppName.Staff ? PunchResponseData?.ZumeroCredentials?.password : SiteDetailsResponseData?.ZumeroCredentials?.password;
                return string.IsNullOrEmpty(zumeroUsername) ? zumeroUsername : _encryptor.Decrypt(zumeroUsername);
            }
        }

        public UserMode AppUserMode
        {
            get
            {
                // The stored object is unboxed to int before the enum conversion, so "UserMode"
                // must have been saved as an int.
                return (UserMode)(int)_applicationProperties.GetValueForKey("UserMode");
            }
        }

        public BrivaVanConfig Config
        {
            get
            {
                // "IsThemeChanged" must hold a bool. This getter never clears it, so Config is
                // re-deserialized on every read while it stays true; if there is no current
                // application or no stored JSON, the old _config stays.
                if (_config == null || (bool)_applicationProperties.GetValueForKey("IsThemeChanged"))
                {
                    if (Xamarin.Forms.Application.Current != null && _applicationProperties.ContainsKey("BrivaVanConfig"))
                    {
                        _config = _jsonManager.DeserializeFromJson<BrivaVanConfig>(_applicationProperties.GetValueForKey("BrivaVanConfig").ToString());
                    }
                }

                return _config;
            }
        }

        public PortalConfigResponseData PortalConfigResponseData {
            get 
            {
                if (_portalConfigResponseData == null || (bool)_applicationProperties.GetValueForKey("PortalConfigRefreshed"))
                {
                    if (Xamarin.Forms.Application.Current != null && _applicationProperties.ContainsKey("EmployeePortalConfig"))
                    {
                        _portalConfigResponseData = _jsonManager.DeserializeFromJson<PortalConfigResponseData>(_applicationProperties.GetValueForKey("EmployeePortalConfig").ToString());
                        // Unlike Config, the refresh flag is cleared after reloading, so later
                        // reads come from the cached object until the flag is set again.
                        _applicationProperties.SaveProperty("PortalConfigRefreshed", false, true);
                    }
                }
                return _portalConfigResponseData; 
            }
        }

        public ImageSource LogoImageSource
        {
            get
            {
                // The "LogoUrl" key only chooses the branch; the URI itself comes from
                // Config.LogoUrl, and the downloaded image is cached for 365 days.
                if (_logoImageSource == null || (bool)_applicationProperties.GetValueForKey("IsThemeChanged"))
                {
                    if (_applicationProperties.ContainsKey("LogoUrl"))
                    {
                        _logoImageSource = new UriImageSource
                        {
                            Uri = new Uri(Config.LogoUrl),
                            CachingEnabled = true,
                            CacheValidity = new TimeSpan(365, 0, 0, 0)
                        };
                    }
                    else
                    {
                        // Without a stored logo URL the bundled image file is used.
                        _logoImageSource = ImageSource.FromFile("obnedor.png");
                    }
                }
                return _logoImageSource;
            }
        }

        public bool DisableEnhancedEmployeeLogin
        {
            get
            {
                return Config.DisableEnhancedEmployeeLogin;
            }
        }
        #region Site Switching Functions
        public void SetPreviousSiteConnectionInfo()
        {

            //If has site and need to sync save the current site details for comparison
            if (_applicationProperties.ContainsKey("MustSync") && (bool)_applicationProperties.GetValueForKey("MustSync"))
            {
                // GetCurrentAppPath also reads ZumeroUsername, so the saved path is
                // "<username>.db3" placed next to the default database.
                string currentZumero = ZumeroUsername;
                _applicationProperties.SaveProperty("PreviousDatabasePath", GetCurrentAppPath(), true);
                _applicationProperties.SaveProperty("PreviousZumeroPassword", ZumeroPassword, true);
                _applicationProperties.SaveProperty("PreviousZumeroUser", currentZumero, true);
            }
            else
            {
                ResetPreviousZumeroCredentials();
            }
            return;
        }

        public void ResetPreviousZumeroCredentials()
        {
            _applicationProperties.SaveProperty("PreviousDatabasePath", string.Empty, true);
            _applicationProperties.SaveProperty("PreviousZumeroPassword", string.Empty, true);
            _applicationProperties.SaveProperty("PreviousZumeroUser", string.Empty, true);
            // Blank values are written and then flushed at once, so GetSiteSwitchInfo will find no
            // previous user and report no switch.
            _applicationProperties.SaveAllProperties();
        }

        public async Task DeletePreviousSiteIdFiles()
        {
            try
            {
                // An empty site id gives an empty exclusion string, and every name contains "", so
                // no file is deleted in that case.
                string filenameToExclude = CurrentDatabaseFileNamePart();

                IFolder folder = PCLStorage.FileSystem.Current.LocalStorage;

                if (folder == null || (filenameToExclude == "data.db3"))
                {
                    return;
                }

                var files = await folder.GetFilesAsync().ConfigureAwait(false);

                if (files != null && files.Count > 0)
                {
                    filenameToExclude = filenameToExclude.ToLower();

                    // Matching is case-insensitive and covers every file in local storage, not
                    // only databases. With current user "abc", "abc.db3", "abc.db3-wal" and
                    // "cache.db3" are kept, while "xyz.db3" and any unrelated file are deleted.
                    foreach (IFile file in files.Where(f => (!f.Name.ToLower().Contains(filenameToExclude) && (!f.Name.ToLower().Contains(CacheDatabaseName.ToLower())))))
                    {
                        await file?.DeleteAsync();

                        _loggingService.Trace("Deleted previous site Id Files =>" + file.Name);
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                // Failures are only logged, so callers never see an exception and cannot tell
                // whether files remain.
                _loggingService.Warn("DeletePreviousSiteDatabaseFiles():" + ex.Message);
            }
            catch (Exception ex)
            {
                _loggingService.Warn("DeletePreviousSiteDatabaseFiles():" + ex.Message);
            }
        }

        private string CurrentDatabaseFileNamePart()
        {
            // Returns the decrypted Zumero username, or an empty string when there is none.
            string siteId = ZumeroUsername ?? "";

            if (string.IsNullOrEmpty(siteId))
            {
                return string.Empty;
            }

            return siteId;
        }

        private string CurrentSiteDatabaseFilename()
        {
            return CurrentDatabaseFileNamePart() + ".db3";
        }

        public string CurrentSiteDatabaseFilePath(string currentDb3Filename = null)
        {
            // A caller-supplied file name takes precedence over the one derived from the current
            // username.
            string filename = string.IsNullOrEmpty(currentDb3Filename) ? CurrentSiteDatabaseFilename() : currentDb3Filename;
            
            if (string.IsNullOrEmpty(filename) || filename.Equals("TgUser.db3"))//In case logged out and user deleted production site
            {
                return App.DefaultDatabasePath;
            }
            
            // Only the "data.db3" part of the default path is replaced; for example ".../data.db3"
            // with "abc.db3" becomes ".../abc.db3".
            return App.DefaultDatabasePath.Replace("data.db3", filename);
        }

        public async Task<bool> DeleteCurrentDatabaseFile()
        {
            string currentDatabasePath = CurrentSiteDatabaseFilePath();

            // CurrentSiteDatabaseFilePath falls back to App.DefaultDatabasePath, so this returns
            // false only if that path is empty too.
            if (string.IsNullOrEmpty(currentDatabasePath))
            {
                return false;
            }

            return await DeleteDatabaseFile(currentDatabasePath);
        }

        public async Task<bool> DeleteDatabaseFile(string databasePath)
        {
            _loggingService.Trace($"DeleteDatabaseFile()=>for database {databasePath}");

            // Returns true only when the main .db3 file was found and deleted; the SQLite "-shm"
            // and "-wal" companion files do not affect the result.
            bool deleted = false;
            try
            {
                IFile db3File = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(databasePath);

                if (db3File != null)
                {
                    await db3File.DeleteAsync();

                    deleted = true;

                    _loggingService.Trace("Deleted database =>" + db3File.Name);
                }


                var shmFile = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(databasePath + "-shm");
                shmFile?.DeleteAsync();

                var walFile = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(databasePath + "-wal");
                walFile?.DeleteAsync();
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn("DeleteDatabaseFile():" + ex.Message);
            }
            catch (Exception ex)
            {
                _loggingService.Warn("DeleteDatabaseFile():" + ex.Message);
            }

            return deleted;
        }

        public async Task DeleteUploadFiles()
        {
            // The photo folders are deleted one after the other; each call catches and logs its
            // own errors, so a failure on the first does not stop the second.
            await DeleteUploadFiles("incident_photos");
            await DeleteUploadFiles("tour_location_photos");
        }

        private async Task DeleteUploadFiles(string photoDirectory)
        {
            _loggingService.Trace("DeleteUploadFiles()");
            try
            {
                // OpenIfExists creates the folder if it is missing, so the following DeleteAsync
                // always has a folder to delete.
                var uploadDir = await PCLStorage.FileSystem.Current.LocalStorage.CreateFolderAsync(photoDirectory, CreationCollisionOption.OpenIfExists);
                await uploadDir.DeleteAsync();
            }
            catch (OperationCanceledException ex)
            {
                _loggingService.Warn("DeleteUploadFiles():" + ex.Message);
            }
            catch (Exception ex)
            {
                _loggingService.Warn("DeleteUploadFiles():" + ex.Message);
            }
        }

        public string GetCurrentAppPath(bool UseCacheDatabase = false)
        {
            // With UseCacheDatabase the name is "cache.db3"; otherwise it is the current Zumero
            // username plus ".db3", passed explicitly so CurrentSiteDatabaseFilePath uses it as
            // given.
            string currentSiteDatabaseFilename = (UseCacheDatabase ? CacheDatabaseName : ZumeroUsername) + ".db3";
            return CurrentSiteDatabaseFilePath(currentSiteDatabaseFilename);
        }

        private (string databasePath, string zumeroUser, string zumeroPassword) PreviousZumeroConnectionInfo()
        {
            // Missing keys and null values both become string.Empty in the returned tuple.
            string zumeroUser = _applicationProperties.ContainsKey("PreviousZumeroUser") ? (string)_applicationProperties.GetValueForKey("PreviousZumeroUser") : string.Empty;
            string zumeroPassword = _applicationProperties.ContainsKey("PreviousZumeroPassword") ? (string)_applicationProperties.GetValueForKey("PreviousZumeroPassword") : string.Empty;
            string databasePath = _applicationProperties.ContainsKey("PreviousDatabasePath") ? (string)_applicationProperties.GetValueForKey("PreviousDatabasePath") : string.Empty;
            return (string.IsNullOrEmpty(databasePath) ? string.Empty : databasePath,
                string.IsNullOrEmpty(zumeroUser) ? string.Empty : zumeroUser,
                string.IsNullOrEmpty(zumeroPassword) ? string.Empty : zumeroPassword);
        }

        /// <summary>
        /// A switch is reported only when a previous user was saved, is non-empty and differs
        /// (case-sensitively) from zumeroUser. For example, saved "abc" with new "xyz" returns the
        /// saved path, user and password, while saved "abc" with new "abc" returns three empty
        /// strings.
        /// </summary>
        public (string databasePath, string siteId, string zumeroPassword) GetSiteSwitchInfo(string zumeroUser)
        {
            bool switchSite = false;

            if (_applicationProperties.ContainsKey("PreviousZumeroUser"))
            {
                string previousZumeroUsername = (string)_applicationProperties.GetValueForKey("PreviousZumeroUser");
                if (!(string.IsNullOrEmpty(previousZumeroUsername) || previousZumeroUsername.Equals(zumeroUser)))
                {
                    switchSite = true;
                }
            }

            if (!switchSite)
            {
                return (string.Empty, string.Empty, string.Empty);
            }

            // The second tuple element holds the saved previous Zumero username, which fills the
            // siteId slot.
            return PreviousZumeroConnectionInfo();
        }
        #endregion
        #endregion
    }
}
