/*
 * Carries the app's configuration as public fields: server and portal addresses, instance id,
 * theme colours, logo and font, languages, credential lengths, contact numbers, the home screen
 * menu and layout, and a modification stamp.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;

namespace BrivaVan.Models.Config
{
    public class BrivaVanConfig
    {
        public string ZumeroUrl;
        public int InstanceId;
        public bool DisableEnhancedEmployeeLogin;

        public ThemeColours ThemeColours;

        public string LogoUrl;
        public string FontFamilyName;

        public List<Language> Languages;
        public string DefaultLanguage;
        public Response Response;

        public string PortalUrl;
        public int SinLength;
        public int PinLength;
        public long DuressCode;
        public string Telephone;
        public string Voicemail;
        public HomeScreenMenuItem[] HomeScreenMenu;
        public ulong ModifiedDateTime;
        /// <summary>
        /// Json.NET serialises this as the enum member's name, not its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public HomeScreenButtonsLayout HomeScreenButtonsLayout;
    }
}
