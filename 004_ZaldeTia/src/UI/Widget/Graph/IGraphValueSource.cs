using ZaldeTia.API.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZaldeTia.UI.Widget.Graph
{
    /// <summary>
    /// Interface containing methods used for getting and processing data to show in a graph.
    /// </summary>
    public interface IGraphValueSource
    {
        /// <summary>
        /// Loads data of a data types corresponding to value source.
        /// </summary>
        public IEnumerable<GraphDataPoint> LoadData();

        /// <summary>
        /// Implementations change the range and may reload the data right away.
        /// </summary>
        public void ChangeRange(GraphRange range);
        public bool IsUpdateDataNeeded(DataChangedEventArgs e);
        public void ReloadData();

        /// <summary>
        /// Updates a graph data point and updates or adds a graph data point if necessary.
        /// </summary>
        protected static void UpdateIntervalDataPoint(ref GraphDataPoint? currentPoint,
            List<GraphDataPoint> dataPoints, double value, DateTime dateTime, GraphInterval interval)
        {
            // Round the DateTime to beginning of the interval.
            DateTime intervalDateTime = GraphIntervalUtils.DateTimeToIntervalDateTime(dateTime, interval);

            // Create a new data point for a new interval.
            if (currentPoint == null || intervalDateTime != currentPoint.DateTime)
            {
                // Open, Low and High start at the first value in the interval; later values only
                // widen Low and High.
                currentPoint = new GraphDataPoint()
                {
                    DateTime = intervalDateTime,
                    Open = value,
                    Low = value,
                    High = value
                };
                dataPoints.Add(currentPoint);
            }

            if (currentPoint.Low > value) currentPoint.Low = value;
            if (currentPoint.High < value) currentPoint.High = value;
            // For example, values 5, 3, 8 in one hour give Open 5, Low 3, High 8, Close 8.
            currentPoint.Close = value; // Close should be the last value.
        }
    }

    /// <summary>
    /// Class for the data types to show in graph.
    /// </summary>
    public class GraphDataPoint
    {
        /// <summary>
        /// Public fields, so UpdateIntervalDataPoint can change the point in place after it has
        /// been added to the list.
        /// </summary>
        public DateTime DateTime = DateTime.MinValue;
        public double Low = 0.0;
        public double High = 0.0;
        public double Open = 0.0;
        public double Close = 0.0;
    }

    public class PriceValueSource : IGraphValueSource
    {
        private readonly GraphDataSource<decimal> _dataSource;
        private readonly CurrencyEntity _dataCurrency;
        private readonly CurrencyEntity _targetCurrency;
        private readonly GraphInterval _interval;
        private GraphRange _range;

        // Stores graph data points after they have been loaded.
        private List<GraphDataPoint>? _dataPoints = null;

        public PriceValueSource(GraphDataSource<decimal> dataSource, CurrencyEntity dataCurrency, 
            CurrencyEntity targetCurrency, GraphRange range, GraphInterval interval)
        {
            _dataSource = dataSource;
            _dataCurrency = dataCurrency;
            _targetCurrency = targetCurrency;
            _range = range;
            _interval = interval;
        }

        public IEnumerable<GraphDataPoint> LoadData()
        {
            // If data hasn't been loaded already, load and convert the data.
            if (_dataPoints == null) _dataPoints = LoadDataInternal();

            return _dataPoints;
        }

        private List<GraphDataPoint> LoadDataInternal()
        {
            // Load the data to show in the graph.
            var data = _dataSource.LoadData();

            // Initialize a list to contain final converted data points.
            var dataPoints = new List<GraphDataPoint>();

            // Check whether currency conversion is required.
            bool convert = _dataCurrency.Id != _targetCurrency.Id;

            // Variable to store currently generated data point.
            GraphDataPoint? currentPoint = null;

            foreach (var item in data)
            {
                // Convert the value to required currency if necessary.
                double value = (double)Math.Round(convert 
                    ? Utils.ConvertToCurrency(item.Value, _dataCurrency, _targetCurrency, item.DateTime, null) 
                    : item.Value, 2);

                // Get the interval datetime of the result timestamp.
                IGraphValueSource.UpdateIntervalDataPoint(ref currentPoint, dataPoints, 
                    value, item.DateTime, _interval);
            }

            return dataPoints;
        }

        public void ChangeRange(GraphRange range)
        {
            _range = range;
            _dataSource.ChangeRange(range);

            // Clear currently loaded data.
            _dataPoints = null;

            // Loads right away, so changing the range fetches data even before it is shown.
            LoadData();
        }

        /// <summary>
        /// Data souce is refreshed only when either source data or currency history is changed in the range.
        /// </summary>
        public bool IsUpdateDataNeeded(DataChangedEventArgs e)
        {
            // Check conditions may require currency not to be changed in range.
            return _dataSource.IsUpdateDataNeeded(e) || e.GetChangedEntities<CurrencyHistoryEntity>().
                Any(c => (c.Currency == _dataCurrency || c.Currency == _targetCurrency) && _range.Contains(c.Date));
        }
        /// <summary>
        /// Sets the cache to null before the source reloads, so the following LoadData rebuilds
        /// from fresh data.
        /// </summary>
        public void ReloadData()
        {
            // Clear currently loaded data.
            _dataPoints = null;

            _dataSource.ReloadData();
            LoadData();
        }
    }
}
