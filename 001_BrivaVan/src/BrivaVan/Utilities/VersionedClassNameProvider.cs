using System.Linq;
using System.Text.RegularExpressions;
using BrivaVan.Interfaces;

namespace BrivaVan.Utilities
{
    /// <summary>
    /// Classes may have versions for older back ends: ToursListPageV184 is the page for back ends
    /// up to 18.4 (major and minor run together, as in Constants.MINIMUM_SUPPORTED_TOUR_BACKEND_VERSION
    /// = 185), the plain ToursListPage the one for newer back ends.
    /// </summary>
    public class VersionedClassNameProvider : IVersionedClassNameProvider
    {
        /// <summary>
        /// The oldest "&lt;pageName&gt;V&lt;nnn&gt;" class of the namespace whose nnn is not below the
        /// back end's version ("18.4.0" is 184); else, or when the version is unknown, pageName.
        /// </summary>
        public string GetVersionedClassName(string pageName, string nameSpace, string backendVersion)
        {
            var parts = (backendVersion ?? string.Empty).Split('.');
            if (parts.Length < 2 || !int.TryParse(parts[0], out var major) || !int.TryParse(parts[1], out var minor))
            {
                return pageName;
            }

            var backend = major * 10 + minor;
            var versioned = new Regex("^" + Regex.Escape(pageName) + @"V(\d+)$");
            return typeof(VersionedClassNameProvider).Assembly.GetTypes()
                .Where(type => type.Namespace == nameSpace)
                .Select(type => versioned.Match(type.Name))
                .Where(match => match.Success && backend <= int.Parse(match.Groups[1].Value))
                .OrderBy(match => int.Parse(match.Groups[1].Value))
                .Select(match => match.Value)
                .FirstOrDefault() ?? pageName;
        }
    }
}
