/*
 * Shows a stored graph as an OxyPlot chart inside a user control. The widget is built either from
 * a JSON config holding a graph id or directly from a graph entity, optionally with its series,
 * and LoadDataAsync must run before anything is drawn. That method fetches whatever entities are
 * missing under a read lock, picks an initializer by graph type, and lets it create series
 * providers that load their own data. InitializeModel merges the providers' series, annotations
 * and value bounds into a fresh plot model with a date axis and a value axis. Range buttons and
 * application data-change events (passed through a DataUpdateQueue) later make the providers
 * reload, after which the model is rebuilt.
 */
using Newtonsoft.Json.Linq;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;
using ZaldeTia.UI.Widget.Graph;
using System.ComponentModel;

namespace ZaldeTia.UI.Widget
{
    [ToolboxItem(false)]
    public partial class GraphWidget : UserControl, IWidget
    {
        public UserControl UserControl => this;

        public WidgetType Type => WidgetTypes.GRAPH;

        /// <summary>
        /// Only the config-string constructor replaces this value, so widgets built from an entity
        /// keep "{}".
        /// </summary>
        public string ConfigJson { get; private set; } = "{}";

        /// <summary>
        /// Defaults to a graph id of 0 and is read only when no graph entity was supplied before
        /// loading.
        /// </summary>
        private readonly Config _config;
        private GraphEntity? _graphEntity;
        /// <summary>
        /// Null means the series are fetched on the next load; UpdateData resets it to force a
        /// refetch.
        /// </summary>
        private IReadOnlyCollection<GraphSeriesEntity>? _graphLines;
        /// <summary>
        /// Set from the entity on every load and replaced by the range buttons, so a chosen range
        /// is lost when the graph reloads.
        /// </summary>
        private GraphRange _range;
        private readonly DataUpdateQueue _dataUpdateQueue;

        /// <summary>
        /// Filled by the graph initializer; the name and unit below are written through ref
        /// parameters during the same call.
        /// </summary>
        private List<IGraphSeriesProvider> _seriesProviders = new();
        private string _valuesName = string.Empty;
        private string _valuesUnit = string.Empty;

        /// <summary>
        /// Shared setup for every public constructor; the queue is given this control and
        /// UpdateData as the handler for change events it processes.
        /// </summary>
        private GraphWidget()
        {
            InitializeComponent();
            _config = new Config();
            _graphEntity = null;
            _graphLines = null;
            _dataUpdateQueue = new DataUpdateQueue(this, UpdateData);
        }

        /// <summary>
        /// JObject.Parse throws on malformed JSON, and a null result from ToObject becomes an
        /// ArgumentException.
        /// </summary>
        public GraphWidget(string config) : this()
        {
            if (config is null) throw new ArgumentNullException(nameof(config));

            ConfigJson = config;

            _config = JObject.Parse(ConfigJson).ToObject<Config>() ?? throw new ArgumentException("Argument config can not be parsed correctly.");
        }


        public GraphWidget(GraphEntity graph) : this()
        {
            if (graph is null) throw new ArgumentNullException(nameof(graph));

            _graphEntity = graph;
        }

        /// <summary>
        /// The series collection is not null-checked; passing null just makes LoadDataAsync fetch
        /// the series itself.
        /// </summary>
        public GraphWidget(GraphEntity graph, IReadOnlyCollection<GraphSeriesEntity> lines) : this()
        {
            if (graph is null) throw new ArgumentNullException(nameof(graph));

            _graphEntity = graph;
            _graphLines = lines;
        }

        internal class Config
        {
            public long GraphId { get; set; }
        }

