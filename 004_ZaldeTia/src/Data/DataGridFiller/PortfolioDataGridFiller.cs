/*
 * Fills a data grid with one row per portfolio, showing name, currency, and current and
 * day/week/month earnings and performance. LoadAsync clears all state, reads the portfolio list
 * under a read lock, adds it with sorting suspended, then recalculates every row. A recalculation
 * gets positions from a cached per-portfolio PositionDataGridFiller (or a direct query when
 * sub-grids are disabled) and loads transactions per position. It then computes earnings and
 * performance on two parallel tasks that write into the row's wrapper arrays. Position fillers are
 * cached by portfolio id and dropped on Remove or when their load fails.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data.Logic;
using ZaldeTia.UI.Dialog;

namespace ZaldeTia.Data.DataGridFiller;

internal class PortfolioDataGridFiller : IRangeEditableDataGridFiller<PortfolioEntity>,
    IBrowsableDataGridFiller<PortfolioEntity>, ISortableDataGridFiller
{
    /// <summary>
    /// Reference dates for slots 1 to 3 of the Earnings and Performance arrays: today, six days
    /// ago, and one month ago plus one day; on the 15th of a month that gives the 15th, the 9th and
    /// the 16th of the previous month. They are evaluated once, when the type is initialised.
    /// </summary>
    private static readonly DateTime[] s_earningsPerformanceDates = new[] { DateTime.Today, DateTime.Today.AddDays(-6), DateTime.Today.AddMonths(-1).AddDays(1) };
    private static readonly IReadOnlyList<Column<PortfolioEntityWrapper>> s_columns;

    private readonly List<PortfolioEntityWrapper> _entities = new();
    /// <summary>
    /// Keyed by portfolio Id, so a row keeps its position filler however the list is re-sorted.
    /// </summary>
    private readonly Dictionary<long, PositionDataGridFiller> _cache = new();
    /// <summary>
    /// Built over the same _entities list, so sorting reorders the rows in place.
    /// </summary>
    private readonly DataGridFillerSorter<PortfolioEntityWrapper> _sorter;

    public IReadOnlyList<Column> Columns => s_columns;

    public int RowCount => _entities.Count;

    public IDataGridFillerSorter Sorter => _sorter;

    /// <summary>
    /// Builds a new list on every access; it is not a live view.
    /// </summary>
    public IReadOnlyList<PortfolioEntity> Entities => _entities.ConvertAll(e => e.Portfolio).AsReadOnly();

    /// <summary>
    /// When false, sub-grid requests return null and GetPositionsAsync queries positions directly
    /// without caching.
    /// </summary>
    public bool CanShowSubDataGrid { get; set; } = true;

    private static readonly SortableColumn<PortfolioEntityWrapper> COLUMN_NAME;
    private static readonly SortableColumn<PortfolioEntityWrapper> COLUMN_CURRENCY;
    private static readonly SortableColumn<PortfolioEntityWrapper> COLUMN_EARNINGS;
    private static readonly Column<PortfolioEntityWrapper> COLUMN_EARNINGS_DWM;
    private static readonly SortableColumn<PortfolioEntityWrapper> COLUMN_PERFORMANCE;
    private static readonly Column<PortfolioEntityWrapper> COLUMN_PERFORMANCE_DWM;

    static PortfolioDataGridFiller()
    {
        COLUMN_NAME = new SortableColumn<PortfolioEntityWrapper>
        {
            Name = "Name",
            ValueGetter = e => e.Portfolio.Name,
            ValueComparator = (a, b) => string.Compare(a.Portfolio.Name, b.Portfolio.Name, StringComparison.CurrentCultureIgnoreCase)
        };
        COLUMN_CURRENCY = new SortableColumn<PortfolioEntityWrapper>
        {
            Name = "Currency",
            ValueGetter = e => e.Portfolio.Currency.ShortName,
            ValueComparator = (a, b) => string.Compare(a.Portfolio.Currency.ShortName, b.Portfolio.Currency.ShortName, StringComparison.CurrentCultureIgnoreCase)
        };
        COLUMN_EARNINGS = new SortableColumn<PortfolioEntityWrapper>
        {
            Name = "Earnings",
            TextAlignment = ColumnTextAlignment.Right,
            ValueGetter = e => $"{Utils.DecimalToEarningsString(e.Earnings[0])} {e.Portfolio.Currency.ShortName}",
            ValueComparator = (a, b) => decimal.Compare(a.Earnings[0] ?? decimal.MinValue, b.Earnings[0] ?? decimal.MinValue)
        };
        COLUMN_EARNINGS_DWM = new Column<PortfolioEntityWrapper>
        {
            Name = "D/W/M Earnings",
            TextAlignment = ColumnTextAlignment.Right,
            ValueGetter = e => $"{Utils.DecimalToEarningsString(e.Earnings[1])}/{Utils.DecimalToEarningsString(e.Earnings[2])}/{Utils.DecimalToEarningsString(e.Earnings[3])} {e.Portfolio.Currency.ShortName}"
        };
        COLUMN_PERFORMANCE = new SortableColumn<PortfolioEntityWrapper>
        {
            Name = "Performance",
            TextAlignment = ColumnTextAlignment.Right,
            ValueGetter = e => $"{Utils.DecimalToPerformanceString(e.Performance[0])}%",
            ValueComparator = (a, b) => decimal.Compare(a.Performance[0] ?? decimal.MinValue, b.Performance[0] ?? decimal.MinValue)
        };
        COLUMN_PERFORMANCE_DWM = new Column<PortfolioEntityWrapper>
        {
            Name = "D/W/M Performance",
            TextAlignment = ColumnTextAlignment.Right,
            ValueGetter = e => $"{Utils.DecimalToPerformanceString(e.Performance[1])}/{Utils.DecimalToPerformanceString(e.Performance[2])}/{Utils.DecimalToPerformanceString(e.Performance[3])}%"
        };

        s_columns = new List<Column<PortfolioEntityWrapper>>
            {
                COLUMN_NAME,
                COLUMN_CURRENCY,
                COLUMN_EARNINGS,
                COLUMN_EARNINGS_DWM,
                COLUMN_PERFORMANCE,
                COLUMN_PERFORMANCE_DWM
            }.AsReadOnly();
    }

    public PortfolioDataGridFiller()
    {
        // The default ordering is by the Name column, descending.
        _sorter = new DataGridFillerSorter<PortfolioEntityWrapper>(_entities, s_columns)
        {
            ColumnIndex = 0,
            Order = EntityOrder.DESC
        };
    }

    public string GetCellValue(int row, int cell)
    {
        // Any out-of-range row or column yields an empty string rather than throwing.
        if (!(row >= 0 && row < _entities.Count && cell >= 0 && cell < s_columns.Count))
        {
            return string.Empty;
        }

        PortfolioEntityWrapper wrapper = _entities[row];
        return s_columns[cell].ValueGetter(wrapper);
    }

    public PortfolioEntity? GetSourceEntity(int row)
    {
        return row >= 0 && row < _entities.Count ? _entities[row].Portfolio : null;
    }

    public async Task LoadAsync()
    {
        _cache.Clear();
        _entities.Clear();

        // Suspends sorting so the bulk add and per-row recalculations do not re-sort each time;
        // the previous state is restored afterwards.
        bool wasSortingEnabled = _sorter.SuspendSorting();

        await LoadingDialog.ShowLoading(() =>
        {
            IList<PortfolioEntity> entities = Array.Empty<PortfolioEntity>();
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                entities = IZaldeTiaApp.Instance.DataManager.GetPortfolioList();
                AddRange(entities);
            });

            // recalculate performance and earnings
            List<Task> recalculateTasks = new();
            // Stops scheduling recalculations once the application is disposed; tasks already
            // started are still awaited.
            for (int i = 0; i < _entities.Count; i++)
            {
                if (IZaldeTiaApp.Instance.IsDisposed)
                {
                    break;
                }

                // Recalculation is addressed by row index, so it depends on the row order set by
                // the preceding AddRange.
                recalculateTasks.Add(RecalculatePortfolioAsync(i));
            }

            Task.WaitAll(recalculateTasks.ToArray());
        }, "Loading portfolios");

        _sorter.RestoreSorting(wasSortingEnabled);
    }

    private async Task<IEnumerable<PositionEntity>> GetPositionsAsync(PortfolioEntityWrapper wrapper)
    {
        if (CanShowSubDataGrid)
        {
            // Finds the wrapper by reference, since the sub-grid cache is reached through a row
            // index.
            int portfolioIndex = _entities.IndexOf(wrapper);
            PositionDataGridFiller? filler = await GetSubDataGridFillerAsync(portfolioIndex);
            // A failed load gives a null filler, which becomes an empty position list.
            return filler?.Entities ?? Array.Empty<PositionEntity>();
        }

        // Without sub-grids, positions are queried fresh on every call.
        IEnumerable<PositionEntity> entities = Array.Empty<PositionEntity>();
        await LoadingDialog.ShowLoading(() =>
        {
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                entities = IZaldeTiaApp.Instance.DataManager.GetPositionList(new PositionEntity.Filters { PortfolioId = wrapper.Portfolio.Id });
            });
        }, "Loading positions for portfolio " + wrapper.Portfolio.Name);
        return entities;
    }

    private static async Task<IEnumerable<TransactionEntity>> GetTransactionsAsync(PositionEntity position)
    {
        IEnumerable<TransactionEntity> entities = Array.Empty<TransactionEntity>();
        await LoadingDialog.ShowLoading(() =>
        {
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                // Transactions come ordered by date, ascending.
                entities = IZaldeTiaApp.Instance.DataManager.GetTransactionList(new TransactionEntity.Filters { PositionId = position.Id }, TransactionEntity.OrderBy.DATE, EntityOrder.ASC);
            });
        }, "Loading transactions for position " + position.Instrument.ShortName);
        return entities;
    }

    /// <summary>
    /// Explicit interface member that forwards to the typed overload and returns its filler as
    /// IDataGridFiller.
    /// </summary>
    async Task<IDataGridFiller> IDataGridFiller.GetSubDataGridFillerAsync(int row) => await GetSubDataGridFillerAsync(row);

    public PositionDataGridFiller? GetSubDataGridFillerWithoutLoading(int row)
    {
        if (!CanShowSubDataGrid)
        {
            return null;
        }

        // The row is not range-checked here; the caller must pass a valid index.
        long portfolioId = _entities[row].Portfolio.Id;
        if (_cache.TryGetValue(portfolioId, out PositionDataGridFiller filler))
        {
            return filler;
        }

        // The child filler has its own sub-grid disabled and is cached immediately, before any
        // data is loaded into it.
        filler = new PositionDataGridFiller(_entities[row].Portfolio)
        {
            CanShowSubDataGrid = false
        };
        _cache.Add(portfolioId, filler);
        return filler;
    }

    public async Task<PositionDataGridFiller?> GetSubDataGridFillerAsync(int row)
    {
        if (!CanShowSubDataGrid)
        {
            return null;
        }

        PortfolioEntity portfolioEntity = _entities[row].Portfolio;

        long id = portfolioEntity.Id;
        // A cached filler is returned as is, without reloading.
        if (_cache.TryGetValue(id, out PositionDataGridFiller cachedFiller))
        {
            return cachedFiller;
        }

        // The filler is cached by the call itself; new portfolios skip loading. If the load
        // reports failure, the entry is removed again so a later call retries.
        PositionDataGridFiller? filler = GetSubDataGridFillerWithoutLoading(row);
        if (filler != null && !portfolioEntity.IsNew && !(await Utils.LoadDataGridFiller(filler)))
        {
            _cache.Remove(id);
            return null;
        }

        return filler;
    }

    public int Add(PortfolioEntity entity)
    {
        PortfolioEntityWrapper wrapper = new(entity);
        _entities.Add(wrapper);
        _sorter.Sort();
        // Returns the row index after sorting, which may differ from the end of the list.
        return IndexOf(entity);
    }

    private static Task CalculateEarningsAsync(
        PortfolioEntityWrapper wrapper,
        IEnumerable<PositionEntity> positions,
        IEnumerable<TransactionEntity> transactions)
    {
        return Task.Run(() =>
        {
            try
            {
                // Earnings

                wrapper.Earnings[0] = EarningsCalculator.CalculatePortfolioEarnings(positions, wrapper.Portfolio.Currency);

                for (int i = 0; i < s_earningsPerformanceDates.Length; i++)
                {
                    if (IZaldeTiaApp.Instance.IsDisposed)
                    {
                        break;
                    }

                    // optimization - only transactions before the reference date are relevant for the calculation
                    IEnumerable<TransactionEntity> filteredTransactions = transactions.Where(value => value.Date < s_earningsPerformanceDates[i]);

                    // substract the part that comes from the transactions made since the reference date
                    decimal? value = EarningsCalculator.CalculatePortfolioEarnings(positions, wrapper.Portfolio.Currency, filteredTransactions, s_earningsPerformanceDates[i]);
                    // Slot i+1 is the current earnings minus the earnings as of the reference
                    // date, e.g. 1200 − 1000 = 200. The result is null if either side is null.
                    wrapper.Earnings[i + 1] = wrapper.Earnings[0] - value;
                }
            }
            catch { }
        });
    }

    private static Task CalculatePerformanceAsync(
        PortfolioEntityWrapper wrapper,
        IEnumerable<PositionEntity> positions,
        IEnumerable<TransactionEntity> transactions)
    {
        return Task.Run(() =>
        {
            try
            {
                // Performance

                wrapper.Performance[0] = PerformanceCalculator.CalculatePortfolioPerformance(positions, transactions, wrapper.Portfolio.Currency);

                for (int i = 0; i < s_earningsPerformanceDates.Length; i++)
                {
                    if (IZaldeTiaApp.Instance.IsDisposed)
                    {
                        break;
                    }

                    // optimization - only transactions before the reference date are relevant for the calculation
                    IEnumerable<TransactionEntity> filteredTransactions = transactions.Where(value => value.Date < s_earningsPerformanceDates[i]);

                    // substract the part that comes from the transactions made since the reference date
                    decimal? value = PerformanceCalculator.CalculatePortfolioPerformance(positions, filteredTransactions, wrapper.Portfolio.Currency, date: s_earningsPerformanceDates[i]);
                    // Same difference scheme as earnings: the current performance minus the
                    // performance as of the reference date, in percentage points.
                    wrapper.Performance[i + 1] = wrapper.Performance[0] - value;
                }
            }
            catch { }
        });
    }

    public void Remove(PortfolioEntity entity)
    {
        // The entity must be present; IndexOf returns -1 otherwise. Its cached position filler is
        // discarded too.
        _entities.RemoveAt(IndexOf(entity));
        _cache.Remove(entity.Id);
    }

    public int Update(PortfolioEntity entity)
    {
        int index = IndexOf(entity);

        // An entity not in the grid is treated as an insert.
        if (index == -1)
        {
            return Add(entity);
        }

        // Replaces the wrapped portfolio but keeps the old computed values until the row is
        // recalculated.
        _entities[index].Portfolio = entity;
        _sorter.Sort();
        return IndexOf(entity);
    }

    public int IndexOf(PortfolioEntity entity)
    {
        // Matches with PortfolioEntity's == operator and returns -1 when nothing matches.
        return _entities.FindIndex(wrapper => wrapper.Portfolio == entity);
    }

    public void AddRange(IEnumerable<PortfolioEntity> entities)
    {
        // Each Add would sort on its own; suspending sorting around the batch avoids that.
        bool wasSortingEnabled = _sorter.SuspendSorting();

        foreach (var entity in entities)
        {
            Add(entity);
        }

        _sorter.RestoreSorting(wasSortingEnabled);
    }
    public void RemoveRange(IEnumerable<PortfolioEntity> entities)
    {
        foreach (var entity in entities)
        {
            Remove(entity);
        }
    }

    /// <summary>
    /// Invalid rows are ignored silently.
    /// </summary>
    public async Task RecalculatePortfolioAsync(int row)
    {
        if (row < 0 || row >= _entities.Count)
        {
            // invalid row index
            return;
        }

        PortfolioEntityWrapper wrapper = _entities[row];
        // Clears values first so stale numbers are not shown while loading and so a failed
        // calculation leaves nulls.
        ClearWrapperValues(wrapper);

        await LoadingDialog.ShowLoading(() =>
        {
            // Blocks on .Result inside the loading action; GetPositionsAsync may itself show a
            // loading dialog or load the cached position filler.
            IEnumerable<PositionEntity> positions = GetPositionsAsync(wrapper).Result;
            List<TransactionEntity> transactions = new();
            foreach (var position in positions)
            {
                if (IZaldeTiaApp.Instance.IsDisposed)
                {
                    // Leaves the action early if the application is disposed, skipping the
                    // calculations; the row stays cleared but is still re-sorted.
                    return;
                }

                transactions.AddRange(GetTransactionsAsync(position).Result);
            }

            // Both calculations read the same positions and transactions but write to separate
            // arrays, so they run in parallel.
            Task earningsTask = CalculateEarningsAsync(wrapper, positions, transactions);
            Task performanceTask = CalculatePerformanceAsync(wrapper, positions, transactions);
            Task.WaitAll(earningsTask, performanceTask);
        }, "Recalculating portfolio " + wrapper.Portfolio.Name);
        _sorter.Sort();
    }

    private static void ClearWrapperValues(PortfolioEntityWrapper wrapper)
    {
        // default for decimal? is null, which shows as an empty value and sorts lowest.
        for (int i = 0; i < wrapper.Performance.Length; i++) wrapper.Performance[i] = default;
        for (int i = 0; i < wrapper.Earnings.Length; i++) wrapper.Earnings[i] = default;
    }

    private class PortfolioEntityWrapper
    {
        public PortfolioEntity Portfolio;
        /// <summary>
        /// Four slots each: [0] is the current value, and [1] to [3] are the changes since the
        /// reference dates in s_earningsPerformanceDates.
        /// </summary>
        public decimal?[] Earnings = new decimal?[4];
        public decimal?[] Performance = new decimal?[4];

        public PortfolioEntityWrapper(PortfolioEntity portfolio)
        {
            Portfolio = portfolio;
        }
    }
}
