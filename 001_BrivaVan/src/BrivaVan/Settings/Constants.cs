/*
 * Declares one class of compile-time constants used across the app: string keys and some literal
 * display text, integer result and error codes, page navigation targets, style and value-converter
 * keys, backend version thresholds, service paths and request parameters, validation patterns and
 * length limits, icon names and glyphs, and colour strings. Nearly every member is const, so the
 * compiler copies each value into every place that reads it; another assembly built against this
 * one keeps the old value until it is rebuilt too. Only MINDATE_ONE_DAY and EIGHT_HOURS are static
 * fields, read at run time and shared by all callers. RESOURCE_VALUE is derived from BaseUrl, and
 * the nested Config.IsRegistered from IS_REGISTERED.
 */
using Xamarin.Forms;

namespace BrivaVan.Settings
{
    /// <summary>
    /// Holds no instance state, so callers reach every member through the type name (Constants.X);
    /// consts are implicitly static, so a created instance would expose nothing. The nested
    /// ObnedorConstants.Config republishes one key under a second path.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// String values in this class are matched exactly as written: C# string equality is
        /// ordinal and case-sensitive, so a key that differs only in case from the one it was
        /// stored under ("OK" versus "Ok" further down) counts as a different key.
        /// </summary>
        public const string SHOW_TOOLTIP = "ShowToolTip";

        /// <summary>
        /// A dotted version held as text; under a plain ordinal string comparison "1.10.0" sorts
        /// before "1.9.0" because '1' is less than '9', so versions must be parsed before they are
        /// ordered.
        /// </summary>
        public const string FormVersionV1_0_0 = "1.0.0";

        public const string EXPAND_ICON = "icon-arrow-down2";
        public const string COLLAPSE_ICON = "icon-arrow-up2";

        /// <summary>
        /// Most keys in this run are the constant name rewritten in PascalCase; where the two
        /// differ (AUTHENTICATE_NULL, EXCEED_LOCATION_NAME, HaveInternetConnection and others
        /// below), search by value rather than by constant name when renaming.
        /// </summary>
        public const string MANDATORY_PROMPT = "MandatoryPrompt";
        public const string APPLICABLE_CONFIRMATION = "ApplicableConfirmation";
        public const string NOT_APPLICABLE_CONFIRMATION = "NotApplicableConfirmation";

        public const string ALLOW_SERVICE = "AllowService";
        public const string IS_ID_CARD_SCAN = "IsIdCardScan";
        public const string IS_QR_CODE_SCAN = "IsQRCodeScan";
        public const string ALLOW_SERVICE_PROMPT = "AllowServicePrompt";
        public const string APP_LOCKED = "AppLocked";
        /// <summary>
        /// The value "AuthenticateResultIsNull" carries more words than the constant name.
        /// </summary>
        public const string AUTHENTICATE_NULL = "AuthenticateResultIsNull";
        public const string AUTHORISE = "Authorise";
        public const string BOOK_ON_RESUMED = "BookOnResumed";
        public const string BOOKON = "BookOn";
        public const string BOOKOFF = "BookOff";
        public const string ON_SITE = "OnSite";
        public const string OFF_SITE = "OffSite";
        /// <summary>
        /// Holds the same "Cancel" as CANCEL further down, but the two are separate declarations,
        /// so editing one leaves the other unchanged.
        /// </summary>
        public const string CANCEL_BUTTON_TEXT = "Cancel";
        public const string CANNOT_FIND_ANY_HISTORY_FOR_THIS_TYPE = "CannotFindAnyHistoryForThisType";
        public const string CHECK_CALL = "CheckCall";
        public const string CHECK_CALL_DUE = "CheckCallDue";
        public const string CHECK_CAMERA_PERMISSION = "CheckCameraPermission";
        public const string CHECK_STORAGE_PERMISSION = "CheckStoragePermission";
        /// <summary>
        /// Lower-case value, like PHOTOS, LOCATION, INCIDENT and TOUR further down; a
        /// case-sensitive lookup for "Comment" won't find it.
        /// </summary>
        public const string COMMENT = "comment";
        public const string LOCATION_FROM_LOCATION_SELECTION_PAGE = "LocationFromLocationSelectionPage";
        public const string COMPLETE_IN_ORDER = "CompleteInOrder";
        public const string CONFIRMATION_REQUIRED = "ConfirmationRequired";
        public const string WRITE_TAG_WARNING = "WriteTagWarning";
        public const string COMPATIBLE_IOS = "CompatibleiOS";
        public const string DATA_SYNC_COMPLETED = "DataSyncCompleted";
        public const string DATA_SYNCING = "DataSyncing";
        public const string DUE = "Due";
        public const string EDIT_PHOTO = "EditPhoto";
        public const string ENABLE_CAMERA_PERMISSION = "EnableCameraPermission";
        public const string PHOTO_DIRECTORY = "PhotoDirectory";
        public const string EMPLOYEE_NAME = "EmployeeName";
        public const string EMPTY_NAME_ERROR = "EmptyName";
        /// <summary>
        /// The constant's name and its value are spelled differently, so a text search for one
        /// won't turn up the other.
        /// </summary>
        public const string ENTER_TEXT_ROMPT = "EnterTextPrompt";
        public const string CLEAR_ANSWER_PROMPT = "ClearAnswerPrompt";

        // error code
        public const int SUCCESS_CODE = 0;
        /// <summary>
        /// These codes are plain ints, not an enum, so nothing keeps two meanings from sharing a
        /// number: SYSTEM_OFFLINE_40 has the same value as CHECK_CALL_BUTTON_CODE. A switch with
        /// both as case labels would fail to compile, because C# rejects duplicate case values.
        /// </summary>
        public const int ERROR_CODE_NO_NEW_CONFIG = 120;
        /// <summary>
        /// Three codes carry the SYSTEM_OFFLINE name (40, 645, 655), and ERROR_CODE_YOU_ARE_OFFLINE
        /// adds 715; a test for "offline" has to list every value it means to cover.
        /// </summary>
        public const int SYSTEM_OFFLINE_40 = 40;
        /// <summary>
        /// From 600 to 725 the codes mostly step by 5 (600, 605, 610, ...), with 606, 607 and 621
        /// fitted in between and 650, 665 and 670 left unused; a new code placed in a gap must not
        /// reuse a taken value.
        /// </summary>
        public const int TG_CODE_NOT_KNOWN = 600;
        public const int TG_CODE_PIN_NOT_KNOWN = 605;
        public const int TG_CODE_PASSWORD_NOT_KNOWN = 606;
        public const int TG_CODE_USERNAME_PASSWORD_NOT_KNOWN = 607;
        public const int SIN_NOT_KNOWN = 610;
        public const int PIN_SIN_NOT_KNOWN = 615;
        public const int PIN_NOT_KNOWN = 620;
        public const int PASSWORD_NOT_KNOWN = 621;
        public const int PORTAL_URL_ISSUE = 625;
        public const int PORTAL_URL_NOT_SET = 630;
        public const int DEVICE_UNRECOGNIZED = 635;
        public const int DEVICE_REGISTRATION_FAILED = 640;
        public const int SYSTEM_OFFLINE_645 = 645;
        public const int SYSTEM_OFFLINE_655 = 655;
        public const int LOCATION_NOT_TRUSTED = 660;
        public const int ENABLE_LOCATION_SERVICE = 675;
        public const int GPS_TIMEOUT = 680;
        public const int SOS_HELP_ON_THE_WAY = 685;
        public const int ERROR_CODE_SELF_PORTRAIT_MISSING = 690;
        public const int ERROR_CODE_ID_BADGE_MISSING = 695;
        /// <summary>
        /// Stands for both of the two preceding cases at once, but it is a value of its own: it is
        /// not 690 + 695 and not a bit flag, so it can't be built or tested by combining them.
        /// </summary>
        public const int ERROR_CODE_SELF_PORTRAIT_ID_BADGE_MISSING = 700;
        public const int ERROR_CODE_TOO_LATE_TO_TAKE_PHOTO = 705;
        public const int ENABLE_LOCATION_PERMISSION = 710;
        public const int ERROR_CODE_YOU_ARE_OFFLINE = 715;
        public const int TURN_OFF_MOCK_LOCATION = 720;
        public const int ERROR_CODE_JSON_SCHEMA_VALIDATION_FAILED = 725;

