/*
 * Names a colour for each themed element, kept as a string: the main and background colours and
 * their contrasts, input, hint and error text, the home buttons and the SOS button.
 */
namespace BrivaVan.Models.Config
{
    public class ThemeColours
    {
        public string Main;
        public string MainContrast;
        public string Background;
        public string BackgroundContrast;
        public string InputText;
        public string HintText;
        public string InputError;
        public string HomeButtonsIcon;
        public string HomeButtonsBackground;
        public string HomeButtonsText;
        public string SosButtonBackground;
    }
}
