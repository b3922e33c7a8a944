/*
 * Uncached singleton instrument-price provider. Each lookup runs its own query under a read lock
 * for the newest history record dated at or before the requested time. GetValueForDate turns the
 * record into its value, or zero when there is none.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.ValueProvider
{
    internal class InstrumentDatabaseHistoryValueProvider : IInstrumentValueProvider, IInstrumentHistoryEntityProvider
    {
        public static InstrumentDatabaseHistoryValueProvider Instance { get; } = new InstrumentDatabaseHistoryValueProvider();

        private InstrumentDatabaseHistoryValueProvider()
        {
        }

        public decimal GetCurrentValue(InstrumentEntity instrument)
        {
            return GetValueForDate(instrument, DateTime.Now);
        }

        public decimal GetValueForDate(InstrumentEntity instrument, DateTime dateTime)
        {
            decimal result = default;
            // May be null despite the non-nullable return type of GetHistoryRecordForDate, which
            // is why the null check is needed.
            InstrumentHistoryEntity? instrumentHistoryEntity = GetHistoryRecordForDate(instrument, dateTime);
            if (instrumentHistoryEntity != null) result = instrumentHistoryEntity.Value;
            return result;
        }

        public InstrumentHistoryEntity? GetLastHistoryRecord(InstrumentEntity instrument)
        {
            // Uses DateTime.Now, so records dated in the future are not returned.
            return GetHistoryRecordForDate(instrument, DateTime.Now);
        }

        public InstrumentHistoryEntity GetHistoryRecordForDate(InstrumentEntity instrument, DateTime dateTime)
        {
            InstrumentHistoryEntity? historyRecord = null;
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                // Sorted by date descending and limited by the last argument, so queryResult[0] is
                // the newest record not after dateTime.
                IList<InstrumentHistoryEntity> queryResult = IZaldeTiaApp.Instance.DataManager.GetInstrumentHistoryList(
                    new InstrumentHistoryEntity.Filters()
                    {
                        InstrumentId = instrument.Id,
                        DateLowerThanOrEqualTo = dateTime
                    }, InstrumentHistoryEntity.OrderBy.DATE, EntityOrder.DESC, 1);
                if (queryResult.Count > 0) historyRecord = queryResult[0];
            });
            // Returns null when nothing matches. The ! only silences the nullable warning.
            return historyRecord!;
        }
    }
}