        //NFC associated error code
        public const int ERROR_CODE_NO_NFC_TAG = 730;
        /// <summary>
        /// NFC codes run consecutively from 730 to 739, so a range test of code &gt;= 730
        /// &amp;&amp; code &lt;= 739 picks out exactly the NFC codes in this file; 740 and 741
        /// follow without the NFC name.
        /// </summary>
        public const int ERROR_CODE_NFC_TAG_NOT_SUPPORTED = 731;
        public const int ERROR_CODE_NFC_NO_TAG_NEARBY = 732;
        public const int ERROR_CODE_NFC_NOT_WRITEABLE = 733;
        public const int ERROR_CODE_NFC_IS_TOO_SMALL = 734;
        public const int ERROR_CODE_NFC_RECORD_IS_NOT_VALID = 735;
        public const int ERROR_CODE_NFC_IS_LOST = 736;
        public const int ERROR_CODE_NFC_IO_ERROR = 737;
        public const int ERROR_CODE_NFC_FORMAT_ERROR = 738;
        public const int ERROR_CODE_NFC_EXCEPTION = 739;
        public const int ERROR_CODE_CANCELLED_EXCEPTION = 740;

        public const int ERROR_CODE_ZUMERO_SYNC_EXCEPTION = 741;

        public const string EMPTY_SITE_DETAIL = "EmptySiteDetail";
        public const string ENABLE_NFC = "EnableNFC";
        /// <summary>
        /// The value "ExceedNameCharacters" leaves out the word Location that appears in the
        /// constant name.
        /// </summary>
        public const string EXCEED_LOCATION_NAME = "ExceedNameCharacters";
        public const string EXIT_PROMPT = "ExitPrompt";
        public const string SKIPPED_REASON_REQUIRED = "SkippedReasonRequired";
        public const string SKIPPED_REASON_REQUIRES_COMMENT = "SkippedReasonRequiresComment";
        public const string FAILURE_REASON_REQUIRED = "FailureReasonRequired";
        public const string FAILURE_REASON_REQUIRES_COMMENT = "FailureReasonRequiresComment";
        public const string FIRST_TIME_DATA_SYNC = "FirstTimeDataSync";
        public const string FORM_LIST_PAGE = "FormListPage";
        public const string GET_SAS_TOKEN_FAILED = "GetSasTokenFailed";
        public const string INFO = "Info";
        public const string IN_PROGRESS = "InProgress";
        public const string INVALID_QR_CODE = "InvalidQRCode";
        public const string IMPORTANT = "Important";
        public const string LOADING = "Loading";
        public const string LOGIN_TEXT = "Login";
        public const string LOGOUT = "Logout";
        public const string MULTI_USER_MODE_TEXT = "MultiUserMode";
        /// <summary>
        /// The Android and iOS prompts are separate keys, and NFC_SWIPE_PROMPT further down is a
        /// third one with no platform in its name.
        /// </summary>
        public const string NFC_PROMPT_FOR_ANDROID = "NfcSwipePromptAndroid";
        public const string NFC_PROMPT_FOR_IOS = "NfcSwipePromptiOS";
        public const string NFC_NOT_AVAILABLE = "NFCNotAvailable";
        public const string NOT_ACCESSIBLE = "NotAccessible";
        public const string NOT_AVAILABLE = "NotAvailable";
        public const string NO_CAMERA_AVAILABLE = "NoCameraAvailable";
        public const string NO_CHECK_CALLS_TO_DO = "NoCheckCallsToDo";
        public const string NO_RESPONSE_CONTENT = "NoResponseContent";
        public const string NOTE_EXCEED_MAXIMUM_CHARACTERS = "NoteExceedMaximumCharacters";
        public const string NO_SAS_TOKEN = "NoSasToken";
        public const string NO = "No";
        public const string NOT_STARTED = "NotStarted";
        public const string STARTED = "Started";
        public const string SCAN_SUCCESS = "ScanSuccess";
        public const string SEARCH_TEXT = "Search";
        public const string SCHEDULE_TOUR_IS_DUE = "ScheduleTourIsDue";
        /// <summary>
        /// "OK" here and OK_BUTTON_TEXT's "Ok" differ only in case, which is enough for ordinal
        /// comparison to treat them as different strings.
        /// </summary>
        public const string OK = "OK";
        public const string OVERWRITE_PROMPT = "OverwritePrompt";
        public const string SHARE_INCIDENT_ALERT = "ShareIncidentAlert";
        public const string PASSWORD = "Password";
        public const string PAUSED = "Paused";
        public const string PATH = "Path";
        public const string PHOTO_REPLACE_QUESTION = "PhotoReplaceQuestion";
        public const string PHOTOS = "photos";
        public const string PIN = "Pin";
        public const string REGISTER_TEXT = "Register";
        public const string REGISTERING = "Registering";
        public const string REGISTRATION = "Registration";
        public const string RELOGIN_MESSAGE = "ReLoginMessage";
        public const string REMOVE = "Remove";
        public const string REPLACE = "Replace";
        public const string RETAKE_PHOTO = "RetakePhoto";
        public const string RETAKE_PHOTO_QUESTION = "RetakePhotoQuestion";
        /// <summary>
        /// The name is spelled as it stands; the value "RequiredManagerForSin" is spelled
        /// differently, so searches on one miss the other.
        /// </summary>
        public const string REQURIED_MANAGER_FOR_SIN = "RequiredManagerForSin";
        public const string SAVE = "Save";
        public const string SAVE_AS_INACTIVE_PROMPT = "SaveAsInactivePrompt";
        public const string SAVED = "Saved";
        public const string SCANNED_CODE_INVALID_RANGE = "ScannedCodeInvalidRange";
        public const string SCANNED_CODE_IS_EMPTY = "ScannedCodeIsEmpty";
        public const string SCANNED_CODE_SPECIAL_CHARACTERS_ERROR = "ScannedCodeSpecialCharactersError";
        public const string SHARED_USER_MODE_TEXT = "SharedUserMode";
        public const string SIN = "Sin";
        public const string SINGLE_USER_MODE_TEXT = "SingleUserMode";
        /// <summary>
        /// Written in PascalCase, unlike its neighbours, and its value adds "ForForm" to the name.
        /// </summary>
        public const string HaveInternetConnection = "HaveInternetConnectionForForm";
        public const string SIN_REQUIRED = "SinRequired";
        public const string SOS_MESSAGE = "SosMessage";
        public const string SOS_SUBMISSION = "SosSubmission";
        public const string START_THE_TOUR = "StartTheTour";
        public const string START_THE_AUDIT = "StartTheAudit";
        public const string TOUR_LOCATION_VISITED = "TourLocationVisited";
        public const string SYNC_FAILED = "SyncFailed";
        public const string TASK_WAS_CANCELLED = "TaskWasCancelled";
        public const string TRY_AGAIN = "TryAgain";
        public const string TAG_TO_WRITE = "TagToWrite";
        public const string TITLE_IS_MISSING = "TitleIsMissing";
        public const string THIS_TOUR_HAS_NO_LOCATIONS_DEFINED = "ThisTourHasNoLocationsDefined";
        public const string THIS_AUDIT_HAS_NO_LOCATIONS_DEFINED = "ThisAuditHasNoLocationsDefined";
        public const string STATUS_IS_MISSING = "StatusIsMissing";
        public const string TOUR_NOT_IN_TIME_RANGE = "TourNotInTimeRange";
        public const string AUDIT_NOT_IN_TIME_RANGE = "AuditNotInTimeRange";
        public const string OBNEDOR_USER_REGISTER_INSTRUCTION = "ObnedorUserRegisterInstruction";
        public const string NOTES = "Notes";
        public const string UPDATE = "Update";
        public const string USERNAME = "Username";
        public const string USERNAME_NOT_KNOWN = "UsernameNotKnown";
        public const string UNEXPECTED_ERROR = "UnexpectedError";
        public const string YES = "Yes";
        public const string YOU_ARE_OFFLINE = "YouAreOffline";
        public const string INVALID_CODE = "InvalidCode";
        public const string INVALID_TAG_TYPE = "InvalidTagType";
        public const string UPGRADE_APP = "UpgradeApp";
        public const string UNSUPPORTED_FORM = "UnsupportedForm";

