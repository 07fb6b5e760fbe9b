/*
 * An ObservableCollection with a Key set once in the constructor, which fills the collection
 * through Items so no change events fire.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BrivaVan.Utilities
{
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Key { get; private set; }

        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
            {
                Items.Add(item);
            }
        }
    }
}
