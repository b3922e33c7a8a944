using Newtonsoft.Json.Linq;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;

namespace ZaldeTia.UI.Widget.Graph
{
    /// <summary>
    /// Initializes graph series provider for a certain graph entity type.
    /// </summary>
    abstract class GraphInitializer
    {
        /// <summary>
        /// Graph being initialized; its range, interval and config JSON feed every series provider
        /// built here.
        /// </summary>
        protected readonly GraphEntity _graphEntity;

        /// <summary>
        /// Builds one provider per usable series and writes the axis unit and name through the ref
        /// parameters. Series whose entity or currency cannot be found are skipped, so the result
        /// may be shorter than the input or empty.
        /// </summary>
        public abstract List<IGraphSeriesProvider> Initialize(IEnumerable<GraphSeriesEntity> graphSeries,
            GraphRange range, ref string valuesUnit, ref string valuesName);

        public GraphInitializer(GraphEntity graphEntity)
        {
            _graphEntity = graphEntity;
        }

        /// <summary>
        /// Returns the currency values of the entity are expressed in, or null when the entity does
        /// not exist. A position uses its portfolio's currency; a missing position falls back to
        /// NEW_ENTITY_ID, which is then looked up as a portfolio. Other entity types throw.
        /// </summary>
        protected static CurrencyEntity? GetCurrencyEntity(EntityType type, EntityId id)
        {
            return type switch
            {
                EntityType.INSTRUMENT => EntityUtils.GetInstrument(id)?.Currency,
                EntityType.CURRENCY => EntityUtils.GetReferenceCurrency(),
                EntityType.POSITION => GetCurrencyEntity(EntityType.PORTFOLIO, EntityUtils.GetPosition(id)?.Portfolio.Id ?? Entity.NEW_ENTITY_ID),
                EntityType.PORTFOLIO => EntityUtils.GetPortfolio(id)?.Currency,
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// Only positions and portfolios have transactions; any other entity type throws, so
        /// earnings and performance graphs cannot hold instruments or currencies.
        /// </summary>
        protected static GraphDataSource<TransactionEntity> GetTransactionEntityDataSource(EntityType type, EntityId id, GraphRange range)
        {
            return type switch
            {
                EntityType.POSITION => new PositionTransactionsDataSource((long)id, range),
                EntityType.PORTFOLIO => new PortfolioTransactionsDataSource((long)id, range),
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// The provider's range is rebuilt from the graph entity's stored end and length, not taken
        /// from the range passed to Initialize.
        /// </summary>
        protected IGraphSeriesProvider GetSeriesProvider(GraphSeriesEntity graphSeries,
            GraphInterval interval,
            IGraphValueSource valueSource,
            GraphDataSource<TransactionEntity>? transactionSource,
            string title,
            bool overrideTrackerInterval)
        {
            // overrideTrackerInterval makes the tooltip show a single value instead of open, low,
            // high and close.
            var parameters = new SeriesProviderParamaters(valueSource, transactionSource,
                graphSeries, interval, new GraphRange(_graphEntity.RangeEnd, _graphEntity.RangeLength),
                title, overrideTrackerInterval);

            // Select a series provider depending of the given graph series entity.
            return graphSeries.Type switch
            {
                GraphSeriesType.LINE => new LineSeriesProvider(parameters),
                GraphSeriesType.LINE_MARKERS => new LineWithMarkersSeriesProvider(parameters),
                _ => throw new NotImplementedException()
            };
        }
    }

    /// <summary>
    /// Initializes graph series in a price graph. 
    /// </summary>
    class PriceGraphInitializer : GraphInitializer
    {
        public PriceGraphInitializer(GraphEntity graphEntity) : base(graphEntity) { }

        public override List<IGraphSeriesProvider> Initialize(IEnumerable<GraphSeriesEntity> graphSeries,
            GraphRange range,
            ref string valuesUnit,
            ref string valuesName)
        {
            // Set before parsing, so the name is already changed even if parsing or the currency
            // lookup throws.
            valuesName = "Value";

            // Load the graph configuration and currency.
            var config = (JObject.Parse(_graphEntity.ConfigJson)).ToObject<PriceGraphConfig>() ??
                throw new ApplicationException("Parsing of graph configuration failed");
            // NEW_ENTITY_ID in the config means no currency was chosen, so the reference currency
            // is used.
            var currency = config.CurrencyId != (long)Entity.NEW_ENTITY_ID ?
                EntityUtils.GetCurrency(config.CurrencyId) : EntityUtils.GetReferenceCurrency();
            if (currency == null) throw new InvalidOperationException("Currency of the graph does not exist.");

            // Every series is converted into this currency, so one unit applies to the whole axis.
            valuesUnit = currency.ShortName;

            // Iterate all series and create providers.
            var result = new List<IGraphSeriesProvider>();
            foreach (var series in graphSeries)
            {
                // Load the currency of the entity.
                CurrencyEntity? entityCurrency = GetCurrencyEntity(series.EntityType, series.EntityId);
                // Entity no longer exists; its series is left out rather than failing the whole
                // graph.
                if (entityCurrency == null) continue;

                // Define the value source according to the entity type.
                IGraphValueSource valueSource = new PriceValueSource(
                    GetEntityPriceDataSource(series.EntityType, (long)series.EntityId, range), 
                    entityCurrency, currency, range, _graphEntity.Interval);

                // Get short name of the entity and create the series provider.
                var name = EntityUtils.GetEntityShortName(series.EntityType, series.EntityId);
                // Price graphs pass no transaction source, so a MARKERS series here would throw in
                // LineWithMarkersSeriesProvider.
                result.Add(GetSeriesProvider(series, _graphEntity.Interval, valueSource, null, name, false));
            }

            return result;
        }

        /// <summary>
        /// Price data exists only for instruments and currencies; positions and portfolios throw
        /// here.
        /// </summary>
        private static GraphDataSource<decimal> GetEntityPriceDataSource(EntityType type, long id, GraphRange range)
        {
            return type switch
            {
                EntityType.INSTRUMENT => new InstrumentValueDataSource(id, range),
                EntityType.CURRENCY => new CurrencyValueDataSource(id, range),
                _ => throw new NotImplementedException()
            };
        }
    }

    /// <summary>
    /// Initializes a graph series for the earnings type graph.
    /// </summary>
    class EarningsGraphInitializer : GraphInitializer
    {
        public EarningsGraphInitializer(GraphEntity graphEntity) : base(graphEntity) { }

        public override List<IGraphSeriesProvider> Initialize(IEnumerable<GraphSeriesEntity> graphSeries,
            GraphRange range,
            ref string valuesUnit,
            ref string valuesName)
        {
            // Load the graph configuration and currency.
            var config = (JObject.Parse(_graphEntity.ConfigJson)).ToObject<EarningsGraphConfig>() ??
                throw new ApplicationException("Parsing of graph configuration failed");
            // NEW_ENTITY_ID in the config means no currency was chosen, so the reference currency
            // is used.
            var currency = config.CurrencyId != (long)Entity.NEW_ENTITY_ID ?
                EntityUtils.GetCurrency(config.CurrencyId) : EntityUtils.GetReferenceCurrency();

            valuesName = "Earnings";
            // Unlike the price graph, valuesName is set before this check, and the currency is
            // loaded before it.
            if (currency == null) throw new InvalidOperationException("Currency of the graph does not exist.");
            valuesUnit = currency.ShortName;

            // Iterate all series and create series providers.
            var result = new List<IGraphSeriesProvider>();
            foreach (var series in graphSeries)
            {
                // Load the currency of the entity.
                CurrencyEntity? entityCurrency = GetCurrencyEntity(series.EntityType, series.EntityId);
                // Entity no longer exists; its series is left out.
                if (entityCurrency == null) continue;

                // First check if earnings can be calculated in given graph interval.
                // It is not possible when interval is more fine than transaction timestamps.
                GraphInterval pointInterval = _graphEntity.Interval.GetInMinutes() <= GraphInterval.DAY.GetInMinutes() 
                    ? GraphInterval.DAY : _graphEntity.Interval;

                // For earnings all historical daily values need to be included.
                GraphDataSource<TransactionEntity> allTransactionsSource = GetTransactionEntityDataSource(
                    series.EntityType, series.EntityId, new GraphRange(DateTime.MinValue, null));

                // Switch on whether to display values for intervals or total for point.
                IGraphValueSource valueSource = new EarningsValueSource(
                        allTransactionsSource, entityCurrency, currency, range, pointInterval);
                // Wrapping turns cumulative totals into per-interval values, so the tracker shows
                // one value (see the override flag below).
                if (config.IntervalDiff) valueSource = new IntervalValueSource(valueSource);

                // Get short name of the entity and create the series provider.
                var name = EntityUtils.GetEntityShortName(series.EntityType, series.EntityId);

                // Load the transactions shown within the graph range.
                var shownTransactionSource = GetTransactionEntityDataSource(
                    series.EntityType, series.EntityId, range);

                // The single-value tracker is forced when interval differences are shown or the
                // interval was widened to a day, since open, low, high and close would then mean
                // little.
                result.Add(GetSeriesProvider(series, pointInterval, valueSource,
                    shownTransactionSource, name, 
                    config.IntervalDiff || pointInterval != _graphEntity.Interval));
            }

            // May be empty when no series has an existing entity.
            return result;
        }
    }

    /// <summary>
    /// Initializes a graph series for the performance type graph.
    /// </summary>
    class PerformanceGraphInitializer : GraphInitializer
    {
        public PerformanceGraphInitializer(GraphEntity graphEntity) : base(graphEntity) { }

        public override List<IGraphSeriesProvider> Initialize(IEnumerable<GraphSeriesEntity> graphSeries,
            GraphRange range,
            ref string valuesUnit,
            ref string valuesName)
        {
            // Load the graph configuration.
            var config = (JObject.Parse(_graphEntity.ConfigJson)).ToObject<PerformanceGraphConfig>() ??
                throw new ApplicationException("Parsing of graph configuration failed");

            // Performance is a percentage, so no currency lookup is needed and valuesUnit ignores
            // any configured currency.
            valuesName = "Performance";
            valuesUnit = "%";

            // Iterate all series and create series providers.
            var result = new List<IGraphSeriesProvider>();
            foreach (var series in graphSeries)
            {
                // Load the currency of the entity.
                CurrencyEntity? entityCurrency = GetCurrencyEntity(series.EntityType, series.EntityId);
                // Entity no longer exists; its series is left out.
                if (entityCurrency == null) continue;

                // First check if performance can be calculated in given graph interval.
                // It is not possible when interval is more fine than transaction timestamps.
                GraphInterval pointInterval = _graphEntity.Interval.GetInMinutes() <= GraphInterval.DAY.GetInMinutes() 
                    ? GraphInterval.DAY : _graphEntity.Interval;

                // For performance all historical daily values need to be included.
                GraphDataSource<TransactionEntity> allTransactionsSource = GetTransactionEntityDataSource(
                    series.EntityType, series.EntityId, new GraphRange(DateTime.MinValue, null));

                // Switch on whether to display values for intervals or total for point.
                IGraphValueSource valueSource = new PerformanceValueSource(
                        allTransactionsSource, series.EntityType, entityCurrency, range, pointInterval);
                // As in the earnings graph, the value source and the provider below both get
                // pointInterval, which may be widened to a day.
                if (config.IntervalDiff) valueSource = new IntervalValueSource(valueSource);

                // Get short name of the entity and create the series provider.
                var name = EntityUtils.GetEntityShortName(series.EntityType, series.EntityId);

                // Load the transactions shown within the graph range.
                var shownTransactionSource = GetTransactionEntityDataSource(
                    series.EntityType, series.EntityId, range);

                // For intervals below a day, points are grouped by day in both the provider and the
                // value source.
                result.Add(GetSeriesProvider(series, pointInterval, valueSource, 
                    shownTransactionSource, name,
                    config.IntervalDiff || pointInterval != _graphEntity.Interval));
            }

            return result;
        }
    }
}
