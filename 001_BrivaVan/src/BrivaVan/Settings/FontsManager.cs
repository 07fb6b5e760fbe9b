/*
 * Maps short font keys to the FontFamily strings that each Xamarin.Forms platform expects, so
 * callers look up a key instead of branching on the platform themselves. The one instance is
 * created on first access to Instance. Its field initializer then reads each static getter once,
 * so the dictionary holds values fixed for the platform Device.RuntimePlatform reported at that
 * moment. Each getter switches on the platform: iOS gets a bare family name, Android gets a path
 * under Fonts plus "#" and the family name, and UWP gets the same file under /Assets/Fonts.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace BrivaVan.Settings
{
    public class FontsManager
    {
        static FontsManager _instance;
        
        /// <summary>
        /// Keys are the names callers pass in, and values are resolved once per instance. On a
        /// platform other than iOS, Android or UWP, every value is null, so lookups still succeed
        /// but return null. The "InnoIcons" key maps to FontFamilyNameBeltarixIcons.
        /// </summary>
        public Dictionary<string, string> FontsDictionary =
            new Dictionary<string, string>
            {
                { "Aller", FontFamilyNameAller },
                { "Josefin", FontFamilyNameJosefin },
                { "Nobile", FontFamilyNameNobile },
                { "OpenSans", FontFamilyNameOpenSans },
                { "SourceSans", FontFamilyNameSourceSans },
                { "InnoIcons", FontFamilyNameBeltarixIcons },
            };

        /// <summary>
        /// Private, so Instance is the only way to obtain an object.
        /// </summary>
        private FontsManager() { }

        public static FontsManager Instance
        {
            // Creates and stores the instance while _instance is null. Later calls return that
            // same object, so the dictionary is built only once.
            get { return (_instance == null) ? _instance = new FontsManager() : _instance; }
        }

        static string FontFamilyNameAller
        {
            get
            {
                // Stays null when the platform matches none of the cases below, and that null is
                // what the getter returns.
                string fontFamily = null;
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        fontFamily = "Aller";
                        break;
                    case Device.Android:
                        // Android form is the file path, then "#", then the family name inside the
                        // file: here the file Fonts/Aller_Rg.ttf with family Aller.
                        fontFamily = "Fonts/Aller_Rg.ttf#Aller";
                        break;
                    case Device.UWP:
                        // UWP uses the same file and family as Android, rooted at /Assets/Fonts
                        // instead of Fonts.
                        fontFamily = "/Assets/Fonts/Aller_Rg.ttf#Aller";
                        break;
                }
                return fontFamily;
            }
        }
        
        static string FontFamilyNameJosefin
        {
            get
            {
                string fontFamily = null;
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        // The family name contains a space, and the same spaced name follows "#"
                        // in the Android and UWP strings.
                        fontFamily = "Josefin Sans";
                        break;
                    case Device.Android:
                        fontFamily = "Fonts/JosefinSans_Regular.ttf#Josefin Sans";
                        break;
                    case Device.UWP:
                        fontFamily = "/Assets/Fonts/JosefinSans_Regular.ttf#Josefin Sans";
                        break;
                }
                return fontFamily;
            }
        }

        static string FontFamilyNameNobile
        {
            get
            {
                string fontFamily = null;
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        fontFamily = "Nobile";
                        break;
                    case Device.Android:
                        fontFamily = "Fonts/Nobile_Regular.ttf#Nobile";
                        break;
                    case Device.UWP:
                        fontFamily = "/Assets/Fonts/Nobile_Regular.ttf#Nobile";
                        break;
                }
                return fontFamily;
            }
        }

        static string FontFamilyNameOpenSans
        {
            get
            {
                string fontFamily = null;
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        fontFamily = "Open Sans";
                        break;
                    case Device.Android:
                        fontFamily = "Fonts/OpenSans_Regular.ttf#Open Sans";
                        break;
                    case Device.UWP:
                        fontFamily = "/Assets/Fonts/OpenSans_Regular.ttf#Open Sans";
                        break;
                }
                return fontFamily;
            }
        }

        static string FontFamilyNameSourceSans
        {
            get
            {
                string fontFamily = null;
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        fontFamily = "Source Sans Pro";
                        break;
                    case Device.Android:
                        // This font file is .otf rather than .ttf, so the extension differs in the
                        // Android and UWP paths.
                        fontFamily = "Fonts/SourceSansPro_Regular.otf#Source Sans Pro";
                        break;
                    case Device.UWP:
                        fontFamily = "/Assets/Fonts/SourceSansPro_Regular.otf#Source Sans Pro";
                        break;
                }
                return fontFamily;
            }
        }

        static string FontFamilyNameBeltarixIcons
        {
            get
            {
                string fontFamily = null;
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        // Icon font that follows the same three-platform pattern as the text
                        // fonts.
                        fontFamily = "BeltarixIcons";
                        break;
                    case Device.Android:
                        fontFamily = "Fonts/BeltarixIcons.ttf#BeltarixIcons";
                        break;
                    case Device.UWP:
                        fontFamily = "/Assets/Fonts/BeltarixIcons.ttf#BeltarixIcons";
                        break;
                }
                return fontFamily;
            }
        }
    }
}
