/*
 * Provides date-keyed series data for graphs, cached per source and fetched lazily from the
 * application's data manager. The abstract base owns the cached list and the current range. The
 * public LoadData fills the cache for the whole range on first use and trims it to the range on
 * every call. ChangeRange fetches only the uncached part when the new range extends past one end,
 * and ReloadData discards everything. Subclasses supply the date-range query and decide whether a
 * data-change event touches their cached points.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZaldeTia.UI.Widget.Graph
{
    public abstract class GraphDataSource<T>
    {
        /// <summary>
        /// Null means nothing is loaded yet; once loaded the list is kept sorted by DateTime
        /// ascending, which trimming and the prepend/append in ChangeRange depend on.
        /// </summary>
        protected List<GraphDataPair<T>> _dataPairs;
        protected GraphRange _range;

        /// <summary>
        /// Trimming runs even when the cache already exists, which is how points left outside a
        /// narrowed range by ChangeRange get removed.
        /// </summary>
        public IEnumerable<GraphDataPair<T>> LoadData()
        {
            if (_dataPairs == null)
            {
                _dataPairs = LoadData(_range.Start, _range.End);
            }

            PurgeOutOfRangeData();

            return _dataPairs;
        }

        /// <summary>
        /// Without a cache only the range is stored; the fetch waits for the next LoadData call.
        /// </summary>
        public void ChangeRange(GraphRange range)
        {
            GraphRange oldRange = _range;
            _range = range;

            if (_dataPairs == null)
            {
                return;
            }

            // Branch order matters: the first two cover a range reaching past the cache at exactly
            // one end, the third a range inside it, and the final branch a range reaching past
            // both ends.
            if (range.Start < oldRange.Start && range.End <= oldRange.End)
            {
                // New data before      Range1----------------------Range2
                //                                     Range----------------------Range

                List<GraphDataPair<T>> newData = LoadData(range.Start, oldRange.Start);
                // Loader bounds are inclusive, so the point at oldRange.Start is already cached.
                // Example: old 10..20, new 5..18 fetches 5..10, drops the point at 10, and
                // prepends the rest; points after 18 stay until the next LoadData trims them.
                newData.RemoveAll(p => p.DateTime >= oldRange.Start);
                _dataPairs.InsertRange(0, newData);
            }
            else if (oldRange.Start <= range.Start && oldRange.End < range.End)
            {
                // New data after                     Range1----------------------Range2
                //                     Range----------------------Range

                List<GraphDataPair<T>> newData = LoadData(oldRange.End, range.End);
                // Mirror of the prepend case: the point at oldRange.End is already cached, so it
                // is dropped before appending.
                newData.RemoveAll(p => p.DateTime <= oldRange.End);
                _dataPairs.AddRange(newData);
            }
            else if (oldRange.Start <= range.Start && range.End <= oldRange.End)
            {
                //                                        Range1----------------------Range2
                //                                           Range---------Range
                PurgeOutOfRangeData();
            }
            else
            {
                // Setting data to null - will cause to reload data by LoadData method (is called in next statement)
                _dataPairs = null;
                LoadData();
            }
        }

        /// <summary>
        /// Drops the cache and refetches the full current range.
        /// </summary>
        public void ReloadData()
        {
            _dataPairs = null;
            LoadData();
        }

        /// <summary>
        /// Implementations must return points between from and to, both inclusive, sorted by
        /// DateTime ascending; the overlap removal in ChangeRange and the trimming rely on both.
        /// </summary>
        protected abstract List<GraphDataPair<T>> LoadData(DateTime from, DateTime to);
        public abstract bool IsUpdateDataNeeded(DataChangedEventArgs e);

        protected GraphDataSource(GraphRange range)
        {
            _range = range;
        }


        /// <summary>
        /// Removes points outside _range from each end only, stopping at the first in-range point
        /// on each side, which is correct only because the list is sorted. Points exactly on Start
        /// or End are kept. Example: range Jan 1 to Jan 31 with Dec 30, Jan 5, Feb 2 leaves only
        /// Jan 5.
        /// </summary>
        private void PurgeOutOfRangeData()
        {
            if (_dataPairs == null)
            {
                return;
            }

            DateTime start = _range.Start;
            DateTime end = _range.End;

            for (int i = 0; i < _dataPairs.Count; i++)
            {
                if (_dataPairs[i].DateTime < start)
                {
                    _dataPairs.RemoveAt(i);
                    // Step back so the element that moved into slot i is checked next.
                    i--;
                }
                else
                {
                    break;
                }
            }

            for (int i = _dataPairs.Count - 1; i >= 0; i--)
            {
                if (end < _dataPairs[i].DateTime)
                {
                    _dataPairs.RemoveAt(i);
                }
                else
                {
                    break;
                }
            }
        }
    }

    public struct GraphDataPair<T>
    {
        public DateTime DateTime;
        public T Value;

        /// <summary>
        /// Runs for new GraphDataPair&lt;T&gt;() as the loaders use it, not for
        /// default(GraphDataPair&lt;T&gt;); both give the same values, since DateTime.MinValue is
        /// the default DateTime.
        /// </summary>
        public GraphDataPair()
        {
            DateTime = DateTime.MinValue;
            Value = default(T);
        }
    }

    public class InstrumentValueDataSource : GraphDataSource<decimal>
    {
        private readonly long _instrumentId;

        public InstrumentValueDataSource(long instrumentId, GraphRange range) : base(range)
        {
            _instrumentId = instrumentId;
        }

        public override bool IsUpdateDataNeeded(DataChangedEventArgs e)
        {
            // False while nothing is cached, since the next LoadData fetches fresh data anyway.
            // Otherwise true when any changed history row belongs to this instrument and falls in
            // the current range.
            return _dataPairs != null && e.GetChangedEntities<InstrumentHistoryEntity>().Any(i => i.Instrument.Id == _instrumentId && _range.Contains(i.Date));
        }

        protected override List<GraphDataPair<decimal>> LoadData(DateTime from, DateTime to)
        {
            var result = new List<GraphDataPair<decimal>>();

            IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;

            var historyFilter = new InstrumentHistoryEntity.Filters
            {
                InstrumentId = _instrumentId,
                DateGreaterThanOrEqualTo = from,
                DateLowerThanOrEqualTo = to
            };

            // Ascending date order gives the sorting the base class relies on without a separate
            // sort.
            var history = dataManager.GetInstrumentHistoryList(historyFilter, InstrumentHistoryEntity.OrderBy.DATE, EntityOrder.ASC);

            foreach (InstrumentHistoryEntity historyEntity in history)
            {
                result.Add(new GraphDataPair<decimal>()
                {
                    DateTime = historyEntity.Date,
                    Value = historyEntity.Value
                });
            }

            return result;
        }
    }

    public class CurrencyValueDataSource : GraphDataSource<decimal>
    {
        private readonly long _currencyId;

        public CurrencyValueDataSource(long currencyId, GraphRange range) : base(range)
        {
            _currencyId = currencyId;
        }

        public override bool IsUpdateDataNeeded(DataChangedEventArgs e)
        {
            // Same test as the instrument source, keyed on currency.
            return _dataPairs != null && e.GetChangedEntities<CurrencyHistoryEntity>().Any(i => i.Currency.Id == _currencyId && _range.Contains(i.Date));
        }

        protected override List<GraphDataPair<decimal>> LoadData(DateTime from, DateTime to)
        {
            var result = new List<GraphDataPair<decimal>>();

            IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;

            var historyFilter = new CurrencyHistoryEntity.Filters
            {
                CurrencyId = _currencyId,
                DateGreaterThanOrEqualTo = from,
                DateLowerThanOrEqualTo = to
            };

            var history = dataManager.GetCurrencyHistoryList(historyFilter, CurrencyHistoryEntity.OrderBy.DATE, EntityOrder.ASC);

            foreach (CurrencyHistoryEntity historyEntity in history)
            {
                result.Add(new GraphDataPair<decimal>
                {
                    DateTime = historyEntity.Date,
                    Value = historyEntity.Value
                });
            }

            return result;
        }
    }

    public class PositionTransactionsDataSource : GraphDataSource<TransactionEntity>
    {
        private readonly long _positionId;

        public PositionTransactionsDataSource(long positionId, GraphRange range) : base(range)
        {
            _positionId = positionId;
        }

        public override bool IsUpdateDataNeeded(DataChangedEventArgs e)
        {
            return _dataPairs != null && e.GetChangedEntities<TransactionEntity>().Any(t => t.Position.Id == _positionId && _range.Contains(t.Date));
        }

        protected override List<GraphDataPair<TransactionEntity>> LoadData(DateTime from, DateTime to)
        {
            var result = new List<GraphDataPair<TransactionEntity>>();

            var filter = new TransactionEntity.Filters
            {
                PositionId = _positionId,
                DateGreaterThanOrEqualTo = from,
                DateLowerThanOrEqualTo = to
            };

            List<TransactionEntity> transactions = IZaldeTiaApp.Instance.DataManager.GetTransactionList(filter, TransactionEntity.OrderBy.DATE, EntityOrder.ASC);

            foreach (TransactionEntity transaction in transactions)
            {
                result.Add(new GraphDataPair<TransactionEntity>
                {
                    DateTime = transaction.Date,
                    Value = transaction
                });
            }

            return result;
        }
    }

    public class PortfolioTransactionsDataSource : GraphDataSource<TransactionEntity>
    {
        private readonly long _portfolioId;

        public PortfolioTransactionsDataSource(long portfolioId, GraphRange range) : base(range)
        {
            _portfolioId = portfolioId;
        }

        public override bool IsUpdateDataNeeded(DataChangedEventArgs e)
        {
            // Reaches the portfolio through each transaction's position.
            return _dataPairs != null && e.GetChangedEntities<TransactionEntity>().Any(t => t.Position.Portfolio.Id == _portfolioId && _range.Contains(t.Date));
        }

        protected override List<GraphDataPair<TransactionEntity>> LoadData(DateTime from, DateTime to)
        {
            var result = new List<GraphDataPair<TransactionEntity>>();
            IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;

            var positionFilter = new PositionEntity.Filters
            {
                PortfolioId = _portfolioId
            };
            // Positions are fetched without a date filter; the range is applied per position in
            // the transaction query.
            var positions = dataManager.GetPositionList(positionFilter);
            
            foreach (PositionEntity position in positions)
            {
                var transactionsFilter = new TransactionEntity.Filters
                {
                    PositionId = position.Id,
                    DateGreaterThanOrEqualTo = from,
                    DateLowerThanOrEqualTo = to
                };
                // No ordering is requested, and results from several positions are concatenated,
                // hence the sort below.
                var transactions = dataManager.GetTransactionList(transactionsFilter);

                foreach (TransactionEntity transaction in transactions)
                {
                    result.Add(new GraphDataPair<TransactionEntity>
                    {
                        DateTime = transaction.Date,
                        Value = transaction
                    });
                }
            }
            // List.Sort is not stable, so transactions sharing a date may end up in any relative
            // order.
            result.Sort((a, b) => a.DateTime.CompareTo(b.DateTime));
            return result;
        }
    }
}
