// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Navigation
{
    using System;

    /// <summary>
    /// The outcome of a navigation: navigation does not throw, it reports here.
    /// </summary>
    public interface INavigationResult
    {
        /// <summary>
        /// Gets whether the navigation happened.
        /// </summary>
        bool Success { get; }

        /// <summary>
        /// Gets the exception that stopped the navigation, if any.
        /// </summary>
        Exception Exception { get; }
    }
}
