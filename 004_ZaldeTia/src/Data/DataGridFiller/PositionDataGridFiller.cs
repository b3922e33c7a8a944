/*
 * Fills a position grid for one portfolio. Each PositionEntity is wrapped together with computed
 * earnings and performance figures, and a static column list turns each wrapper into cell text
 * and, for most columns, into a sort order. LoadAsync reads the portfolio's positions under a read
 * lock and then recomputes each row. Recomputing fetches the row's transactions and instrument
 * prices, using a cached per-instrument TransactionDataGridFiller when sub-grids are enabled. The
 * wrapper list is shared with the sorter, so adds, updates and recalculations re-sort it in place
 * and row indexes can change afterwards.
 */
using System.Data;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data.Logic;
using ZaldeTia.Data.ValueProvider;
using ZaldeTia.UI.Dialog;

namespace ZaldeTia.Data.DataGridFiller;

internal class PositionDataGridFiller : IRangeEditableDataGridFiller<PositionEntity>, ISortableDataGridFiller
{
    /// <summary>
    /// Reference dates for the day, week and month figures, taken once when the type is
    /// initialized, so they stay fixed for the life of the process. Entry i feeds slot i + 1 of a
    /// wrapper's Earnings and Performance arrays. On 15 March they are 15 March, 9 March and 16
    /// February.
    /// </summary>
    private static readonly DateTime[] _earningsPerformanceDates = {
        DateTime.Today,
        DateTime.Today.AddDays(-6),
        DateTime.Today.AddMonths(-1).AddDays(1),
    };

    /// <summary>
    /// Built in the static constructor; its order fixes the cell indexes used by GetCellValue and
    /// the sorter's ColumnIndex.
    /// </summary>
    private static readonly IReadOnlyList<Column<PositionEntityWrapper>> s_columns;

    public bool CanShowSubDataGrid { get; set; } = true;
    public IReadOnlyList<Column> Columns => s_columns;

    /// <summary>
    /// ConvertAll builds a new list on each read, so callers get a snapshot that later adds and
    /// removes do not change.
    /// </summary>
    public IReadOnlyList<PositionEntity> Entities =>
        _entities.ConvertAll(wrapper => wrapper.Position).AsReadOnly();

    public int RowCount => _entities.Count;

    public IDataGridFillerSorter Sorter => _sorter;

    public PortfolioEntity Portfolio => _portfolio;

    private readonly List<PositionEntityWrapper> _entities = new();
    /// <summary>
    /// Keyed by instrument id rather than position id, so positions of the same instrument share
    /// one transaction filler; LoadAsync and Remove drop entries.
    /// </summary>
    private readonly Dictionary<EntityId, TransactionDataGridFiller> _cache = new();
    /// <summary>
    /// Holds the same _entities list, so sorting reorders it in place and a row number is only
    /// valid until the next sort.
    /// </summary>
    private readonly DataGridFillerSorter<PositionEntityWrapper> _sorter;
    private readonly PortfolioEntity _portfolio;

    private static readonly SortableColumn<PositionEntityWrapper> COLUMN_INSTRUMENT_NAME = new()
    {
        Name = "Name",
        ValueGetter = e => e.Position.Instrument.Name,
        ValueComparator = (a, b) => string.Compare(a.Position.Instrument.Name, b.Position.Instrument.Name, StringComparison.CurrentCultureIgnoreCase),
    };

    private static readonly SortableColumn<PositionEntityWrapper> COLUMN_INSTRUMENT_SHORTNAME = new()
    {
        Name = "Short Name",
        ValueGetter = e => e.Position.Instrument.ShortName,
        ValueComparator = (a, b) => string.Compare(a.Position.Instrument.ShortName, b.Position.Instrument.ShortName, StringComparison.CurrentCultureIgnoreCase),
    };

    private static readonly SortableColumn<PositionEntityWrapper> COLUMN_INSTRUMENT_PRICE = new()
    {
        Name = "Current price",
        TextAlignment = ColumnTextAlignment.Right,
        ValueGetter = e => $"{e.Position.Instrument.Price:N2} {e.Position.Instrument.Currency.ShortName}",
        ValueComparator = (a, b) => decimal.Compare(a.Position.Instrument.Price, b.Position.Instrument.Price),
    };

    private static readonly SortableColumn<PositionEntityWrapper> COLUMN_AMOUNT = new()
    {
        Name = "Amount",
        TextAlignment = ColumnTextAlignment.Right,
        ValueGetter = e => e.Position.Amount.ToString("N"),
        ValueComparator = (a, b) => decimal.Compare(a.Position.Amount, b.Position.Amount),
    };

