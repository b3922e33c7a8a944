using Newtonsoft.Json.Linq;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using ZaldeTia.API.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZaldeTia.UI.Widget.Graph
{
    /// <summary>
    /// Provides a data to show in graph in a LineSeries.
    /// </summary>
    public class LineSeriesProvider : IGraphSeriesProvider
    {
        public IReadOnlyCollection<Series> Series => _seriesList.AsReadOnly();
        public IReadOnlyCollection<Annotation> Annotations => _annotations.AsReadOnly();
        /// <summary>
        /// The extremes default to the widest range when there are no points, and are reset on
        /// every LoadData.
        /// </summary>
        public double MinimumValue { get; protected set; } = double.MinValue;
        public double MaximumValue { get; protected set; } = double.MaxValue;

        protected GraphRange Range { get; private set; }
        protected GraphInterval Interval { get; private set; }
        protected readonly List<Series> _seriesList = new();
        protected readonly List<Annotation> _annotations = new();

        private readonly LineSeries _series;
        private readonly IGraphValueSource _valueSource;

        public LineSeriesProvider(SeriesProviderParamaters parameters)
        {
            _valueSource = parameters.ValueSource;
            Interval = parameters.Interval;
            Range = parameters.Range;

            // Deserialize the configuration of the series.
            var config = (JObject.Parse(parameters.SeriesEntity.ConfigJson)).ToObject<LineSeriesConfig>() ??
                throw new ArgumentException("Configuration of the series can not be parsed correctly.");

            // Initialize the OxyPlot series to the specification.
            var series = new LineSeries
            {
                CanTrackerInterpolatePoints = false,
                MarkerSize = 2,
                MarkerType = MarkerType.Square,
                Title = parameters.Name,
                TrackerFormatString = Interval == GraphInterval.MINUTE || parameters.OverrideIntervalInTracker
                    ? "{0}\nDate: {Date}\nValue: {Close:0.00}"
                    : "{0}\nDate: {Date}\nOpen: {Open:0.00}\nLow: {Low:0.00}\nHigh: {High:0.00}\nClose: {Close:0.00}",
                Color = OxyColor.FromRgb(config.ColorR, config.ColorG, config.ColorB),
                LineStyle = config.LineStyle,
                StrokeThickness = config.Thickness,
            };
            // Kept so LoadData can reset the ItemsSource; _seriesList is what gets exposed.
            _series = series;
            _seriesList.Add(_series);
        }

        public virtual void ChangeRange(GraphRange range)
        {
            Range = range;
            _valueSource.ChangeRange(range);
            LoadData();
        }

        /// <summary>
        /// Gets the graph data and builds the OxyPlot series from it.
        /// </summary>
        public virtual void LoadData()
        {
            var dataPoints = _valueSource.LoadData();

            // If the series will not contain any points, an empty list needs be to set as a data source instead of a null.
            var xyList = new List<IDataPointProvider>();
            // Assigned before the points are filled in, so the series sees the list even when the
            // loop adds none.
            _series.ItemsSource = xyList;

            // If there is no data, set the minimum and maximum values to default and leave the series empty.
            if (!dataPoints.Any())
            {
                MinimumValue = double.MinValue;
                MaximumValue = double.MaxValue;
                return;
            }

            // Initialize the minimum and maximum value after checking there is data.
            MinimumValue = double.MaxValue;
            // Start inverted so the first Close sets both extremes.
            MaximumValue = double.MinValue;
            foreach (GraphDataPoint dataPoint in dataPoints)
            {
                // Check if the value is minimum or maximum value.
                if (MinimumValue > dataPoint.Close) MinimumValue = dataPoint.Close;
                if (MaximumValue < dataPoint.Close) MaximumValue = dataPoint.Close;

                // Get the data point in the specified form to use in the series.
                xyList.Add(GetDataPoint(dataPoint));
            }
        }

        /// <summary>
        /// Passes data change argument to used source and returns result of that.
        /// </summary>
        public virtual bool IsUpdateDataNeeded(DataChangedEventArgs e)
        {
            return _valueSource.IsUpdateDataNeeded(e);
        }

        /// <summary>
        /// Reloads the value source and data.
        /// </summary>
        public virtual void ReloadData()
        {
            _valueSource.ReloadData();
            LoadData();
        }

        /// <summary>
        /// Returns a data point created from a graph data point in a form specific to the type of series.
        /// </summary>
        /// <param name="dataPoint">Original graph data point.</param>
        /// <returns>An OxyPlot data point to use in series.</returns>
        protected virtual IDataPointProvider GetDataPoint(GraphDataPoint dataPoint)
        {
            // The tooltip date string uses the provider's interval, which may differ from the
            // value source's interval.
            return new IntervalDataPoint(dataPoint, Interval);
        }

        protected class IntervalDataPoint : IDataPointProvider
        {
            /// <summary>
            /// Referenced by name as {Date} in the tracker format strings.
            /// </summary>
            public string Date { get; } // Interval date/time string
            public double X { get; }
            public double Low { get; }
            public double High { get; }
            public double Open { get; }
            public double Close { get; }

            public DataPoint GetDataPoint() => new(X, Close);

            public IntervalDataPoint(GraphDataPoint dataPoint, GraphInterval interval)
            {
                // OxyPlot needs the date converted to a double for the date-time axis.
                X = DateTimeAxis.ToDouble(dataPoint.DateTime);
                Low = dataPoint.Low;
                High = dataPoint.High;
                Open = dataPoint.Open;
                Close = dataPoint.Close;
                Date = GraphIntervalUtils.DateTimeToString(dataPoint.DateTime, interval);
            }
        }
    }

    /// <summary>
    /// Provides a data to show in graph in a LineSeries with markers.
    /// </summary>
    public class LineWithMarkersSeriesProvider : LineSeriesProvider
    {
        // PointAnnotation for marking earnings: minus sign
        private static readonly ScreenPoint[] s_minusOutline = { new(-1, 0), new(1, 0) };
        // Number of transaction info to add to tooltip.
        private static readonly int s_transactionInfoLimit = 5;

        private readonly GraphDataSource<TransactionEntity> _transactionsSource;
        private readonly OxyColor _markerColor;
        private readonly string _trackerFormatString;

        private readonly Dictionary<DateTime, List<TransactionEntity>> _transactions = new();

        public LineWithMarkersSeriesProvider(SeriesProviderParamaters parameters) : base(parameters)
        {
            // MARKERS series need transactions, so a null source fails here.
            if (parameters.TransactionSource is null) throw new ArgumentNullException(nameof(parameters.TransactionSource));
            _transactionsSource = parameters.TransactionSource;

            // Deserialize the configuration of the series.
            var config = (JObject.Parse(parameters.SeriesEntity.ConfigJson)).ToObject<LineWithMarkersSeriesConfig>() ??
                throw new ArgumentException("Configuration of the series can not be parsed correctly.");

            _markerColor = OxyColor.FromRgb(config.MarkerColorR, config.MarkerColorG, config.MarkerColorB);
            _trackerFormatString = Interval == GraphInterval.MINUTE || parameters.OverrideIntervalInTracker
                ? "{0}\nDate: {Date}\nValue: {Close:0.00}{MarkerInfo}"
                : "{0}\nDate: {Date}\nOpen: {Open:0.00}\nLow: {Low:0.00}\nHigh: {High:0.00}\nClose: {Close:0.00}{MarkerInfo}";
        }

        /// <summary>
        /// Gets the graph data and builds the OxyPlot series from it.
        /// </summary>
        public override void LoadData()
        {
            // Annotations are rebuilt from scratch on each load, so old markers do not build up.
            _annotations.Clear();

            // Process the transactions to more suitable form.
            var data = _transactionsSource.LoadData();
            // Groups transactions by interval start so that GetDataPoint can match them to a
            // point's DateTime. This only works when the value points use the same rounding.
            foreach (var item in data)
            {
                DateTime trxDateTime = GraphIntervalUtils.DateTimeToIntervalDateTime(item.DateTime, Interval);
                List<TransactionEntity>? list;
                if (!_transactions.TryGetValue(trxDateTime, out list))
                {
                    list = new List<TransactionEntity>();
                    _transactions[trxDateTime] = list;
                }
                // Several transactions in one interval share one marker.
                list.Add(item.Value);
            }

            // Load the data for LineSeries.
            base.LoadData();
            // The lookup is needed only while base.LoadData calls GetDataPoint; clearing it keeps
            // the next load from mixing in stale transactions.
            _transactions.Clear();

            // Change the tracker format to dispaly transactions if there isany in some point.
            foreach (var item in _seriesList)
            {
                // Set after loading because the base constructor set a format without
                // {MarkerInfo}.
                item.TrackerFormatString = _trackerFormatString;
            }
        }

        public override void ChangeRange(GraphRange range)
        {
            // The transactions must get the new range before base.ChangeRange reloads, because the
            // reload reads them.
            _transactionsSource.ChangeRange(range);
            base.ChangeRange(range);
        }

        /// <summary>
        /// Passes data change argument to used source and returns result of that.
        /// </summary>
        public override bool IsUpdateDataNeeded(DataChangedEventArgs e)
        {
            return base.IsUpdateDataNeeded(e) || _transactionsSource.IsUpdateDataNeeded(e);
        }

        /// <summary>
        /// Reloads the value source(s) and data.
        /// </summary>
        public override void ReloadData()
        {
            // Reloaded before base.ReloadData, which triggers LoadData and reads the transactions.
            _transactionsSource.ReloadData();
            base.ReloadData();
        }

        /// <summary>
        /// Returns a data point created from a graph data point in a form specific to the type of series.
        /// </summary>
        /// <param name="dataPoint">Original graph data point.</param>
        /// <returns>An OxyPlot data point to use in series.</returns>
        protected sealed override IDataPointProvider GetDataPoint(GraphDataPoint dataPoint)
        {
            // Check if there are any data on transactions at this time and check whether
            // new annotation need to be added or whether need to update the tooltip.
            if (_transactions.TryGetValue(dataPoint.DateTime, out var transactions) && transactions != null)
            {
                // Check whether there are both buying and selling transactions at the point.
                bool hasBuy = false;
                // A zero-amount transaction counts as neither, so it gets MarkerType.None.
                bool hasSell = false;
                foreach (var item in transactions)
                {
                    hasBuy |= item.Amount > 0;
                    hasSell |= item.Amount < 0;
                    // Both kinds found, so the remaining transactions cannot change the shape.
                    if (hasBuy && hasSell) break;
                }

                // Determine which marker to use and add a point annotation using the marker.
                _annotations.Add(new PointAnnotation
                {
                    X = DateTimeAxis.ToDouble(dataPoint.DateTime),
                    Y = dataPoint.Close,
                    Shape = GetMarkerShape(hasBuy, hasSell),
                    Size = 6,
                    StrokeThickness = 3,
                    CustomOutline = s_minusOutline,
                    Stroke = _markerColor
                });
            }

            // transactions is null when nothing matched, which leaves MarkerInfo empty.
            return new IntervalMarkedDataPoint(dataPoint, Interval, transactions);
        }

        private static MarkerType GetMarkerShape(bool hasBuy, bool hasSell)
        {
            if (!hasBuy && !hasSell) return MarkerType.None;
            else if (hasBuy && !hasSell) return MarkerType.Plus;
            // Selling only is marked by the custom minus sign outline.
            else if (!hasBuy && hasSell) return MarkerType.Custom;

            // Both buying and selling at the point.
            return MarkerType.Circle;
        }

        private class IntervalMarkedDataPoint : IntervalDataPoint
        {
            /// <summary>
            /// Referenced as {MarkerInfo} in the tracker format; empty means the tooltip gets no
            /// extra lines.
            /// </summary>
            public string MarkerInfo { get; } = string.Empty; // Transaction info

            public IntervalMarkedDataPoint(GraphDataPoint dataPoint, GraphInterval interval, List<TransactionEntity>? transactions)
                : base(dataPoint, interval)
            {
                if (transactions == null || transactions.Count == 0) return;

                var sb = new StringBuilder();
                sb.AppendLine("\nTransactions:");
                // Lists at most s_transactionInfoLimit lines, e.g. 7 transactions show 5 lines
                // then "and 2 more...".
                for (int i = 0; i < transactions.Count && i < s_transactionInfoLimit; i++)
                {
                    // Add individual transaction info line.
                    var item = transactions[i];
                    sb.AppendLine($"  {item.Amount} for {item.Price} {item.Position.Instrument.Currency.ShortName}");
                }

                if (transactions.Count > s_transactionInfoLimit)
                {
                    // Add info line about any more transactions.
                    sb.Append($"and {transactions.Count - s_transactionInfoLimit} more...");
                }

                MarkerInfo = sb.ToString();
            }
        }
    }
}