        // Date and Time
        public const string DATE_FORMAT = "yyyy-MM-dd";
        /// <summary>
        /// Puts the day first, unlike DATE_FORMAT's year-month-day order. In .NET custom format
        /// strings MM means month and mm means minutes, so changing the letter case changes what is
        /// printed.
        /// </summary>
        public const string UK_DATE_FORMAT = "dd-MM-yyyy";
        /// <summary>
        /// Each letter is escaped with a backslash, which a .NET custom format string prints as a
        /// literal character, and hyphens are literal too; formatting any DateTime with it gives
        /// the fixed text dd-mm-yyyy, a placeholder rather than a date.
        /// </summary>
        public const string CHOOSE_A_DATE_FORMAT = @"\d\d-\m\m-\y\y\y\y";
        /// <summary>
        /// HH is the two-digit 24-hour clock, while hh would give 12-hour values; in .NET custom
        /// formats ':' is replaced by the current culture's time separator.
        /// </summary>
        public const string TIME_FORMAT = "HH:mm";
        /// <summary>
        /// Holds no date or time specifiers, so used as a .NET custom format it yields the same
        /// text for every value, with only the ':' taken from the culture.
        /// </summary>
        public const string CHOOSE_A_TIME_FORMAT = "- -:- -";

        public const string NO_WORK_AVAILABLE = "NoWorkAvailable";

        public const string SUCCESSFULLY_SUBMITTED = "SuccessfullySubmitted";
        public const string SUBMISSION_FAILED = "SubmissionFailed";
        public const string EMPLOYEE_CODE_EMPTY = "EmployeeCodeEmpty";

        //Application Properties
        public const string IS_FIRST_LOGIN = "IsFirstLogin";
        /// <summary>
        /// IS_REGISTERED in this group is republished as ObnedorConstants.Config.IsRegistered, and
        /// both resolve to the same string at compile time.
        /// </summary>
        public const string HAS_NEVER_BEEN_SYNCED = "HasNeverBeenSynced";
        public const string CLOCK_IN_DEVICE_ID = "ClockInDeviceId";
        public const string MANAGER_USER_AUTH_TOKEN = "ManagerUserAuthToken";
        public const string IS_THEME_CHANGED = "IsThemeChanged";
        public const string PORTAL_CONFIG_REFRESHED = "PortalConfigRefreshed";
        public const string SITEDETAILS_RESPONSE_DATA = "SiteDetailsResponseData";
        public const string HAS_SYSTEM_DIALOG_DISPLAY = "HasSystemDialogDisplay";

        /// <summary>
        /// Lower snake_case, unlike the PascalCase keys around them; access_token is the standard
        /// OAuth 2.0 token-response field name, and expires_on follows the same style.
        /// </summary>
        public const string ACCESS_TOKEN = "access_token";
        public const string EXPIRES_ON = "expires_on";
        public const string REGISTRATION_FAILURE_TIME = "RegistrationFailureTime";
        public const string FAILURE_COUNT = "FailureCount";
        public const string OBNEDOR_CODE = "ObnedorCode";

        /// <summary>
        /// A key string, whereas DATE_TIME_DIFF_THRESHOLD_SECS further down is the number 5; one
        /// names a stored value and the other is a limit.
        /// </summary>
        public const string DATE_TIME_DIFF_SECS = "DateTimeDiffSecs";
        public const string MUST_SYNC = "MustSync";
        public const string USER_IS_LOGGED_OUT = "UserIsLoggedOut";
        public const string PRIMARY_SYNC_COMPLETED = "PrimarySyncCompleted";
        public const string PROOF_OF_PRESENCE_DONE = "ProofOfPresenceDone";
        public const string PUNCH_RESPONSE_DATA = "PunchResponseData";
        public const string NEXT_BOOK_ON_OVERWRITE_PUNCH_DATA = "NextBookOnOverWritePunchData";
        /// <summary>
        /// The value says "UtcDateTime" while the name says UNIX_TIMESTAMP; search by value when
        /// tracing what is stored under this key.
        /// </summary>
        public const string BOOK_ON_UNIX_TIMESTAMP = "BookOnUtcDateTime";
        public const string USING_CAMERA = "UsingCamera";
        public const string USER_MODE = "UserMode";
        public const string SITE_LOCATIONS_DOWNLOADED = "SiteLocationsDownloaded";
        public const string IS_REGISTERED = "IsRegistered";
        /// <summary>
        /// The name and the value share the spelling "AUTHENICATED"/"IsAuthenicated", and a key
        /// spelled any other way is a different key under ordinal comparison.
        /// </summary>
        public const string IS_TG_USER_AUTHENICATED = "IsAuthenicated";
        public const string DEFAULT_LANGUAGE_CODE = "DefaultLanguageCode";
        public const string PREVIOUS_DATABASEPATH = "PreviousDatabasePath";
        public const string PREVIOUS_ZUMEROUSER = "PreviousZumeroUser";
        public const string PREVIOUS_ZUMEROPASSWORD = "PreviousZumeroPassword";
        public const string APP_VERSION = "AppVersion";
        public const string ON_PREMISE = "OnPremise";
        public const string TRY_GET_EMPLOYEE_PORTAL_CONFIG = "TryGetEmployeePortalConfig";
        public const string READY_TO_CALL_CONFIG_API = "ReadyToCallConfigAPI";
        public const string CONFIG_API_CALL_TIME = "ConfigAPICallTime";
        public const string GPS_ACCURACY_RANGE = "GPSAccuracyRange";