    /// <summary>
    /// A missing value compares as decimal.MinValue, so rows still being computed, or whose
    /// calculation failed, sort before all others in ascending order.
    /// </summary>
    private static readonly SortableColumn<PositionEntityWrapper> COLUMN_EARNINGS = new()
    {
        Name = "Earnings",
        TextAlignment = ColumnTextAlignment.Right,
        ValueGetter = e => Utils.DecimalToEarningsString(e.Earnings[0]) + " " + e.Position.Instrument.Currency.ShortName,
        ValueComparator = (a, b) => decimal.Compare(a.Earnings[0] ?? (decimal.MinValue), b.Earnings[0] ?? (decimal.MinValue))
    };

    /// <summary>
    /// Shows slots 1 to 3, each the current earnings minus the earnings at one reference date; as a
    /// plain Column it cannot be chosen for sorting.
    /// </summary>
    private static readonly Column<PositionEntityWrapper> COLUMN_EARNINGS_DWM = new()
    {
        Name = "D/W/M Earnings",
        TextAlignment = ColumnTextAlignment.Right,
        ValueGetter = e =>
            $"{Utils.DecimalToEarningsString(e.Earnings[1])}/{Utils.DecimalToEarningsString(e.Earnings[2])}/{Utils.DecimalToEarningsString(e.Earnings[3])} {e.Position.Instrument.Currency.ShortName}"
    };

    /// <summary>
    /// Uses the same null ordering as the earnings column, based on slot 0.
    /// </summary>
    private static readonly SortableColumn<PositionEntityWrapper> COLUMN_PERFORMANCE = new()
    {
        Name = "Performance",
        TextAlignment = ColumnTextAlignment.Right,
        ValueGetter = e => Utils.DecimalToPerformanceString(e.Performance[0]) + "%",
        ValueComparator = (a, b) => decimal.Compare(a.Performance[0] ?? (decimal.MinValue), b.Performance[0] ?? (decimal.MinValue))
    };

    private static readonly Column<PositionEntityWrapper> COLUMN_PERFORMANCE_DWM = new()
    {
        Name = "D/W/M Performance",
        TextAlignment = ColumnTextAlignment.Right,
        ValueGetter = e => $"{Utils.DecimalToPerformanceString(e.Performance[1])}/{Utils.DecimalToPerformanceString(e.Performance[2])}/{Utils.DecimalToPerformanceString(e.Performance[3])}%"
    };

    private static readonly SortableColumn<PositionEntityWrapper> COLUMN_NULLPRICE = new()
    {
        Name = "Turning point",
        TextAlignment = ColumnTextAlignment.Right,
        ValueGetter = e => $"{e.Position.NullEarning:N2} {e.Position.Instrument.Currency.ShortName}",
        ValueComparator = (a, b) => decimal.Compare(a.Position.NullEarning, b.Position.NullEarning)
    };

    static PositionDataGridFiller()
    {
        s_columns = new List<Column<PositionEntityWrapper>>
        {
            COLUMN_INSTRUMENT_SHORTNAME,
            COLUMN_INSTRUMENT_NAME,
            COLUMN_INSTRUMENT_PRICE,
            COLUMN_AMOUNT,

            COLUMN_EARNINGS,
            COLUMN_EARNINGS_DWM,
            COLUMN_PERFORMANCE,
            COLUMN_PERFORMANCE_DWM,

            COLUMN_NULLPRICE
        }.AsReadOnly();
    }

    public PositionDataGridFiller(PortfolioEntity portfolio)
    {
        _portfolio = portfolio;
        // ColumnIndex 1 is the Name column in s_columns, so rows start sorted by instrument name
        // ascending, the same order LoadAsync requests from the data manager.
        _sorter = new DataGridFillerSorter<PositionEntityWrapper>(_entities, s_columns)
        {
            ColumnIndex = 1,
            Order = EntityOrder.ASC,
        };
    }

    public string GetCellValue(int row, int cell)
    {
        // Out-of-range rows or cells yield an empty string rather than throwing.
        if (row < 0 || row >= _entities.Count || cell < 0 || cell >= s_columns.Count) {
            return string.Empty;
        }

        PositionEntityWrapper wrapper = _entities[row];
        return s_columns[cell].ValueGetter(wrapper);
    }

