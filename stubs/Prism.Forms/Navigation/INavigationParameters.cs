// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Navigation
{
    using System.Collections.Generic;

    /// <summary>
    /// The values handed from one page to the next.
    /// </summary>
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>
        /// Gets the keys.
        /// </summary>
        IEnumerable<string> Keys { get; }

        /// <summary>
        /// Gets the value of the key, or null when it is absent.
        /// </summary>
        object this[string key] { get; }

        /// <summary>
        /// Adds a value.
        /// </summary>
        void Add(string key, object value);

        /// <summary>
        /// Tells whether the key is present.
        /// </summary>
        bool ContainsKey(string key);

        /// <summary>
        /// Gets the value of the key as <typeparamref name="T"/>, or the default when it is absent.
        /// </summary>
        T GetValue<T>(string key);
    }
}