        //Page Names
        public const string LOGIN_PAGE = "LoginPage";
        public const string ROOT_LOGIN_PAGE = "RootPage/LoginPage";
        public const string ABSOLUTE_ROOT_LOGIN_PAGE = "app:///RootPage/LoginPage";
        /// <summary>
        /// Three segments deep (RootPage, then RegistrationPage, then the user login page), so the
        /// target sits under the registration page rather than directly under RootPage.
        /// </summary>
        public const string ABSOLUTE_ROOT_OBNEDOR_USER_LOGIN_PAGE = "app:///RootPage/RegistrationPage/ObnedorUserLoginPage";
        /// <summary>
        /// The ROOT_ and plain forms of this constant hold the same value
        /// ("ObnedorUserLoginPage"), so both navigate relatively, with no root segment.
        /// </summary>
        public const string ROOT_OBNEDOR_USER_LOGIN_PAGE = "ObnedorUserLoginPage";
        public const string OBNEDOR_USER_LOGIN_PAGE = "ObnedorUserLoginPage";
        public const string TOUR_LOCATION_PAGE = "TourLocationPage";
        public const string TOUR_PAGE = "TourPage";
        public const string AUDIT_PAGE = "AuditPage";
        public const string AUDIT_LOCATION_PAGE = "AuditLocationPage";
        public const string NOTES_PAGE = "NotesPage";
        public const string EDIT_PHOTO_PAGE = "EditPhotoPage";
        public const string TOURS_LIST_PAGE = "ToursListPage";
        public const string AUDITS_LIST_PAGE = "AuditsListPage";
        public const string FORM_PAGE = "FormPage";
        /// <summary>
        /// FORM_ITEM is a page-like key without the Page suffix, next to FORM_PAGE which has it.
        /// </summary>
        public const string FORM_ITEM = "FormItem";
        /// <summary>
        /// The four icon names from here pair with the SETTINGS, CALLS and ABOUT texts and with
        /// FORM_PAGE; changing an icon affects only the name string, not the text.
        /// </summary>
        public const string FORM_ICON = "icon-stack-list";
        public const string SETTINGS_ICON = "icon-cog2";
        public const string ABOUT_ICON = "icon-info2";
        public const string CALLS_ICON = "icon-clock3";
        public const string SETTINGS_TEXT = "Settings";
        public const string CALLS_TEXT = "Calls";
        public const string ABOUT_TEXT = "About";
        public const string QUESTION_ANSWER_PAGE = "QuestionAnswerPage";
        public const string HOMEPAGE = "HomePage";
        /// <summary>
        /// A bare suffix: "Home" followed by PAGE gives the same string as HOMEPAGE.
        /// </summary>
        public const string PAGE = "Page";
        /// <summary>
        /// REGISTRATIONPAGE and ROOT_REG_PAGE below hold the same value, yet they are separate
        /// literals, so editing one leaves the other unchanged.
        /// </summary>
        public const string REGISTRATIONPAGE = "RootPage/RegistrationPage";
        public const string ABSOLUTE_REGISTRATIONPAGE = "app:///RootPage/RegistrationPage";
        public const string ABSOLUTE_REGISTRATION_PAGE_LOCATION_MANAGER = "app:///RootPage/RegistrationPageLocationManager";
        public const string REGISTRATION_PAGE_LOCATION_MANAGER = "RootPage/RegistrationPageLocationManager";
        public const string SETTINGS_PAGE_LOCATION_MANAGER = "SettingsPageLocationManager";
        public const string ROOT_REG_PAGE = "RootPage/RegistrationPage";
        public const string ROOT_HOME_PAGE = "RootPage/HomePage";
        public const string DUTYPAGE = "DutyPage";
        public const string SITE_INFO_PAGE = "SiteInfoPage";
        public const string SITE_TREE_PAGE = "SiteTreePage";
        public const string EMPLOYEE_PAGE = "EmployeePage";
        /// <summary>
        /// The spelling "Maintanence" is carried into the value as well as the name, so a lookup
        /// using any other spelling won't match.
        /// </summary>
        public const string ABSOLUTE_MAINTANENCE_SELECTION_PAGE = "app:///RootPage/MaintanenceSelectionPage";
        public const string ADD_EDIT_LOCATION_PAGE = "AddEditLocationPage";
        /// <summary>
        /// EDIT_LOCATION_PAGE and ADD_LOCATION_PAGE have no Page suffix in their values, unlike
        /// ADD_EDIT_LOCATION_PAGE just above.
        /// </summary>
        public const string EDIT_LOCATION_PAGE = "EditLocation";
        public const string ADD_LOCATION_PAGE = "AddLocation";
        public const string MAINTANENCE_SELECTION_PAGE = "MaintanenceSelectionPage";
        public const string THEME_CHANGER_PAGE = "ThemeChangerPage";
        public const string ROOT_PHOTOS_UPLOADER_PAGE = "RootPage/PhotosUploaderPage";
        public const string ABSOLUTE_ROOT_HOME_PAGE = "app:///RootPage/HomePage";
        public const string ABSOLUTE_ROOT_SETTINGS_PAGE = "app:///RootPage/SettingsPage";
        public const string ABSOLUTE_ROOT_PHOTOS_UPLOADER_PAGE = "app:///RootPage/PhotosUploaderPage";
        public const string INCIDENT_REPORT_PAGE = "IncidentReportPage";
        public const string BRIEFING_PAGE = "BriefingPage";
        /// <summary>
        /// BRIEFING_HISTORY and BRIEFING_INFO also have no Page suffix, unlike BRIEFING_PAGE.
        /// </summary>
        public const string BRIEFING_HISTORY = "BriefingHistory";
        public const string BRIEFING_INFO = "BriefingInfo";
        public const string INCIDENTS_LIST_PAGE = "IncidentsListPage";
        public const string DUTY_CALLS_PAGE = "DutyCallsPage";
        public const string COMMENTS_PAGE = "CommentsPage";
        public const string PHOTOS_COLLECTION_PAGE = "PhotosCollectionPage";
        public const string MORE_DUTY_PAGE = "MoreDutyPage";
        public const string INCIDENT_TYPES_LIST_PAGE = "IncidentTypesListPage";
        public const string INCIDENT_HISTORY_PAGE = "IncidentHistoryPage";
        public const string TOUR_HISTORY_PAGE = "TourHistoryPage";
        public const string SETTINGS_PAGE = "SettingsPage";
        public const string ABOUT_PAGE = "AboutPage";
        public const string LOCATION_SELECTION_PAGE = "LocationSelectionPage";
        public const string SEARCH_FOR_WORK_PAGE = "SearchForWorkPage";
        public const string SEARCH_FOR_WORK_RESULTS_PAGE = "SearchForWorkResultsPage";
        public const string REQUEST_FOR_WORK_PAGE = "RequestForWorkPage";

        //Style key names
        public const string CUSTOM_CONTENT_PAGE_STYLE = "CustomContentPageStyle";
        /// <summary>
        /// Style keys mostly equal the constant name in PascalCase; REG_LOGIN_ENTRY_STYLE,
        /// CUSTOM_ENTRY_ICON_STYLE, MANAGER_APP_CUSTOM_ICON_LABEL_STYLE, CUSTOM_EDITOR_STYLE and
        /// CUSTOM_DATE_PICKER_STYLE use other words in their values.
        /// </summary>
        public const string NAVIGATION_PAGE_STYLE = "NavigationPageStyle";
        public const string MANAGER_APP_CUSTOM_NAVIGATION_PAGE_STYLE = "ManagerAppCustomNavigationPageStyle";
        public const string TAG_LABEL_STYLE = "TagLabelStyle";
        public const string REG_LOGIN_ENTRY_STYLE = "RegistrationLoginStyle";
        public const string ENTRY_STYLE = "EntryStyle";
        public const string UNDERLINE_ENTRY_STYLE = "UnderlineEntryStyle";
        public const string CUSTOM_ENTRY_ICON_STYLE = "CustomIconEntryStyle";
        public const string MANAGER_APP_CUSTOM_ICON_LABEL_STYLE = "ManagerAppCustomIconStyle";
        public const string LABEL_STYLE = "LabelStyle";
        public const string HOME_SCREEN_LABEL_STYLE = "HomeScreenLabelStyle";
        public const string BOLD_LABEL_STYLE = "BoldLabelStyle";
        public const string LOGIN_BUTTON_STYLE = "LoginButtonStyle";
        public const string PICKER_STYLE = "PickerStyle";
        public const string SINGLE_LINE_PICKER_STYLE = "SingleLinePickerStyle";
        public const string TOOLBAR_PICKER_IOS_STYLE = "ToolbarPickeriOSStyle";
        public const string MANAGER_APP_CUSTOM_PICKER_STYLE = "ManagerAppPickerStyle";
        public const string LAYOUT_STYLE = "LayoutStyle";
        public const string LIST_PAGE_STYLE = "ListPageStyle";
        public const string ABSOLUTE_LAYOUT_NAVIGATION_BAR_STYLE = "AbsoluteLayoutNavigationBarStyle";
        public const string LIST_VIEW_CELL_STYLE = "ListViewCellStyle";
        public const string ACTION_ITEM_LAYOUT_STYLE = "ActionItemLayoutStyle";
        public const string FRAME_STYLE = "FrameStyle";
        public const string ICON_BUTTON_STYLE = "IconButtonStyle";
        public const string ICON_LABEL_STYLE = "IconLabelStyle";
        public const string DARK_ICON_LABEL_STYLE = "DarkIconLabelStyle";
        public const string ICON_NO_BORDER_BUTTON_STYLE = "IconNoBorderButtonStyle";
        public const string CUSTOM_DARK_ICON_LABEL_STYLE = "CustomDarkIconLabelStyle";
        public const string CUSTOM_TRANSPARENT_DARK_ICON_LABEL_STYLE = "CustomTransparentDarkIconLabelStyle";
        public const string BOTTOM_BAR_LAYOUT_STYLE = "BottomBarLayoutStyle";
        public const string CUSTOM_SECTION_LABEL_STYLE = "CustomSectionLabelStyle";
        public const string CUSTOM_LIGHT_LABEL_STYLE = "CustomLightLabelStyle";
        public const string CUSTOM_CONTENT_LABEL_STYLE = "CustomContentLabelStyle";
        public const string CUSTOM_LIGHT_BOX_VIEW_STYLE = "CustomLightBoxViewStyle";
        public const string CUSTOM_LOGIN_ICON_LABEL_STYLE = "CustomLoginIconLabelStyle";
        public const string DARK_LAYOUT_STYLE = "DarkLayoutStyle";
        public const string DARK_ICON_BUTTON_STYLE = "DarkIconButtonStyle";
        public const string LIGHT_ICON_BUTTON_STYLE = "LightIconButtonStyle";
        public const string TICK_CROSS_BUTTON_STYLE = "TickCrossButtonStyle";
        public const string TRANSPARENT_ICON_LABEL_STYLE = "TransparentIconLabelStyle";
        public const string LIGHT_BUTTON_STYLE = "LightButtonStyle";
        public const string CUSTOM_SWITCH_LAYOUT_STYLE = "CustomSwitchLayoutStyle";
        public const string ALTERNATIVE_LISTVIEW_STYLE = "AlternativeListViewStyle";
        public const string CUSTOM_EDITOR_STYLE = "EditorStyle";
        /// <summary>
        /// The value begins with "Customer", not "Custom" as in the constant name.
        /// </summary>
        public const string CUSTOM_DATE_PICKER_STYLE = "CustomerDatePickerStyle";
        public const string CUSTOM_TIME_PICKER_STYLE = "CustomTimePickerStyle";