    /// <summary>
    /// Returns null for an out-of-range row.
    /// </summary>
    public PositionEntity GetSourceEntity(int row) =>
        row < 0 || row >= _entities.Count
            ? null
            : _entities[row].Position;

    public async Task LoadAsync()
    {
        // Both collections are emptied first, so sub-grid fillers from an earlier load are
        // discarded and rebuilt on demand.
        _cache.Clear();
        _entities.Clear();
        IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;

        // Sorting is paused while rows are appended and recalculated one by one; the returned flag
        // is handed back to RestoreSorting at the end.
        bool wasSortingEnabled = _sorter.SuspendSorting();

        IEnumerable<PositionEntity> positionEntities = Array.Empty<PositionEntity>();
        await LoadingDialog.ShowLoading(() =>
        {
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                // Passing -1 as the last argument sets no limit on the positions of this portfolio; the
                // same value is passed for transactions below.
                positionEntities = dataManager.GetPositionList(
                    new PositionEntity.Filters
                    {
                        PortfolioId = _portfolio.Id,
                    },
                    PositionEntity.OrderBy.INSTRUMENT_NAME,
                    EntityOrder.ASC,
                    -1);
            });
        }, $"Loading positions for portfolio {_portfolio.Name}");

        // Each wrapper is added before RecalculatePositionAsync runs, so Count - 1 is its row.
        // Once the application is disposed, recalculation is skipped and those rows keep empty
        // figures.
        foreach (PositionEntity position in positionEntities) {
            PositionEntityWrapper wrapper = new PositionEntityWrapper(position);
            _entities.Add(wrapper);
            if (!IZaldeTiaApp.Instance.IsDisposed) await RecalculatePositionAsync(_entities.Count - 1);
        }

        _sorter.RestoreSorting(wasSortingEnabled);
    }

    /// <summary>
    /// Runs on the thread pool. Slot 0 holds the current earnings; slot i + 1 holds current
    /// earnings minus the earnings computed at reference date i from the transactions dated before
    /// it. For example, 120 now and 100 at the week date give 20 in slot 2. Any exception is
    /// swallowed, leaving unwritten slots null, and the loop stops early if the application is
    /// disposed.
    /// </summary>
    private Task CalculateEarningsAsync(PositionEntityWrapper positionWrapper, IEnumerable<TransactionEntity> transactions)
    {
        return Task.Run(
            async () =>
            {
                try {
                    // Calculate current earnings
                    positionWrapper.Earnings[0] = EarningsCalculator.CalculatePositionEarnings(
                        positionWrapper.Position,
                        await GetInstrumentPriceAsync(positionWrapper, DateTime.Now));

                    for (int i = 0; i < _earningsPerformanceDates.Length; i++) {
                        if (IZaldeTiaApp.Instance.IsDisposed) break;
                        decimal instrumentPrice = await GetInstrumentPriceAsync(positionWrapper, _earningsPerformanceDates[i]);
                        // Only transactions strictly before the reference date count toward the
                        // past value.
                        IEnumerable<TransactionEntity> filteredTransactions = transactions.Where(value => value.Date < _earningsPerformanceDates[i]);
                        positionWrapper.Earnings[i + 1] = positionWrapper.Earnings[0] -
                                                         EarningsCalculator.CalculatePositionEarnings(
                                                             positionWrapper.Position,
                                                             instrumentPrice,
                                                             filteredTransactions);
                    }
                }
                catch { }
            });
    }

    /// <summary>
    /// Mirrors CalculateEarningsAsync for performance. Here the current value also receives the
    /// transactions, and each past value also receives its reference date.
    /// </summary>
    private Task CalculatePerformanceAsync(PositionEntityWrapper positionWrapper, IEnumerable<TransactionEntity> transactions)
    {
        return Task.Run(
            async () =>
            {
                try {
                    // Calculate current performance
                    positionWrapper.Performance[0] = PerformanceCalculator.CalculatePositionPerformance(
                        positionWrapper.Position,
                        await GetInstrumentPriceAsync(positionWrapper, DateTime.Now),
                        transactions);

                    for (int i = 0; i < _earningsPerformanceDates.Length; i++) {
                        if (IZaldeTiaApp.Instance.IsDisposed) break;
                        decimal instrumentPrice = await GetInstrumentPriceAsync(positionWrapper, _earningsPerformanceDates[i]);
                        IEnumerable<TransactionEntity> filteredTransactions = transactions.Where(value => value.Date < _earningsPerformanceDates[i]);

                        positionWrapper.Performance[i + 1] = positionWrapper.Performance[0] -
                                                           PerformanceCalculator.CalculatePositionPerformance(
                                                               positionWrapper.Position,
                                                               instrumentPrice,
                                                               filteredTransactions,
                                                               _earningsPerformanceDates[i]);
                    }
                }
                catch { }
            });
    }

    private async Task<IEnumerable<TransactionEntity>> GetTransactionsAsync(PositionEntityWrapper wrapper)
    {
        if (CanShowSubDataGrid) {
            // With sub-grids enabled, the transactions come from the row's
            // TransactionDataGridFiller, which is loaded if needed; a null filler gives an empty
            // list.
            return (await GetSubDataGridFillerAsync(_entities.IndexOf(wrapper)))?.Entities
                ?? new List<TransactionEntity>();
        }

        IEnumerable<TransactionEntity> transactionEntities = Array.Empty<TransactionEntity>();
        // Without sub-grids, the transactions are read directly under a read lock, newest first.
        Utils.ExecuteInLock(LockType.READ, () =>
        {
            transactionEntities = IZaldeTiaApp.Instance.DataManager.GetTransactionList(
                new TransactionEntity.Filters
                {
                    PositionId = wrapper.Position.Id,
                },
                TransactionEntity.OrderBy.DATE,
                EntityOrder.DESC,
                -1);
        });
        return transactionEntities;
    }
    private async Task<decimal> GetInstrumentPriceAsync(PositionEntityWrapper positionWrapper, DateTime date)
    {
        // Prices come from the sub-grid filler's provider when a filler exists, otherwise from the
        // database history provider.
        IInstrumentValueProvider valueProvider = CanShowSubDataGrid
            ? (await GetSubDataGridFillerAsync(_entities.IndexOf(positionWrapper)))?.InstrumentValueProvider
              ?? InstrumentDatabaseHistoryValueProvider.Instance
            : InstrumentDatabaseHistoryValueProvider.Instance;

        return valueProvider.GetValueForDate(positionWrapper.Position.Instrument, date);
    }

    public Task<TransactionDataGridFiller> GetSubDataGridFillerByEntityAsync(PositionEntity entity)
    {
        // A null entity, or one not in the list, yields a completed task with null.
        int row = entity != null ? IndexOf(entity) : -1;
        return row != -1 ? GetSubDataGridFillerAsync(row) : Task.FromResult((TransactionDataGridFiller)null);
    }

    public TransactionDataGridFiller GetSubDataGridFillerByEntityWithoutLoading(PositionEntity entity)
    {
        int row = IndexOf(entity);
        // Returns the cached or newly created filler without loading its data, or null when the
        // entity is not listed.
        return row != -1 ? GetSubDataGridFillerWithoutLoading(row) : null;
    }

    async Task<IDataGridFiller> IDataGridFiller.GetSubDataGridFillerAsync(int row)
    {
        return await GetSubDataGridFillerAsync(row);
    }

    public TransactionDataGridFiller GetSubDataGridFillerWithoutLoading(int row)
    {
        if (!CanShowSubDataGrid) return null;

        // The list indexer throws for an out-of-range row, unlike GetCellValue.
        PositionEntity position = _entities[row].Position;
        long id = position.Instrument.Id;
        if (_cache.TryGetValue(id, out TransactionDataGridFiller value)) return value;

        // The child filler has sub-grids turned off, so transaction rows cannot open another
        // level.
        TransactionDataGridFiller filler = new TransactionDataGridFiller(position)
        {
            CanShowSubDataGrid = false
        };
        // The filler is cached before any loading. A later GetSubDataGridFillerAsync for the same
        // instrument therefore returns it from the cache without loading it.
        _cache.Add(id, filler);
        return filler;
    }

    public async Task<TransactionDataGridFiller> GetSubDataGridFillerAsync(int row)
    {
        if (!CanShowSubDataGrid) return null;

        PositionEntity positionEntity = _entities[row].Position;
        long id = positionEntity.Instrument.Id;

        if (_cache.TryGetValue(id, out TransactionDataGridFiller cachedFiller)) return cachedFiller;

        TransactionDataGridFiller filler = GetSubDataGridFillerWithoutLoading(row);

        // New positions are returned without loading. If loading fails, the entry just cached is
        // removed so the next call starts over, and null is returned.
        if (filler != null && !positionEntity.IsNew && !await Utils.LoadDataGridFiller(filler)) {
            _cache.Remove(positionEntity.Instrument.Id);
            return null;
        }

        return filler;
    }

    /// <summary>
    /// Returns the first listed position whose instrument id matches, or null.
    /// </summary>
    public PositionEntity GetEntityByInstrument(InstrumentEntity instrument) =>
        _entities.Find(wrapper => wrapper.Position.Instrument.Id == instrument.Id)?.Position;

    public int Add(PositionEntity entity)
    {
        PositionEntityWrapper wrapper = new PositionEntityWrapper(entity);
        _entities.Add(wrapper);
        // The new row is sorted into place, so the returned index is its position after sorting,
        // not the end of the list.
        _sorter.Sort();
        return _entities.IndexOf(wrapper);
    }

    public void Remove(PositionEntity entity)
    {
        // The cache entry is dropped before the lookup, so it is cleared even when the entity is
        // not in the list.
        _cache.Remove(entity.Instrument.Id);
        int index = IndexOf(entity);

        if (index == -1) return;
        _entities.RemoveAt(index);
    }

    public int Update(PositionEntity entity)
    {
        // Rows are matched with == on PositionEntity; an entity without a match is added as a new
        // row instead.
        int index = IndexOf(entity);
        if (index == -1) return Add(entity);

        // Only the entity is replaced; earnings and performance keep their old values until
        // RecalculatePositionAsync runs for the row.
        _entities[index].Position = entity;
        _sorter.Sort();
        return IndexOf(entity);
    }

    /// <summary>
    /// Clears the row's figures, then, inside the loading dialog, fetches the transactions once,
    /// computes earnings and performance in parallel and blocks until both finish. The list is
    /// re-sorted afterwards because the sortable figures changed.
    /// </summary>
    public async Task RecalculatePositionAsync(int row)
    {
        if (row < 0 || row >= _entities.Count) {
            return;
        }

        PositionEntityWrapper wrapper = _entities[row];
        ClearWrapperValues(wrapper);
        await LoadingDialog.ShowLoading(() =>
        {
            // Result blocks the dialog callback until the transactions are available, so both
            // calculations receive the same sequence.
            IEnumerable<TransactionEntity> transactions = GetTransactionsAsync(wrapper).Result;
            Task taskEarnings = CalculateEarningsAsync(wrapper, transactions);
            Task taskPerformance = CalculatePerformanceAsync(wrapper, transactions);
            Task.WaitAll(taskEarnings, taskPerformance);
        }, $"Calculating earnings and performace for position {wrapper.Position.Instrument.Name}");

        _sorter.Sort();
    }

    public int IndexOf(PositionEntity entity) =>
        _entities.FindIndex(wrapper => wrapper.Position == entity);

    /// <summary>
    /// Null slots are what the columns show while values are being computed, and the comparators
    /// order them as decimal.MinValue.
    /// </summary>
    private static void ClearWrapperValues(PositionEntityWrapper wrapper)
    {
        for (int i = 0; i < wrapper.Performance.Length; i++) wrapper.Performance[i] = null;
        for (int i = 0; i < wrapper.Earnings.Length; i++) wrapper.Earnings[i] = null;
    }

    /// <summary>
    /// Appends without computing earnings or performance, so the new rows keep null figures until
    /// RecalculatePositionAsync is called for them.
    /// </summary>
    public void AddRange(IEnumerable<PositionEntity> entities)
    {
        bool sortingWasEnabled = _sorter.SuspendSorting();
        foreach (PositionEntity entity in entities) {
            PositionEntityWrapper wrapper = new PositionEntityWrapper(entity);
            _entities.Add(wrapper);
        }

        _sorter.RestoreSorting(sortingWasEnabled);
    }

    /// <summary>
    /// Each entity goes through Remove, so its instrument's cache entry is dropped as well.
    /// </summary>
    public void RemoveRange(IEnumerable<PositionEntity> entities)
    {
        foreach (PositionEntity entity in entities) {
            Remove(entity);
        }
    }

    /// <summary>
    /// Pairs a position with its computed figures: index 0 of each array is the current value, and
    /// indexes 1 to 3 follow _earningsPerformanceDates.
    /// </summary>
    private class PositionEntityWrapper
    {
        public PositionEntity Position;
        public decimal?[] Earnings = new decimal?[4];
        public decimal?[] Performance = new decimal?[4];

        public PositionEntityWrapper(PositionEntity position)
        {
            this.Position = position;
        }
    }
}
