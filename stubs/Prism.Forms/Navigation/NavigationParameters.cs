// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Navigation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// The values handed from one page to the next, in the order added.
    /// </summary>
    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        /// <inheritdoc />
        public IEnumerable<string> Keys => _entries.Select(e => e.Key);

        /// <inheritdoc />
        public object this[string key] => _entries.FirstOrDefault(e => string.Equals(e.Key, key, StringComparison.Ordinal)).Value;

        /// <inheritdoc />
        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        /// <inheritdoc />
        public bool ContainsKey(string key)
        {
            return _entries.Any(e => string.Equals(e.Key, key, StringComparison.Ordinal));
        }

        /// <inheritdoc />
        public T GetValue<T>(string key)
        {
            if (!ContainsKey(key))
            {
                return default(T);
            }

            var value = this[key];
            if (value == null)
            {
                return default(T);
            }

            if (value is T typed)
            {
                return typed;
            }

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.GetTypeInfo().IsEnum)
            {
                return (T)(value is string text ? Enum.Parse(type, text) : Enum.ToObject(type, value));
            }

            if (value is IConvertible)
            {
                return (T)Convert.ChangeType(value, type);
            }

            throw new InvalidCastException($"The navigation parameter '{key}' of type {value.GetType()} is not a {typeof(T)}.");
        }

        /// <inheritdoc />
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
