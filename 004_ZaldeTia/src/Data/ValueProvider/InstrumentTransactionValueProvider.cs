/*
 * Prices an instrument at a date by combining a list of transactions with history records. History
 * records whose source is a transaction are skipped, and the price is taken from whichever is
 * newer: the latest remaining history record or the latest transaction at or before the date. A
 * tie goes to the transaction. History comes from the database provider unless the second
 * constructor supplies another IInstrumentHistoryEntityProvider.
 */
using ZaldeTia.API.Entity;

namespace ZaldeTia.Data.ValueProvider
{
    internal class InstrumentTransactionValueProvider : IInstrumentValueProvider
    {
        private readonly IReadOnlyList<TransactionEntity> _transactions;
        private readonly IInstrumentHistoryEntityProvider _overridenProvider;

        public InstrumentTransactionValueProvider(IReadOnlyList<TransactionEntity> transactions)
        {
            _transactions = transactions;
            _overridenProvider = InstrumentDatabaseHistoryValueProvider.Instance;
        }

        public InstrumentTransactionValueProvider(IReadOnlyList<TransactionEntity> transactions, IInstrumentHistoryEntityProvider overridenProvider)
            : this(transactions)
        {
            _overridenProvider = overridenProvider;
        }

        public decimal GetCurrentValue(InstrumentEntity instrument)
        {
            return GetValueForDate(instrument, DateTime.Now);
        }

        public decimal GetValueForDate(InstrumentEntity instrument, DateTime dateTime)
        {
            TransactionEntity? lastTransaction = GetLastTransactionBefore(dateTime);
            InstrumentHistoryEntity? historyRecord = _overridenProvider.GetHistoryRecordForDate(instrument, dateTime);

            // Each transaction-sourced record triggers a new query one second before that record's
            // date, repeated until a record from another source is found or none remain.
            while (historyRecord != null && historyRecord.SourceType == HistorySource.TRANSACTION)
                historyRecord = _overridenProvider.GetHistoryRecordForDate(instrument, historyRecord.Date.AddSeconds(-1));

            decimal result = historyRecord?.Value ?? decimal.Zero;

            // Example: a history record at 10:00 valued 50 and a transaction at 10:00 priced 52
            // give 52. A history record at 11:00 instead gives 50. With neither, the result is 0.
            if (lastTransaction != null && (historyRecord == null || historyRecord.Date <= lastTransaction.Date))
                result = lastTransaction.Price;

            return result;
        }

        /// <summary>
        /// Accepts a list ordered either way by date and scans all of it, keeping the latest
        /// transaction not after dateTime. Because the comparison is strict, the first one met wins
        /// among equal dates.
        /// </summary>
        private TransactionEntity? GetLastTransactionBefore(DateTime dateTime)
        {
            if (_transactions.Count == 0) return null;
            IEnumerable<TransactionEntity> transactions = _transactions[0].Date > _transactions[^1].Date ? _transactions.ReverseView() : _transactions;
            TransactionEntity result = transactions.First();
            // This early return relies on transactions.First() being the earliest transaction.
            if (result.Date > dateTime) return null;
            foreach (TransactionEntity transaction in transactions)
            {
                if (transaction.Date > result.Date && transaction.Date <= dateTime) result = transaction;
            }

            return result;
        }
    }
}