        // Font Awesome Icon
        public const string AnsweredChar = "\uE367";
        public const string UnansweredChar = "\uE439";
        public const string MandatoryChar = "\uE0F8";
        /// <summary>
        /// CLOSE_ICON and CHECKMARK_ICON are glyph characters, while TICK_ICON and CROSS_ICON
        /// further down are icon names; the two kinds are not interchangeable.
        /// </summary>
        public const string CLOSE_ICON = "\uE36B";
        public const string CHECKMARK_ICON = "\uE370";

        //Converter keys

        public const string NEGATE_CONVERTER = "inverter";
        /// <summary>
        /// camelCase value, unlike the PascalCase converter keys around it.
        /// </summary>
        public const string BADGE_VISIBILITY_CONVERTER = "badgeVisibilityConverter";
        public const string BOOL_TO_BACKGROUNDCOLOR_CONVERTER = "BoolToBackgroundColorConverter";
        public const string BOOL_TO_INVERSE_BACKGROUND_COLOR_CONVERTER = "BoolToInverseBackgroundColorConverter";
        public const string USERNAME_CONVERTER = "UsernameConverter";
        /// <summary>
        /// The value ends in "Convert", not "Converter", so it doesn't follow the pattern of its
        /// neighbours.
        /// </summary>
        public const string STRING_TO_COLOR_CONVERTER = "StringToColorConvert";
        public const string SHARED_TEXT_CONVERTER = "SharedTextConverter";
        public const string TOUR_STATE_CONVERTER = "TourStateConverter";
        public const string INCIDENT_STATE_CONVERTER = "IncidentStateConverter";
        public const string TOUR_LOCATION_VISITED_TO_COLOR_CONVERTER = "TourLocationVisitedToColorConverter";
        public const string TICK_CROSS_VISIBILITY_CONVERTER = "TickCrossVisibilityConverter";
        public const string STRING_TO_ICON_CONVERTER = "StringToIconConverter";
        public const string FLEXIBLETOUR_TO_ISENABLED_CONVERTER = "FlexibleTourToIsEnabledConverter";
        public const string STATE_TO_TICKCROSS_ICON_CONVERTER = "StateToTickCrossIconConverter";
        public const string TOUR_LOCATION_TO_TAGTYPEID_CONVERTER = "TourLocationToTagTypeIdConverter";
        public const string TOUR_LOCATION_IS_ACCESSIBLE_TO_TEXTCOLOR_CONVERTER = "TourLocationIsAccessibleToTextColorConverter";
        public const string TAGTYPEID_TO_ICON_CONVERTER = "TagTypeIdToIconConverter";
        public const string COORDINATE_TEXT_TO_ICON_CONVERTER = "CoordinateTextToIconConverter";
        public const string TAGCODE_TO_ICON_CONVERTER = "TagCodeToIconConverter";
        public const string NAME_TO_TEXT_COLOR_CONVERTER = "NameToTextColorConverter";
        public const string LOC_CHILDREN_VISIBILITY_CONVERTER = "LocChildrenVisibilityConverter";
        public const string TAP_COLOR_CONVERTER = "TapColorConverter";
        public const string APP_USER_MODE_TO_ICON_CONVERTER = "AppUserModeToIconConverter";
        public const string KEY_TO_TEXT_CONVERTER = "KeyToTextConverter";
        public const string QUESTION_STATUS_TO_COLOR_CONVERTER = "QuestionStatusToColorConverter";
        public const string FORM_STATUS_TO_TEXT_COLOR_CONVERTER = "FormStatusToTextColorConverter";
        public const string FORM_STATUS_TO_BOOL_CONVERTER = "FormStatusToBoolConverter";
        public const string DISPLAY_ORDER_COLOR_CONVERTER = "DisplayOrderColorConverter";
        public const string QUESTION_STATUS_TO_ICON_CONVERTER = "QuestionStatusToIconConverter";
        public const string HISTORY_TO_VISIBILITY_CONVERTER = "HistoryToVisibilityConverter";
        public const string UTC_TIME_TO_LOCAL_TIME_CONVERTER = "UTCTimeToLocalTimeConverter";
        public const string SEARCH_FOR_WORK_TIME_CONVERTER = "SearchForWorkTimeConverter";
        public const string TIME_TO_LONG_DATE_STRING_CONVERTER = "TimeToLongDateStringConverter";
        /// <summary>
        /// The value adds "ToText", which the constant name leaves out.
        /// </summary>
        public const string CALL_TYPE_CONVERTER = "CallTypeToTextConverter";
        public const string INVERSE_BOOL_CONVERTER = "InverseBoolConverter";
        public const string SEARCH_FOR_WORK_TYPE_TO_VISIBILITY_CONVERTER = "SearchForWorkTypeToVisibilityConverter";
        public const string SEARCH_FOR_WORK_ITEM_TO_TEXT_CONVERTER = "SearchForWorkItemToTextConverter";
        public const string SEARCH_FOR_WORK_ITEM_TO_FONT_SIZE_CONVERTER = "SearchForWorkItemToFontSizeConverter";
        public const string SEARCH_FOR_WORK_ITEM_TO_PADDING_CONVERTER = "SearchForWorkItemToPaddingConverter";
        public const string SEARCH_FOR_WORK_ITEM_TO_TEXT_DECORATION_CONVERTER = "SearchForWorkItemToTextDecorationConverter";
        public const string WORK_SUMMARY_DISTANCE_TO_TEXT_CONVERTER = "WorkSummaryDistanceToTextConverter";
        public const string ADDRESS_TO_TEXT_CONVERTER = "AddressToTextConverter";
        public const string DURATION_TO_TIMESPAN_CONVERTER = "DurationToTimeSpanConverter";
        // Minimum backend version required

        public const string MINIMUM_SUPPORTED_BACKEND_VERSION = "18.4.0";
        /// <summary>
        /// The integer thresholds rise down the list from 185 to 215, so a value at or above a
        /// later one is also at or above every earlier one. They are ints, separate in type from
        /// the dotted string above and from VERSION_NUMBER.
        /// </summary>
        public const int MINIMUM_SUPPORTED_TOUR_BACKEND_VERSION = 185;
        public const int MINIMUM_SUPPORTED_FORM_BACKEND_VERSION = 190;
        public const int MINIMUM_SUPPORTED_BRIEFING_HEARTBEAT_BACKEND_VERSION = 192;
        public const int MINIMUM_SUPPORTED_TOUR_FORMS_BACKEND_VERSION = 194;
        public const int MINIMUM_SUPPORTED_SEARCH_FOR_WORK_BACKEND_VERSION = 200;
        public const int MINIMUM_SUPPORTED_PAY_LEVEL_RANDOMISETOUR_BACKEND_VERSION = 202;
        public const int MINIMUM_SUPPORTED_INCIDENT_LOCATION_VERSION = 203;
        /// <summary>
        /// The name is spelled as it stands, so search for it exactly.
        /// </summary>
        public const int MINIMUM_SUPPORTED_TOUR_LOCATION_FORMS_DSIABLE_QUQESTIONS = 213;
        public const int MINIMUM_SUPPORTED_TOUR_NEW_FIELDS = 214;
        public const int MINIMUM_SUPPORTED_AUDIT = 215;

        public const string READ_ONLY = "ReadOnly";

        /// <summary>
        /// The value is the constant name itself in upper case, unlike the PascalCase keys
        /// elsewhere.
        /// </summary>
        public const string SERVICE_TYPE = "SERVICE_TYPE";

        /// <summary>
        /// A plain number, 5; it pairs by name with the DATE_TIME_DIFF_SECS key above but is not
        /// itself a key.
        /// </summary>
        public const int DATE_TIME_DIFF_THRESHOLD_SECS = 5;

        // APIs

        public const string TempFolderName = "temp";

