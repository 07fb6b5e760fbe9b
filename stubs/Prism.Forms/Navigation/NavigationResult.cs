// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Navigation
{
    using System;

    /// <summary>
    /// The outcome of a navigation.
    /// </summary>
    public class NavigationResult : INavigationResult
    {
        /// <inheritdoc />
        public bool Success { get; set; }

        /// <inheritdoc />
        public Exception Exception { get; set; }
    }
}
