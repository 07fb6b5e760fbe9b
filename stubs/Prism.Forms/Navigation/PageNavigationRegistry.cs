// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Navigation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The page types registered for navigation, by name.
    /// </summary>
    internal static class PageNavigationRegistry
    {
        private static readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();

        /// <summary>
        /// Records the page type under the name.
        /// </summary>
        public static void Register(string name, Type pageType)
        {
            _pages[name] = pageType;
        }

        /// <summary>
        /// Gets the page type registered under the name, or null.
        /// </summary>
        public static Type GetPageType(string name)
        {
            return _pages.TryGetValue(name, out var type) ? type : null;
        }

        /// <summary>
        /// Gets the name the page type was registered under, or its class name.
        /// </summary>
        public static string GetPageName(Type pageType)
        {
            return _pages.FirstOrDefault(p => p.Value == pageType).Key ?? pageType.Name;
        }
    }
}
