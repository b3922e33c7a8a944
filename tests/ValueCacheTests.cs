/*
 * Checks how CachedValueProvider looks up a value from history rates put in its cache. The test
 * subclass returns -1 for any value it has to fetch without the cache, and throws if it is asked
 * to load history, so a result of -1 shows a fallback rather than a cached rate. For a date, the
 * answer is the last cached rate on or before it; dates before the first rate or after the given
 * end fall back.
 */
using Xunit;
using ZaldeTia.API.Entity;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.Data.ValueProvider;

namespace Tests
{
    public class ValueCacheTests
    {
        private sealed class Provider : CachedValueProvider<CurrencyEntity>
        {
            protected override decimal GetNonCachedValue(CurrencyEntity entity, DateTime dateTime) => -1m;

            protected override IEnumerable<IHistoryEntity> GetHistoryEntitiesInRange(CurrencyEntity entity, DateTime startDateTime, DateTime endDateTime) =>
                throw new NotSupportedException();
        }

        private static IHistoryEntity Rate(int day, decimal value) =>
            new EditableCurrencyHistoryEntity(CurrencyHistoryEntity.CreateNew()).SetDate(new DateTime(2024, 1, day)).SetValue(value);

        [Fact]
        public void CachedRateIsTheLastOneAtOrBeforeTheDateWithinTheRange()
        {
            var provider = new Provider();
            var currency = CurrencyEntity.CreateNew();
            // The rates are given out of date order and the cache ends on January 10, so January 4
            // gets the January 1 rate and January 11 falls back.
            provider.PutToCache(currency, new[] { Rate(5, 3m), Rate(1, 1m) }, new DateTime(2024, 1, 10));

            Assert.Equal(1m, provider.GetValueForDate(currency, new DateTime(2024, 1, 4)));
            Assert.Equal(3m, provider.GetValueForDate(currency, new DateTime(2024, 1, 5)));
            Assert.Equal(3m, provider.GetValueForDate(currency, new DateTime(2024, 1, 10)));
            Assert.Equal(-1m, provider.GetValueForDate(currency, new DateTime(2023, 12, 31)));
            Assert.Equal(-1m, provider.GetValueForDate(currency, new DateTime(2024, 1, 11)));
        }
    }
}
