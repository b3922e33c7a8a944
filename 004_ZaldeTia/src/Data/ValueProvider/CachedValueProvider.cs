/*
 * Keeps an in-memory, per-entity history of dated decimal values in a sorted TreeDictionary,
 * together with the date range that history covers. A lookup inside the range returns the floor
 * value, the latest entry at or before the date. Anything outside the range or for an entity never
 * cached goes to the subclass's GetNonCachedValue. Subclasses supply the history query and that
 * fallback, and PreloadData or PutToCache must run before cached lookups take effect.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.ValueProvider
{
    public abstract class CachedValueProvider<T> where T : Entity
    {
        private Dictionary<T, TreeDictionary<DateTime, decimal>> _cache = new Dictionary<T, TreeDictionary<DateTime, decimal>>();
        /// <summary>
        /// Updated together with _cache: PutToCache adds to both and RemoveFromCache removes from
        /// both.
        /// </summary>
        private Dictionary<T, DateRange> _cacheRange = new Dictionary<T, DateRange>();

        protected abstract decimal GetNonCachedValue(T entity, DateTime dateTime);

        protected abstract IEnumerable<IHistoryEntity> GetHistoryEntitiesInRange(T entity, DateTime startDateTime, DateTime endDateTime);

        /// <summary>
        /// Loads history from startDateTime to endDateTime and asks for a seed value at
        /// startDateTime, so the whole requested range can be answered by floor lookups.
        /// </summary>
        public virtual void PreloadData(T entity, DateTime startDateTime, DateTime endDateTime)
        {
            IEnumerable<IHistoryEntity> history = GetHistoryEntitiesInRange(entity, startDateTime, endDateTime);
            PutToCache(entity, history, startDateTime, endDateTime, loadFirstIfNeeded: true);
        }

        /// <summary>
        /// No start date and no seeding, so the covered range begins at the earliest history entry.
        /// </summary>
        public void PutToCache(T entity, IEnumerable<IHistoryEntity> history, DateTime endDateTime)
        {
            PutToCache(entity, history, null, endDateTime, loadFirstIfNeeded: false);
        }

        /// <summary>
        /// Builds a fresh tree and replaces any earlier cache for the entity instead of merging
        /// with it.
        /// </summary>
        public void PutToCache(T entity, IEnumerable<IHistoryEntity> history, DateTime? startDateTime, DateTime endDateTime, bool loadFirstIfNeeded)
        {
            TreeDictionary<DateTime, decimal> valuesCache = new TreeDictionary<DateTime, decimal>();

            foreach (IHistoryEntity currencyHistory in history)
            {
                valuesCache.Add(currencyHistory.Date, currencyHistory.Value);
            }

            // Seeds when history is empty or starts after startDateTime. Example: preloading day 1
            // to day 31 with the first record on day 3 fetches the value at day 1, so a lookup on
            // day 2 floors to it instead of finding nothing.
            if (loadFirstIfNeeded && startDateTime.HasValue && (valuesCache.Count == 0 || valuesCache.MinKey > startDateTime))
            {
                decimal firstValue = GetNonCachedValue(entity, startDateTime.Value);
                valuesCache.Add(startDateTime.Value, firstValue);
            }

            RemoveFromCache(entity);

            // With no entries the range is the single instant DateTime.MinValue, so lookups at any
            // later date still fall back to the non-cached source.
            DateRange dateRange = new DateRange(DateTime.MinValue, DateTime.MinValue);
            if (valuesCache.Count != 0)
            {
                dateRange.Start = valuesCache.MinKey;
                // End is the requested end, not the last entry's date, so dates after the last
                // entry up to End floor to that last entry.
                dateRange.End = endDateTime;
            }

            _cache.Add(entity, valuesCache);
            _cacheRange.Add(entity, dateRange);
        }

        private void RemoveFromCache(T entity)
        {
            if (_cache.ContainsKey(entity))
            {
                _cache.Remove(entity);
                _cacheRange.Remove(entity);
            }
        }

        /// <summary>
        /// True after any PutToCache for the entity, even one that cached no values.
        /// </summary>
        public bool IsPreloaded(T entity)
        {
            return _cacheRange.ContainsKey(entity);
        }

        public decimal GetCurrentValue(T entity)
        {
            return GetValueForDate(entity, DateTime.Now);
        }

        public virtual decimal GetValueForDate(T entity, DateTime dateTime)
        {
            if (!_cacheRange.TryGetValue(entity, out DateRange cacheRange) || !cacheRange.Includes(dateTime))
            {
                return GetNonCachedValue(entity, dateTime);
            }
            else return _cache[entity].FloorValue(dateTime);
        }

        /// <summary>
        /// A struct: Start and End are set before the Add in PutToCache because the dictionary
        /// stores a copy.
        /// </summary>
        private struct DateRange
        {
            public DateTime Start;
            public DateTime End;

            public DateRange(DateTime start, DateTime end)
            {
                Start = start;
                End = end;
            }

            public bool Includes(DateTime dateTime)
            {
                // Inclusive at both ends.
                return dateTime >= Start && dateTime <= End;
            }
        }
    }
}