        /// <summary>
        /// Most paths here start with "/", but BriefingPath and the four engagement paths don't.
        /// With System.Uri, a relative reference starting with "/" replaces the base URI's whole
        /// path, while one without it resolves against the base path, so the two groups join to a
        /// host differently.
        /// </summary>
        public const string ConfigPath = "/employeeapp/1.0/config";
        public const string ManagerAppLoginPath = "/managerapp/1.0/login";
        public const string ManagerAppEmployeeRfidPath = "/managerapp/1.0/employeerfid";
        public const string ManagerAppSiteDetailsPath = "/managerapp/1.0/sitedetails";
        public const string RegisterDevicePath = "/clockin/1.0/register";
        public const string GetFormPath = "/employeeapp/1.0/form";
        public const string BriefingPath = "employeeapp/1.0/servicedelivery/dailyoccurrencebook";

        public const string SearchForWorkPath = "employeeapp/1.0/engagement/searchforwork";
        public const string RequestForWorkPath = "employeeapp/1.0/engagement/requestwork";
        public const string EmployeePortalConfigPath = "employeeapp/1.0/engagement/config";
        public const string PortalCredentialsAuthPath = "employeeapp/1.0/engagement/authorizeportalcredentials";

        public const string PunchPath = "/clockin/1.0/punch";
        public const string LoginPath = "/clockin/1.0/login";
        public const string UploadImagePath = "/clockin/1.0/uploadImage";
        public const string SasPath = "/employeeapp/1.0/sas";
        public const string ProofOfPresencePath = "/clockin/1.0/proofofpresence";
        /// <summary>
        /// Ends in an open query parameter; the caller appends the id, e.g. TourTokenPath + 42
        /// gives "/clockin/1.0/tourtoken?databaseid=42".
        /// </summary>
        public const string IncidentTokenPath = "/clockin/1.0/incidenttoken?databaseid=";
        public const string TourTokenPath = "/clockin/1.0/tourtoken?databaseid=";
        public const string OAuthUrl = "https://login.microsoftonline.com/tenant.example/oauth2/token?api-version=1.0";
        /// <summary>
        /// A key name, not a path, despite sitting among the paths.
        /// </summary>
        public const string LOGIN_OPERATION_RESULT = "LoginOperationResult";

        //OAuth params
        public const string GRANT_TYPE_KEY = "grant_type";
        /// <summary>
        /// grant_type, resource, client_id and client_secret are the form field names of an OAuth
        /// 2.0 client-credentials token request, sent in a body of APPLICATION_URL_ENCODED type.
        /// </summary>
        public const string RESOURCE_KEY = "resource";
        public const string CLIENT_ID_KEY = "client_id";
        public const string CLIENT_SECRET_KEY = "client_secret";

        /// <summary>
        /// client_credentials is the OAuth 2.0 grant in which the application authenticates as
        /// itself with its client id and secret, with no user credentials.
        /// </summary>
        public const string GRANT_TYPE_VALUE = "client_credentials";

        /// <summary>
        /// RESOURCE_VALUE is built from this value, so changing it changes both.
        /// </summary>
        public const string BaseUrl = "https://apigateway.example";

        /// <summary>
        /// The concatenation of two consts is folded at compile time, so the result stays a const:
        /// BaseUrl's value with one trailing "/" added.
        /// </summary>
        public const string RESOURCE_VALUE = BaseUrl + "/";
        public const string CLIENT_ID_VALUE = "<CLIENT_ID>";
        public const string CLIENT_SECRET_VALUE = "<CLIENT_SECRET>";
        /// <summary>
        /// A path plus query string meant to be appended to a portal host; it starts with "/", so
        /// it replaces any path on the base URI.
        /// </summary>
        public const string PORTAL_PARAMETER_TO_REMEMBER_CREDENTIALS = "/Account/Login?fromApp=App";

        public const string APPLICATION_JSON = "application/json";
        /// <summary>
        /// In an Authorization header the scheme is followed by one space and the token ("Bearer "
        /// + token); AuthenticationHeaderValue(BEARER, token) adds the space itself.
        /// </summary>
        public const string BEARER = "Bearer";

        public const string APPLICATION_URL_ENCODED = "application/x-www-form-urlencoded";


        // JSON Keys

        public const string LOGO_URL = "LogoUrl";
        public const string BRIVAVAN_CONFIG = "BrivaVanConfig";
        public const string EMPLOYEE_PORTAL_CONFIG = "EmployeePortalConfig";
        public const string DEFAULT_LOGO = "obnedor.png";
        /// <summary>
        /// Has the form of a .NET manifest resource name, the default namespace followed by the
        /// file name; Assembly.GetManifestResourceStream matches such names exactly and with case.
        /// </summary>
        public const string CONFIG_FILE = "BrivaVan.BrivaVanConfig.json";
        /// <summary>
        /// "Ok" here differs in case from OK's "OK" above.
        /// </summary>
        public const string OK_BUTTON_TEXT = "Ok";

        // Clock-In Parameter
        public const int DESIRED_ACCURACY = 25;
        /// <summary>
        /// These GPS values are bare ints; only DUTY_GPS_TIME_OUT_SECOND names its unit.
        /// </summary>
        public const int DUTY_GPS_TIME_OUT_SECOND = 60;
        public const int GPS_DISTANCE_RANGE = 100;
        /// <summary>
        /// On a different scale from STANDARD_TOAST_DURATION (15 versus 6000), so the two can't be
        /// swapped without converting.
        /// </summary>
        public const int TOAST_DEFAULT_TIMEOUT = 15;
        public const int GPS_RECORDING_TIME = 30;
        public const string TOAST_TIMEOUT_VALUE = "ToastTimeoutValue";
        public const string GPS_CAPTURE_TIMER = "GpsCaptureTimer";

        /// <summary>
        /// The temporary file name is the main file name with ".~tmp" added.
        /// </summary>
        public const string UWP_TEMP_ROAMING_FILE = "PropertyStore.forms.~tmp";
        public const string UWP_ROAMING_FILE = "PropertyStore.forms";

        /// <summary>
        /// Six button codes, 10 to 60 in steps of 10; 40 equals SYSTEM_OFFLINE_40, so button codes
        /// and result codes must not be handled in the same switch.
        /// </summary>
        public const int PORTAL_BUTTON_CODE = 10;
        public const int VOICEMAIL_BUTTON_CODE = 20;
        public const int BOOK_ON_BUTTON_CODE = 30;
        public const int CHECK_CALL_BUTTON_CODE = 40;
        public const int BOOK_OFF_BUTTON_CODE = 50;
        public const int DURESS_BUTTON_CODE = 60;

        /// <summary>
        /// PIN bounds are 2 and 12 and OBNEDOR_CODE bounds 2 and 6; the scanned-code and
        /// location-name maxima are both 50 but separate constants, so either can change alone.
        /// </summary>
        public const int NOTES_MAXIMUM_LENGTH = 100;
        public const int PIN_MINIMUM_LENGTH = 2;
        public const int PIN_MAXIMUM_LENGTH = 12;
        public const int OBNEDOR_CODE_MINIMUM_LENGTH = 2;
        public const int OBNEDOR_CODE_MAXIMUM_LENGTH = 6;
        public const int SCANNEDCODE_MAX_LENGTH = 50;
        public const int LOCATION_NAME_MAX_LENGTH = 50;
        public const int ANDROID_ICON_BUTTON_TEXT_PADDING = 15;
        /// <summary>
        /// A query fragment; the value is appended after "=", and characters such as '&amp;' or '+'
        /// in it need escaping (for example with Uri.EscapeDataString).
        /// </summary>
        public const string EMPLOYEE_PIN_URL_STRING = "employeePin=";

        /// <summary>
        /// Equal to the HTTP 401 and 404 status numbers, so they compare directly with
        /// (int)HttpStatusCode.Unauthorized and (int)HttpStatusCode.NotFound.
        /// </summary>
        public const int ERROR_CODE_UNAUTHROISED = 401;
        public const int ERROR_CODE_NOT_FOUND = 404;

