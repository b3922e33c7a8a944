/*
 * A cached instrument-price provider that loads inclusive date-bounded history from the
 * DataManager under a read lock. It falls back to InstrumentDatabaseHistoryValueProvider outside
 * the cached range.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.ValueProvider
{
    public class InstrumentCachedValueProvider : CachedValueProvider<InstrumentEntity>, IInstrumentValueProvider
    {
        protected sealed override IEnumerable<IHistoryEntity> GetHistoryEntitiesInRange(InstrumentEntity entity, DateTime startDateTime, DateTime endDateTime)
        {
            IEnumerable<InstrumentHistoryEntity> history = null;
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                history = IZaldeTiaApp.Instance.DataManager.GetInstrumentHistoryList(
                    new InstrumentHistoryEntity.Filters()
                    {
                        InstrumentId = entity.Id,
                        DateGreaterThanOrEqualTo = startDateTime,
                        DateLowerThanOrEqualTo = endDateTime
                    }, InstrumentHistoryEntity.OrderBy.DATE, EntityOrder.ASC);
            });
            return history!;
        }

        protected override decimal GetNonCachedValue(InstrumentEntity entity, DateTime dateTime)
        {
            return InstrumentDatabaseHistoryValueProvider.Instance.GetValueForDate(entity, dateTime);
        }

        /// <summary>
        /// A zero result, whether cached or from the fallback, becomes 1. The fallback returns zero
        /// when no record exists at or before the date, so an instrument without history is priced
        /// at 1.
        /// </summary>
        public override decimal GetValueForDate(InstrumentEntity entity, DateTime dateTime)
        {
            decimal result = base.GetValueForDate(entity, dateTime);
            return result != decimal.Zero ? result : decimal.One;
        }
    }
}
