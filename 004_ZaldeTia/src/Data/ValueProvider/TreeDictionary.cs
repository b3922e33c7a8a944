// Stand-in for the TreeDictionary of the C5 collections library (not served by the package
// registry): only the members CachedValueProvider calls, over a SortedList.
namespace ZaldeTia.Data.ValueProvider
{
    /// <summary>
    /// Map sorted by key with a floor lookup.
    /// </summary>
    internal class TreeDictionary<TKey, TValue>
    {
        private readonly SortedList<TKey, TValue> _items = new();

        public int Count => _items.Count;

        public TKey MinKey => _items.Keys[0];

        /// <summary>
        /// Throws on a duplicate key.
        /// </summary>
        public void Add(TKey key, TValue value) => _items.Add(key, value);

        /// <summary>
        /// Value at the greatest key not above the given key; throws when every key is above it.
        /// </summary>
        public TValue FloorValue(TKey key)
        {
            IList<TKey> keys = _items.Keys;
            int low = 0, high = keys.Count - 1, found = -1;
            while (low <= high)
            {
                int middle = (low + high) / 2;
                if (_items.Comparer.Compare(keys[middle], key) <= 0)
                {
                    found = middle;
                    low = middle + 1;
                }
                else high = middle - 1;
            }

            if (found < 0)
            {
                throw new KeyNotFoundException("No key at or below the given key.");
            }
            return _items.Values[found];
        }
    }
}