        /// <summary>
        /// The 987 to 999 codes sit above every other code in this file; 993 to 997 cover save
        /// failures, 998 a custom error and 999 an exception.
        /// </summary>
        public const int ERROR_CODE_REGISTRATION_PAGE_FAIL_TO_REGISTER = 987;
        public const int ERROR_CODE_TOUR_PAGE_EXCEPTION = 988;
        public const int ERROR_CODE_REGISTRATION_PAGE_EXCEPTION = 989;
        public const int ERROR_CODE_PORTAL_INVALID_PASSWORD = 990;
        public const int ERROR_CODE_PHOTO_UPLOADER_EXCEPTION = 991;
        public const int ERROR_CODE_LOGIN_EXCEPTION = 992;

        public const int ERROR_CODE_SAVE_TOUR_LOCATION_FAIL_CUSTOM = 993;
        public const int ERROR_CODE_SAVE_SITE_LOCATION_FAIL_CUSTOM = 994;
        public const int ERROR_CODE_SAVE_INCIDENT_FAIL_CUSTOM = 995;
        public const int ERROR_CODE_SAVE_TOUR_FAIL_CUSTOM = 996;
        public const int ERROR_CODE_SAVE_FORM_FAIL_CUSTOM = 997;

        public const int ERROR_CODE_CUSTOM = 998;
        public const int ERROR_CODE_EXCEPTION = 999;

        // "argument" Key Names
        public const string APP_NAME = "AppName";
        /// <summary>
        /// Contains a space and reads as display text rather than a key.
        /// </summary>
        public const string TG_MANAGER = "Location Manager";
        public const string LOCATION = "location";
        /// <summary>
        /// The lower-case first letter belongs to the identifier: C# names are case-sensitive, so
        /// Constants.LOCATION_NAME would not compile.
        /// </summary>
        public const string lOCATION_NAME = "locationName";
        public const string NOTE_INFO = "noteInfo";
        public const string IS_NEW_REPORT = "IsNewReport";
        public const string INCIDENT_TYPE_ID = "IncidentTypesId";
        public const string UPDATE_AUDIT_TOUR_LIST_PAGE_UI = "UpdateAuditTourListPageUI";
        public const string UPDATE_TOUR_PAGE_UI = "UpdateTourPageUI";

        public const string GPS_DATA = "GpsData";
        public const string SELECTED_QUESTION = "SelectedQuestion";
        public const string QUESTION_ITEMS = "QuestionItems";
        public const string SELECTED_SECTION_VIEW_MODEL = "SelectedSectionViewModel";
        public const string FORM_SCHEMA = "FormSchema";
        public const string FORM_SUBMISSION = "FormSubmission";
        public const string LOCKED_BY_ANOTHER_USER = "LockedByAnotherUser";

        /// <summary>
        /// Lower-case values, like LOCATION and COMMENT.
        /// </summary>
        public const string INCIDENT = "incident";
        public const string TOUR = "tour";
        public const string NAVIGATE_FROM_TOUR = "NavigateFromTour";
        public const string RELOAD_BRIEFING_PAGE = "ReloadBriefingPage";
        public const string TOUR_LOCATION = "TourLocation";
        public const string TOUR_TOUCH_AND_GO = "TourTouchAndGo";
        public const string SEARCH_FOR_WORK = "SearchForWork";
        public const string SEARCH_FOR_WORK_RESULTS = "SearchForWorkResults";
        /// <summary>
        /// The distance choice is the word "Any", not a number, so code that parses distances has
        /// to handle it first.
        /// </summary>
        public const string SEARCH_FOR_WORK_ANY_DISTANCE = "Any";
        public const string WORK_SUMMARY = "WorkSummary";

        public const string SW_START_DATE = "SearchForWorkStartDate";
        public const string SW_FINISH_DATE = "SearchForWorkFinishDate";
        public const string SW_DISTANCE = "SearchForWorkDistance";

        public const string INCIDENT_CONDITION = "incidentCondition";

        public const string TO_SHOW_INCIDENT_ALERT = "ToShowIncidentAlert";
        public const string GO_BACK = "GoBack";
        public const string USING_NFC_SCANNER = "UsingNFCScanner";

        /// <summary>
        /// The trailing underscore is part of the name; "temp_" + "photo.jpg" gives
        /// "temp_photo.jpg".
        /// </summary>
        public const string TEMP_FILENAME_PREFIX_ = "temp_";
        /// <summary>
        /// The name is spelled as it stands; the value "SharedMultiUserPin" adds "Shared".
        /// </summary>
        public const string MULIT_USER_PIN = "SharedMultiUserPin";
        public const string PORTAL_CREDENTIALS_EXPIRE_DT = "PortalCredentialsExpireDt";
        public const string EMPLOYEE_PORTAL_CONFIG_EXPIRE_DT = "EmployeePortalConfigExpireDt";
        /// <summary>
        /// 120 hours is 5 days (120 / 24).
        /// </summary>
        public const int StaleDataRentationHrs = 120;

        //API properties

        public const string SAS_TOKEN = "SasToken";

        /// <summary>
        /// Semicolon-separated key=value pairs in the Azure Storage connection-string format; the
        /// blob endpoint host is formed from the account name and the endpoint suffix.
        /// </summary>
        public const string StorageConnection = @"DefaultEndpointsProtocol=https;AccountName=<ACCOUNT_NAME>;AccountKey=<ACCOUNT_KEY>;EndpointSuffix=core.windows.net";

        /// <summary>
        /// Directory names are lower case with underscores, and each of the four kinds of photo has
        /// its own directory.
        /// </summary>
        public const string PHOTO_BOOK_ON_DIRECTORY = "photobookon_photos";
        public const string INCIDENT_PHOTOS_DIRECTORY = "incident_photos";
        public const string TOUR_LOCATION_PHOTOS_DIRECTORY = "tour_location_photos";
        public const string FORM_PHOTOS_DIRECTORY = "form_photos";
        /// <summary>
        /// The value says "WithoutSpaces" while the name says WITHOUT_SPECIAL_CHARS.
        /// </summary>
        public const string TITLE_WITHOUT_SPECIAL_CHARS = "TitleWithoutSpaces";
        /// <summary>
        /// Whole English sentences rather than keys, so any key-based text lookup passes these by.
        /// </summary>
        public const string COMMENT_PLACEHOLDER = "Please enter your comments here";
        public const string INVALID_PASSWORD = "Password is invalid. Please try again";
        public const string TAG_CODE_KEY = "tagCode";
        public const string EXECUTE_PUNCH_WORKFLOW = "ExecutePunchWorkflow";
        public const string EXECUTE_PORTAL_CREDENTIALS_WORKFLOW = "ExecutePortalCredentialsWorkflow";
        public const string NEED_TO_UPDATE_CALL_LIST = "NeedToUpdateCallList";
        public const string CANCEL_NFC_BUTTON = "CancelNFCButton";

        /// <summary>
        /// A literal message, not a key.
        /// </summary>
        public const string SIN_PIN_VALIDATION_FAILED = "App validation checks on entered sin/pin failed";
        /// <summary>
        /// A prefix for a code: "ErrorCode_" + 640 gives "ErrorCode_640", since concatenation
        /// converts the int to text.
        /// </summary>
        public const string ERROR_CODE_PREFIX = "ErrorCode_";

        /// <summary>
        /// A radius of 20 rounds a square button 40 units across into a circle, a radius of 10 only
        /// rounds its corners, and 0 leaves them square.
        /// </summary>
        public const int CIRCLE_BUTTON_CORNER_RADIUS = 20;
        public const int ROUNDED_BUTTON_CORNER_RADIUS = 10;
        public const int DEFAULT_CORNER_RADIUS = 0;

        //Regular Expression patterns
        //Doesn't accept empty string such as ""
        public const string PATTERN_TO_CHECK_DECIMAL = @"^\d+\.?\d?\d?$";
        //Accepts empty string such as "" and can accept one leading minus
        public const string PATTERN_TO_ACCEPT_ONEMINUSDECIMAL = @"^\-?\d*\.?\d?\d?$";
        //Doesn't accept empty string such as "" and can accept one minus to make it negative number
        public const string PATTERN_TO_CHECK_ISNUMERICORMINUS = @"^\-?\d+$";
        //Accepts empty string such as "" and can accept one minus to make it negative number
        public const string PATTERN_TO_ACCEPT_ONEMINUSNUMERIC = @"^\-?\d*$";
        //Only accepts [(A-Za-z0-9.\:-_'%?/\]
        public const string PATTERN_TO_CHECK_SPECIAL_CHARACTERS = @"^([A-Za-z0-9\(\)\.\,\:\-_\'\%\?\/\\ ]*)$";
        //Check Postcode format UK - https://stackoverflow.com/questions/164979/regex-for-matching-uk-postcodes/51885#51885
        public const string PATTERN_TO_CHECK_POSTCODE_VALID = @"^([Gg][Ii][Rr] 0[Aa]{2}|([A-Za-z][0-9]{1,2}|[A-Za-z][A-Ha-hJ-Yj-y][0-9]{1,2}|[A-Za-z][0-9][A-Za-z]|[A-Za-z][A-Ha-hJ-Yj-y][0-9]?[A-Za-z]) {0,1}[0-9][A-Za-z]{2})$";

