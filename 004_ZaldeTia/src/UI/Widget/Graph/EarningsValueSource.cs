namespace ZaldeTia.UI.Widget.Graph;

using ZaldeTia.API.Entity;
using ZaldeTia.Data.ValueProvider;

// Evaluates earnings value source data.
public class EarningsValueSource : IGraphValueSource {

    // Stored parameters.
    private readonly GraphDataSource<TransactionEntity> _dataSource;
    private readonly CurrencyEntity _portfolioCurrency;
    private readonly CurrencyEntity _targetCurrency;
    private readonly GraphInterval _interval;
    
    // State variables.
    private GraphRange _range;
    private List<GraphDataPoint>? _dataPoints = null;

    // Value providers for getting historical data.
    private InstrumentCachedValueProvider? instrumentValueProvider;
    private CurrencyCachedValueProvider? currencyValueProvider;

    public EarningsValueSource(GraphDataSource<TransactionEntity> dataSource, CurrencyEntity portfolioCurrency, 
                                CurrencyEntity targetCurrency, GraphRange range, GraphInterval interval) {
        _dataSource = dataSource;
        _portfolioCurrency = portfolioCurrency;
        _targetCurrency = targetCurrency;
        _range = range;
        _interval = interval;
    }

    // Loads graph data from the data source.
    public IEnumerable<GraphDataPoint> LoadData() {
        // The computed list is cached until ChangeRange or ReloadData clears it, so repeated calls
        // never recompute.
        if (_dataPoints == null) _dataPoints = LoadDataInternal();
        return _dataPoints;
    }

    // Loads data internally into a data point list.
    private List<GraphDataPoint> LoadDataInternal() {
        IEnumerable<GraphDataPair<TransactionEntity>> transactions = _dataSource.LoadData();
        List<GraphDataPoint> result = new List<GraphDataPoint>();

        // The set of opened positions and their respective amount at a given point in time.
        Dictionary<InstrumentEntity, decimal> activePositions = new Dictionary<InstrumentEntity, decimal>();

        // The range from when to when will the data be evaluated.
        DateTime start = _range.Start;
        DateTime end = _range.End;

        // Preload historical value data for transactions within the range.
        instrumentValueProvider = new InstrumentCachedValueProvider();
        currencyValueProvider = new CurrencyCachedValueProvider();
        // Both currencies are preloaded up front because every transaction price and every daily
        // value is converted between them.
        currencyValueProvider.PreloadData(_portfolioCurrency, start, end);
        currencyValueProvider.PreloadData(_targetCurrency, start, end);

        // Stores the amount invested at a given date.
        decimal amountInvested = 0;

        // Date iteration variable.
        DateTime date = GraphIntervalUtils.DateTimeToIntervalDateTime(start.Date, _interval);

        // The data point that is currently being processed.
        GraphDataPoint? currentDataPoint = null;

        // The enumerator is advanced lazily. `transaction` holds the first transaction not yet
        // applied, so transactions must arrive sorted by date for each day to take exactly those
        // dated on or before it.
        var transactionEnumerator = transactions.GetEnumerator();
        TransactionEntity? transaction = null;

        // A do-while always emits at least one point, even when the range start lies after its
        // end.
        do {
            // Get all transactions for the current date and store them in `activePositions`.
            while (transaction == null || transaction.Date <= date) {
                if (transaction != null) {
                    // Invested amount is the cost basis in the target currency, converted at the
                    // transaction date. Negative amounts (sells) reduce it. Example: buy 10 at 5
                    // gives 50; if the price later reaches 7, value is 70 and earning is 20.
                    amountInvested += Utils.ConvertToCurrency(transaction.PricePortfolio, _portfolioCurrency, _targetCurrency, transaction.Date, null)
                                      * transaction.Amount;
                    // Positions are keyed by instrument, so several positions in the same
                    // instrument are summed into one amount.
                    var amountBefore = activePositions.GetValueOrDefault(transaction!.Position!.Instrument!, 0);
                    activePositions[transaction!.Position!.Instrument!] = amountBefore + transaction.Amount;

                    // In case there is no previous data loaded, preload a new value interval.
                    if (!instrumentValueProvider!.IsPreloaded(transaction!.Position!.Instrument!)) {
                        // Each instrument's history is loaded once for the whole range, on its
                        // first transaction.
                        instrumentValueProvider.PreloadData(transaction!.Position!.Instrument!, start, end);
                    }

                    if (!currencyValueProvider!.IsPreloaded(transaction!.Position!.Instrument!.Currency!)) {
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

            // Calculate the present value of the portfolio.
            decimal currentTotalValue = 0;

            // Instruments whose amount returns to zero stay in the dictionary and simply
            // contribute zero.
            foreach (InstrumentEntity instrument in activePositions.Keys) {
                currentTotalValue += Utils.ConvertToCurrency(instrumentValueProvider!.GetValueForDate(instrument, date),
                                        instrument.Currency!, _targetCurrency, date, currencyValueProvider)
                                    * activePositions[instrument];
            }

            // Add a new graph data point for the current date.
            double earning = (double)(currentTotalValue - amountInvested);
            // Daily values are folded into the point for the current interval, so one point can
            // cover several days.
            IGraphValueSource.UpdateIntervalDataPoint(ref currentDataPoint, result, earning, date, _interval);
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

        // Before the first load the providers are null and their checks yield false. Afterwards,
        // any changed history for an instrument or currency that was preloaded triggers an update.
        return _dataSource.IsUpdateDataNeeded(e)
                 || e.GetChangedEntities<CurrencyHistoryEntity>().Any(c => (c.Currency == _portfolioCurrency || c.Currency == _targetCurrency)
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
