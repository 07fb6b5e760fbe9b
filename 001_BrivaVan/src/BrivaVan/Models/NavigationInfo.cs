/*
 * Holds a target page name and optional Prism navigation parameters, for example as built by
 * DutyPageGridItem.
 */
using Prism.Navigation;

namespace BrivaVan.Models
{
    public class NavigationInfo
    {
        public string PageName { get; set; }

        public NavigationParameters Parameters { get; set; }
    }
}
