namespace ZaldeTia.UI.Widget.Graph;

using ZaldeTia.API.Entity;
using ZaldeTia.Data.Logic;
using ZaldeTia.Data.ValueProvider;

// Evaluates performance value source data.
public class PerformanceValueSource : IGraphValueSource {

    // Stored parameters.
    private readonly GraphDataSource<TransactionEntity> _dataSource;
    private readonly EntityType _entityType;
    private readonly CurrencyEntity _currency;
    private readonly GraphInterval _interval;

    // State variables.
    private GraphRange _range;
    private List<GraphDataPoint>? _dataPoints = null;

    // Value providers for getting historical data.
    private InstrumentCachedValueProvider? instrumentValueProvider;
    private CurrencyCachedValueProvider? currencyValueProvider;

    public PerformanceValueSource(GraphDataSource<TransactionEntity> dataSource, EntityType entityType,
                                  CurrencyEntity portfolioCurrency, GraphRange range, GraphInterval interval) {
        _dataSource = dataSource;
        _entityType = entityType;
        _currency = portfolioCurrency;
        _range = range;
        _interval = interval;
    }

    // Loads graph data from the data source.
    public IEnumerable<GraphDataPoint> LoadData() {
        // The computed list is cached until ChangeRange or ReloadData clears it.
        if (_dataPoints == null) _dataPoints = LoadDataInternal();
        return _dataPoints;
    }

    // Loads data internally into a data point list.
    private List<GraphDataPoint> LoadDataInternal() {
        IEnumerable<GraphDataPair<TransactionEntity>> transactions = _dataSource.LoadData();
        List<GraphDataPoint> result = new List<GraphDataPoint>();

        // Dates.
        DateTime start = _range.Start;
        DateTime end = _range.End;
        DateTime date = GraphIntervalUtils.DateTimeToIntervalDateTime(start.Date, _interval);

        // Store entities processed as well as transactions related to them.
        HashSet<PositionEntity> positions = new HashSet<PositionEntity>();
        List<TransactionEntity> currentTransactions = new List<TransactionEntity>();

        // The data point that is currently being processed.
        GraphDataPoint? currentDataPoint = null;

        // What was the initial performance for initializing simple interests evaluation.
        double initialPerformance = double.MinValue;

        // Preload historical value data for transactions within the range.
        instrumentValueProvider = new InstrumentCachedValueProvider();
        currencyValueProvider = new CurrencyCachedValueProvider();

        // Currency history is needed only for portfolios. A single position's performance is
        // computed in its instrument's own currency.
        if (_entityType == EntityType.PORTFOLIO) {
            currencyValueProvider.PreloadData(_currency, start, end);
        }

        var transactionEnumerator = transactions.GetEnumerator();
        TransactionEntity? transaction = null;

        do {
            while (transaction == null || transaction.Date <= date) {
                if (transaction != null) {
                    currentTransactions.Add(transaction);
                    // The set keeps each position once, however many transactions it has.
                    positions.Add(transaction.Position!);

                    // In case there is no previous data loaded, preload a new value interval.
                    if (!instrumentValueProvider!.IsPreloaded(transaction!.Position!.Instrument!)) {
                        // Each instrument's history is loaded once for the whole range, on its
                        // first transaction.
                        instrumentValueProvider.PreloadData(transaction!.Position!.Instrument!, start, end);
                    }

                    if (_entityType == EntityType.PORTFOLIO && !currencyValueProvider!.IsPreloaded(transaction!.Position!.Instrument!.Currency!)) {
                        currencyValueProvider.PreloadData(transaction!.Position!.Instrument!.Currency!, start, end);
                    }
                }
                // Move to the next transaction.
                if (!transactionEnumerator.MoveNext()) {
                    transaction = null;
                    break;
                }

                transaction = transactionEnumerator.Current.Value;
            }

            // Calculate the performance.
            double performance = 0;

            // Until the first transaction is reached, performance stays 0.
            if (currentTransactions.Count != 0) {
                if (_entityType == EntityType.POSITION) {
                    // For POSITION, every transaction is assumed to belong to one position, so the
                    // first entry in the set stands for it.
                    var singlePosition = positions.First();
                    performance = (double)PerformanceCalculator.CalculatePositionPerformance(
                        singlePosition, instrumentValueProvider.GetValueForDate(singlePosition.Instrument!, date), currentTransactions, date);
                } else {
                    performance = (double)PerformanceCalculator.CalculatePortfolioPerformance(
                        positions, currentTransactions, _currency!, date, instrumentValueProvider, currencyValueProvider);
                }
            }

            // If this is the first time, set the initial performance value.
            if (initialPerformance == double.MinValue) initialPerformance = performance;
            // The first computed value becomes the baseline through the double.MinValue sentinel,
            // so the series starts at 0. Example: a first day of 0.05 and a later 0.12 plot as 0
            // and 0.07.
            performance -= initialPerformance;

            // Add a new graph data point for the current date.
            IGraphValueSource.UpdateIntervalDataPoint(ref currentDataPoint, result, performance, date, _interval);
            date = date.AddDays(1);
        } while (date <= end);
        return result;
    }

    // Changes the selected time range for the data series.
    public void ChangeRange(GraphRange range) {
        _range = range;
        // The cache must be cleared first, or LoadData would return the points for the old range.
        _dataPoints = null;
        LoadData();
    }

    // Determines if data update is needed for this data source given certain data.
    public bool IsUpdateDataNeeded(DataChangedEventArgs e) {
        var iHistory = e.GetChangedEntities<InstrumentHistoryEntity>().Where(
            ih => _range.Contains(ih.Date)
        );
        var iHistoryEntities = iHistory.Select(ih => ih.Instrument!).Distinct();

        var cHistory = e.GetChangedEntities<CurrencyHistoryEntity>().Where(
            ch => _range.Contains(ch.Date)
        );
        var cHistoryEntities = cHistory.Select(ch => ch.Currency!).Distinct();

        // Before the first load the providers are null and their checks yield false.
        return _dataSource.IsUpdateDataNeeded(e)
                 || e.GetChangedEntities<CurrencyHistoryEntity>().Any(c => c.Currency == _currency
                                    && _range.Contains(c.Date))
                 || iHistoryEntities.Any(i => instrumentValueProvider?.IsPreloaded(i) ?? false)
                 || cHistoryEntities.Any(c => currencyValueProvider?.IsPreloaded(c) ?? false);
    }

    // Reloads data for this data source.
    public void ReloadData() {
        _dataPoints = null;
        _dataSource.ReloadData();
        LoadData();
    }
}