        /// <summary>
        /// Work runs inside LoadingDialog.ShowLoading, and any exception is captured there and
        /// shown only after the dialog closes. On failure the range panel stays disabled and no
        /// model is set.
        /// </summary>
        public async Task LoadDataAsync()
        {
            flowLayoutPanelRangeControls.Enabled = false;

            Exception? exception = null;

            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    Utils.ExecuteInLock(LockType.READ, () =>
                    {
                        if (_graphEntity == null)
                        {
                            IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
                            GraphEntity.Filters filters = new();
                            filters.Id = _config.GraphId;

                            // Filters by the configured id and takes the first match; an empty
                            // result is reported as an error through the catch below.
                            IList<GraphEntity> graphs = dataManager.GetGraphList(filters, GraphEntity.OrderBy.NAME, EntityOrder.ASC, -1);

                            if (graphs.Count == 0)
                            {
                                throw new InvalidOperationException("Graph was not found in database.");
                            }

                            _graphEntity = graphs[0];
                        }

                        if (_graphLines == null) _graphLines = IZaldeTiaApp.Instance.DataManager.GetGraphSeriesList(new() { GraphId = _graphEntity.Id }, GraphSeriesEntity.OrderBy.NUMBER, EntityOrder.ASC, -1);
                    });

                    _range = new(_graphEntity.RangeEnd, _graphEntity.RangeLength);

                    GraphInitializer initializer = GetGraphInitializer(_graphEntity.Type);

                    _seriesProviders = initializer.Initialize(_graphLines, _range, ref _valuesUnit, ref _valuesName);

                    foreach (IGraphSeriesProvider provider in _seriesProviders)
                    {
                        provider.LoadData();
                    }
                }
                catch (Exception err)
                {
                    exception = err;
                }
            }, "Loading the graph");

            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred while loading the data: " + exception.Message);
                return;
            }

            // Removing before adding keeps exactly one subscription, since this method runs again
            // whenever UpdateData sees the graph change.
            IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
            IZaldeTiaApp.Instance.DataChanged += App_DataChanged;

            PlotModel model = InitializeModel(_seriesProviders, _valuesName, _valuesUnit);

            // Passing true asks OxyPlot to refresh the series data as well as the layout.
            plotView!.Model = model;
            ((IPlotModel)model).Update(true);

            plotView.Controller = InitializePlotController();

            flowLayoutPanelRangeControls.Enabled = true;

            // Buttons appear only for graphs without a fixed end date; nothing here hides them
            // again.
            if (!_graphEntity.RangeEnd.HasValue) flowLayoutPanelRangeControls.Visible = true;
        }

        /// <summary>
        /// UnbindAll drops OxyPlot's default gestures, leaving only left-drag panning, hover
        /// tracking and wheel zoom.
        /// </summary>
        private static IPlotController InitializePlotController()
        {
            PlotController oxyController = new();
            oxyController.UnbindAll();
            oxyController.BindMouseDown(OxyMouseButton.Left, PlotCommands.PanAt);
            oxyController.BindMouseEnter(PlotCommands.HoverPointsOnlyTrack);
            oxyController.BindMouseWheel(PlotCommands.ZoomWheel);

            return oxyController;
        }

        /// <summary>
        /// DateTimeAxis values are in days, so a major step of 1/24 is one hour and the minimum
        /// range is two hours. Example: a range spanning one hour is under 2/24, so the buffer is
        /// 4/24 and each absolute limit moves out by four hours.
        /// </summary>
        private static Axis InitializeDateTimeAxis(DateTime minimumDate, DateTime maximumDate)
        {
            EnhancedDateTimeAxis axis = new()
            {
                Title = "Date",
                Position = AxisPosition.Bottom,
                MinimumDataMargin = 20,
                MaximumDataMargin = 20,
                MinimumMajorStep = 1.0 / 24
            };

            axis.MinimumRange = axis.MinimumMajorStep * 2;

            // minimum range defined between min and max

            double minDoubleDate = DateTimeAxis.ToDouble(minimumDate);
            double maxDoubleDate = DateTimeAxis.ToDouble(maximumDate);

            double buffer = ((maxDoubleDate - minDoubleDate) < axis.MinimumRange) ? axis.MinimumRange * 2 : 0;

            axis.AbsoluteMinimum = minDoubleDate - buffer;
            axis.AbsoluteMaximum = maxDoubleDate + buffer;

            return axis;
        }

        /// <summary>
        /// Same widening as the date axis: the minimum range is 0.2, and a narrower spread adds 0.4
        /// on each side. Example: min and max both 5 give absolute limits 4.6 and 5.4. With the
        /// sentinel bounds the difference overflows to infinity, so no buffer is added.
        /// </summary>
        private static Axis InitializeValueAxis(double minimumValue, double maximumValue, string title, string unit)
        {
            LinearAxis axis = new()
            {
                Title = title,
                Unit = unit,
                Position = AxisPosition.Left,
                MinimumDataMargin = 20,
                MaximumDataMargin = 20,
                MinimumMajorStep = 0.1
            };

            axis.MinimumRange = axis.MinimumMajorStep * 2;

            // minimum range defined between min and max

            double buffer = ((maximumValue - minimumValue) < axis.MinimumRange) ? axis.MinimumRange * 2 : 0;

            axis.AbsoluteMinimum = minimumValue - buffer;
            axis.AbsoluteMaximum = maximumValue + buffer;

            return axis;
        }

        private static Legend InitializeLegend()
        {
            return new Legend
            {
                AllowUseFullExtent = true,
                LegendPosition = LegendPosition.BottomCenter,
                LegendPlacement = LegendPlacement.Outside,
                LegendOrientation = LegendOrientation.Horizontal,
                ShowInvisibleSeries = false
            };
        }

        /// <summary>
        /// Builds a new model on every call and attaches the providers' existing series and
        /// annotation objects to it.
        /// </summary>
        private PlotModel InitializeModel(IEnumerable<IGraphSeriesProvider> seriesProviders, string valuesName, string valuesUnit)
        {
            PlotModel newModel = new();

            double minValue = double.MaxValue;
            double maxValue = double.MinValue;

            foreach (IGraphSeriesProvider provider in seriesProviders)
            {
                // series

                foreach (Series series in provider.Series)
                {
                    newModel.Series.Add(series);
                }

                // annotations

                foreach (Annotation annotation in provider.Annotations)
                {
                    newModel.Annotations.Add(annotation);
                }

                // overall minimum/maximum

                if (minValue > provider.MinimumValue && provider.MinimumValue != double.MinValue) minValue = provider.MinimumValue;
                if (maxValue < provider.MaximumValue && provider.MaximumValue != double.MaxValue) maxValue = provider.MaximumValue;
            }

            // When no provider gave a bound, the untouched sentinels are swapped to the opposite
            // extremes so the value axis is left unbounded.
            if (minValue == double.MaxValue) minValue = double.MinValue;
            if (maxValue == double.MinValue) maxValue = double.MaxValue;

            // axises

            newModel.Axes.Add(InitializeDateTimeAxis(_range!.Start, _range.End));
            newModel.Axes.Add(InitializeValueAxis(minValue, maxValue, valuesName, valuesUnit));

            // legend

            newModel.Legends.Add(InitializeLegend());

            // finished model

            return newModel;
        }

        private void RefreshPlotView()
        {
            plotView.SuspendLayout();

            // Emptying the old model's collections first detaches the provider-owned series and
            // annotations, because OxyPlot does not let an element belong to two models.
            plotView.Model.Series.Clear();
            plotView.Model.Annotations.Clear();

            PlotModel newModel = InitializeModel(_seriesProviders, _valuesName, _valuesUnit);

            plotView!.Model = newModel;

            plotView.ResumeLayout();
        }

        /// <summary>
        /// Unknown types throw, which the catch in LoadDataAsync turns into an error message.
        /// </summary>
        private GraphInitializer GetGraphInitializer(GraphType graphType)
        {
            return graphType switch
            {
                GraphType.PRICE => new PriceGraphInitializer(_graphEntity!),
                GraphType.EARNINGS => new EarningsGraphInitializer(_graphEntity!),
                GraphType.PERFORMANCE => new PerformanceGraphInitializer(_graphEntity!),
                _ => throw new NotImplementedException(),
            };
        }

        /// <summary>
        /// Each button's Tag holds a day count, for example "7" on 1W, giving GraphRange(7). Events
        /// from non-buttons or with unparsable tags are ignored. Unlike LoadDataAsync, the panel is
        /// re-enabled even when the range change fails.
        /// </summary>
        private async void buttonChangeRange_Click(object? sender, EventArgs e)
        {
            if (sender is not Button button || button.Tag == null) return;

            if (!int.TryParse(button.Tag.ToString(), out int dayCount)) return;

            flowLayoutPanelRangeControls.Enabled = false;

            _range = new GraphRange(dayCount);

            Exception? exception = null;

            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    Utils.ExecuteInLock(LockType.READ, () =>
                    {
                        foreach (IGraphSeriesProvider provider in _seriesProviders)
                        {
                            provider.ChangeRange(_range);
                        }
                    });
                }
                catch (Exception err)
                {
                    exception = err;
                }
            }, "Loading the new range of the graph");

            flowLayoutPanelRangeControls.Enabled = true;

            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("Operation failed: " + exception.Message);
                return;
            }

            RefreshPlotView();
        }

        private void App_DataChanged(object? sender, DataChangedEventArgs e)
        {
            // Events raised by this widget itself, and events arriving before the control has a
            // window handle, are dropped.
            if (sender == this || !IsHandleCreated) return;

            _dataUpdateQueue.Process(e);
        }

        /// <summary>
        /// A change to this graph or to any of its series triggers a full reload with refetched
        /// series, and the queue is cleared because the reload already reflects pending events.
        /// Otherwise only providers that report needing it reload, and the plot is rebuilt only if
        /// at least one did.
        /// </summary>
        private async Task UpdateData(DataChangedEventArgs e)
        {
            if (e.GetChangedEntities<GraphEntity>().Any(g => g == _graphEntity) || e.GetChangedEntities<GraphSeriesEntity>().Any(gs => gs.Graph == _graphEntity))
            {
                _graphLines = null;
                await LoadDataAsync();
                _dataUpdateQueue.Clear();
                return;
            }

            List<IGraphSeriesProvider> providersWithUpdates = new();
            foreach (IGraphSeriesProvider provider in _seriesProviders)
            {
                if (provider.IsUpdateDataNeeded(e))
                {
                    providersWithUpdates.Add(provider);
                }
            }

            if (!providersWithUpdates.Any())
            {
                return;
            }

            await LoadingDialog.ShowLoading(() =>
            {
                foreach (IGraphSeriesProvider provider in providersWithUpdates)
                {
                    provider.ReloadData();
                }
            }, "Refreshing graph's data");

            RefreshPlotView();
        }

        /// <summary>
        /// Unsubscribing from the application-wide event stops it from calling into a disposed
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
                _dataUpdateQueue.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
