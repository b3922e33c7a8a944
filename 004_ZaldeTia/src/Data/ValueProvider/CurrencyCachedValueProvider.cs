/*
 * A cached currency-rate provider that reads currency history from the DataManager under a read
 * lock and falls back to CurrencyDatabaseValueProvider outside the cached range. On its first
 * preload it also looks up the reference currency and caches it as a constant rate of 1 across the
 * full DateTime range.
 */
using ZaldeTia.API.Entity;
using ZaldeTia.Data.EditableEntity;

namespace ZaldeTia.Data.ValueProvider
{
    public class CurrencyCachedValueProvider : CachedValueProvider<CurrencyEntity>, ICurrencyValueProvider
    {
        /// <summary>
        /// Starts true so the reference lookup is tried. It becomes false when no reference
        /// currency exists, which stops later preloads from retrying the lookup.
        /// </summary>
        private bool _isReferenceCurrencySet = true;
        private CurrencyEntity _referenceCurrency = null;

        /// <summary>
        /// Dates are bounded inclusively on both sides. The list is assigned inside the lock
        /// delegate and returned after the lock is released.
        /// </summary>
        protected sealed override IEnumerable<IHistoryEntity> GetHistoryEntitiesInRange(CurrencyEntity entity, DateTime startDateTime, DateTime endDateTime)
        {
            IEnumerable<CurrencyHistoryEntity> history = null;
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                history = IZaldeTiaApp.Instance.DataManager.GetCurrencyHistoryList(
                    new CurrencyHistoryEntity.Filters()
                    {
                        CurrencyId = entity.Id,
                        DateGreaterThanOrEqualTo = startDateTime,
                        DateLowerThanOrEqualTo = endDateTime
                    }, CurrencyHistoryEntity.OrderBy.DATE, EntityOrder.ASC);
            });
            return history!;
        }

        public override void PreloadData(CurrencyEntity entity, DateTime startDateTime, DateTime endDateTime)
        {
            // Runs before the reference-currency step. On the first call, if entity is the
            // reference currency, the constant entry below replaces what was just preloaded.
            base.PreloadData(entity, startDateTime, endDateTime);
            if (_referenceCurrency == null && _isReferenceCurrencySet)
            {
                _referenceCurrency = EntityUtils.GetReferenceCurrency();
                _isReferenceCurrencySet = _referenceCurrency != null;

                if (_referenceCurrency != null)
                {
                    // A single entry of 1 at DateTime.MinValue with range MinValue to MaxValue
                    // makes every floor lookup for the reference currency return 1.
                    PutToCache(_referenceCurrency, new IHistoryEntity[] {
                    new EditableCurrencyHistoryEntity(CurrencyHistoryEntity.CreateNew())
                        .SetDate(DateTime.MinValue).SetValue(decimal.One)},
                        DateTime.MinValue, DateTime.MaxValue, loadFirstIfNeeded: false);
                }
            }
        }

        protected override decimal GetNonCachedValue(CurrencyEntity entity, DateTime dateTime)
        {
            return CurrencyDatabaseValueProvider.Instance.GetValueForDate(entity, dateTime);
        }
    }
}