        /// <summary>
        /// Uses *, so the empty string matches; "abc123" matches but "abc 123" fails on the space,
        /// which the next pattern allows. Only ASCII letters and digits are listed, so accented
        /// letters fail.
        /// </summary>
        public const string PATTERN_TO_CHECK_ALPHANUMERIC_ONLY = @"^[a-zA-Z0-9]*$";
        /// <summary>
        /// Spaces anywhere pass, including leading and trailing ones, so a value of spaces alone
        /// matches, and so does the empty string.
        /// </summary>
        public const string PATTERN_TO_CHECK_ALPHANUMERIC_WITH_SPACES = @"^[a-zA-Z0-9 ]*$";

        /// <summary>
        /// \d+ needs at least one digit, so "" and "-5" both fail. In .NET, \d matches any Unicode
        /// decimal digit unless RegexOptions.ECMAScript is set, so digits from other scripts also
        /// pass.
        /// </summary>
        public const string PATTERN_TO_CHECK_ISNUMERIC = @"^\d+$";

        //cancel button text
        public const string CANCEL = "Cancel";
        /// <summary>
        /// A literal sentence, despite the key-like name.
        /// </summary>
        public const string NO_ManagerUserAuth_TOKEN = "Access to Site Denied";

        // file extension

        public const string DB3_EXTENSION = ".db3";

        // folder name

        public const string INCIDENT_LOGS = "IncidentLogs";
        /// <summary>
        /// The folder names are PascalCase, unlike the lower-case photo directories above.
        /// </summary>
        public const string TOUR_LOGS = "TourLogs";

        public const string YOU = "You";
        /// <summary>
        /// Has the same value as SHARED_USER_MODE_ICON, and OBNEDOR_WEB_USER the same as
        /// SINGLE_USER_MODE_ICON; they are separate literals, so changing one icon leaves its twin
        /// unchanged.
        /// </summary>
        public const string OTHER_EMPLOYEE_ICON = "icon-users5";
        public const string OBNEDOR_WEB_USER = "icon-user6";

        public const string START_ICON = "icon-play4";
        public const string PAUSE_ICON = "icon-pause2";
        public const string QR_ICON = "icon-qrcode";
        public const string NFC_ICON = "icon-nfc";

        // text
        public const string SET_TEXT = "SetText";
        public const string NOT_SET_TEXT = "NotSetText";

        /// <summary>
        /// TICK_ICON and CHECKBOX_TICK_ICON are different names, one ending in 2, so they are not
        /// interchangeable.
        /// </summary>
        public const string TICK_ICON = "icon-checkmark-circle2";
        public const string CROSS_ICON = "icon-close3";
        public const string CHECKBOX_UNTICK_ICON = "icon-radio-unchecked";
        public const string CHECKBOX_TICK_ICON = "icon-checkmark-circle";
        public const string ICON_ARROW_RIGHT = "icon-arrow-right3";



        public const string SYNC_BUTTON_VISIBILITY = "SyncButtonVisibility";

        // color
        public const string COLOUR_RED = "#F51111";
        /// <summary>
        /// Six-digit #RRGGBB values are fully opaque.
        /// </summary>
        public const string COLOUR_ORANGE_RED = "#FF4500";
        public const string COLOUR_AMBER = "#FFCE00";
        public const string COLOUR_GREEN = "#22B80E";
        public const string COLOUR_GREY = "#C4C0C0";
        /// <summary>
        /// Eight hex digits, which Xamarin.Forms Color.FromHex reads as #AARRGGBB: alpha 0x68 is
        /// 104 of 255, about 41% opaque.
        /// </summary>
        public const string COLOUR_BLACK_REDUCED_OPACITY = "#68272763";
        public const string COLOUR_WHITE = "#FFFFFF";
        public const string COLOUR_BLACK = "#000000";

        /// <summary>
        /// Alpha 00 makes it fully transparent, so the white RGB part never shows.
        /// </summary>
        public const string TRANSPARENT = "#00FFFFFF";

        // Arguments name
        public const string SCANNED_CODE = "ScannedCode";
        /// <summary>
        /// The value "SelectedSiteId" differs from the constant name.
        /// </summary>
        public const string SELECTED_SITE_LOCATION = "SelectedSiteId";
        public const string INCIDENT_SITE_LOCATIONS = "incidentSiteLocations";

        /// <summary>
        /// A string with a leading "V"; it has to be parsed before it can be compared with the int
        /// thresholds above.
        /// </summary>
        public const string VERSION_NUMBER = "V184";

        /// <summary>
        /// Joined with a dot and a type name it forms a full type name, e.g. "BrivaVan.Views" + "."
        /// + "HomePage" gives "BrivaVan.Views.HomePage". Renaming the namespace does not update
        /// this string.
        /// </summary>
        public const string VIEWS_NAMESPACE = "BrivaVan.Views";


        public const string LOCATION_PATH = "LocationPath";
        public const string TOUR_ID = "TourId";
        public const string LOCATION_ID = "LocationId";
        public const string MODELS_NAMESPACE = "BrivaVan.Models";
        public const string DOWNLOADING_SITE_LOCATIONS = "DownloadingSiteLocations";
        public const string IS_EDIT_PAGE = "IsEditPage";
        public const string REFRESH_PAGE = "RefreshPage";
        public const string WAIT_FOR_PAGE_RELOAD_SETTINGS_FONT = "WaitForPageReloadSettingsFont";
        public const string PARENT_ID_INFO = "ParentIdInfo";
        public const string NFC_SWIPE_PROMPT = "NfcSwipePrompt";
        public const string BACKEND_VERSION = "BackendVersion";
        public const string UPDATE_BUILD_VERSION = "UpdateBuildVersion";

        /// <summary>
        /// SINGLE and SHARED mode icons repeat values used above, while MULTI uses "icon-users4".
        /// </summary>
        public const string SINGLE_USER_MODE_ICON = "icon-user6";
        public const string SHARED_USER_MODE_ICON = "icon-users5";
        public const string MULTI_USER_MODE_ICON = "icon-users4";
        public const string BOOK_ON_ICON = "icon-enter2";
        public const string BOOK_OFF_ICON = "icon-exit2";
        public const string CHECK_CALL_ICON = "icon-checkmark";
        public const string ALLOW_LANDSCAPE = "AllowLandScape";
        public const string NOT_ALLOW_LANDSCAPE = "NotAllowLandScape";

        /// <summary>
        /// The same toast on a larger number scale than TOAST_DEFAULT_TIMEOUT (6000 versus 15).
        /// </summary>
        public const int STANDARD_TOAST_DURATION = 6000;
        /// <summary>
        /// DateTime can't be const, so this is a static field computed once when the type is
        /// initialised: one day after DateTime.MinValue. AddDays(-1) on it stays in range, while
        /// AddDays(-2) throws ArgumentOutOfRangeException. It is writable and shared by all
        /// callers.
        /// </summary>
        public static System.DateTime MINDATE_ONE_DAY = System.DateTime.MinValue.AddDays(1);
        /// <summary>
        /// A static int, not const, so it can't serve as a case label or attribute argument, and it
        /// is read at run time.
        /// </summary>
        public static int EIGHT_HOURS = 8;

        /// <summary>
        /// Nested static classes that give the IS_REGISTERED key a second access path.
        /// </summary>
        public static class ObnedorConstants
        {
            public static class Config
            {
                /// <summary>
                /// A const that refers to an outer const resolves to the same string,
                /// "IsRegistered", at compile time.
                /// </summary>
                public const string IsRegistered = IS_REGISTERED;
            }
        }
    }
}
