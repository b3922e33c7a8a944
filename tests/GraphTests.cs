/*
 * Exercises graph features end to end against the test data manager. The helpers save fresh
 * records through the editable entities: a currency of value 1, a local-time market, and an
 * instrument with history at noon of days relative to today. They also save a portfolio position
 * with its transactions, and a graph whose series are numbered from 1 in argument order. Each test
 * then drives screens, widgets or the update queue inside OnUi and checks either the plotted Y
 * values or what the data manager holds afterwards.
 */
using System.Reflection;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xunit;
using static Tests.TestApp;
using ZaldeTia;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Screen;
using ZaldeTia.UI.Component;
using ZaldeTia.UI.Updater;
using ZaldeTia.UI.Widget;
using ZaldeTia.UI.Widget.Graph;
using EntityUtils = ZaldeTia.Data.EntityUtils;

namespace Tests
{
    /// <summary>
    /// Graph jobs: quick graphs from the row actions, the view's range buttons,
    /// the editor's reorder and save, and the graph delete cascade, on one UI thread with a message loop.
    /// </summary>
    public class GraphTests
    {
        private static readonly IDataManager s_dm = TestApp.DataManager;

        /// <summary>
        /// AddHours(12) puts every point at noon, inside its calendar day, so Day(-12).Date is
        /// midnight of that day; e.g. Day(-2) is two days ago at 12:00.
        /// </summary>
        private static DateTime Day(int days) => DateTime.Today.AddDays(days).AddHours(12);

        /// <summary>
        /// An empty history leaves the instrument with no prices at all, which the editor tests
        /// rely on since they need only the ids.
        /// </summary>
        private static (CurrencyEntity, InstrumentEntity) NewInstrument(params (int day, decimal price)[] history)
        {
            // With value 1, a conversion without a date between two such currencies gives price *
            // 1 / 1, so the price is unchanged.
            var currency = CurrencyEntity.CreateNew().AsEditable().SetName(Unique("C")).SetShortName(Unique("C")).SetValue(1);
            currency.Save(s_dm);
            // The local time zone makes ConvertToLocalTimeZone convert from Local to Local, so
            // market times match the stored noon times.
            var market = MarketEntity.CreateNew().AsEditable().SetName(Unique("M")).SetTimeZone(TimeZoneInfo.Local);
            market.Save(s_dm);
            var instrument = InstrumentEntity.CreateNew().AsEditable().SetName(Unique("I")).SetShortName(Unique("I")).SetMarket(market.BaseEntity).SetCurrency(currency.BaseEntity);
            instrument.Save(s_dm);
            foreach (var (day, price) in history)
                InstrumentHistoryEntity.CreateNew().AsEditable().SetInstrument(instrument.BaseEntity).SetDate(Day(day)).SetValue(price).SetSourceType(HistorySource.MANUAL).Save(s_dm);
            return (currency.BaseEntity, instrument.BaseEntity);
        }

        /// <summary>Runs a row action and returns the points of each series of the graph view it opens.</summary>
        private static List<DataPoint>[] ShowQuickGraph<T>(RowContextMenuAction<T> action, T item, string? rangeButton = null)
        {
            // Filled inside the UI callback; the returned array is only valid if OnUi has run that
            // callback to its end.
            List<DataPoint>[] points = null!;
            OnUi(async () =>
            {
                action.Execute(item!);
                // The row action opens its graph view in a new window, taken here as the last form
                // WindowManager lists.
                var view = (GraphViewScreen)WindowManager.Instance.Forms.Last().CurrentScreen!;
                var widget = F<GraphWidget>(view, "_graphWidget");
                // The range buttons' panel being enabled is used as the sign that the graph has
                // finished loading.
                await Until(() => F<Control>(widget, "flowLayoutPanelRangeControls").Enabled);
                if (rangeButton != null)
                {
                    F<Button>(widget, rangeButton).PerformClick();
                    // The delay lets the click's reload begin first, so the next wait does not
                    // pass on the panel still enabled from before the click.
                    await Task.Delay(200);
                    await Until(() => F<Control>(widget, "flowLayoutPanelRangeControls").Enabled);
                }
                // Single throws unless each provider has exactly one series; points are read
                // through IDataPointProvider in item order.
                points = F<List<IGraphSeriesProvider>>(widget, "_seriesProviders")
                    .Select(p => ((LineSeries)p.Series.Single()).ItemsSource.Cast<IDataPointProvider>().Select(d => d.GetDataPoint()).ToList()).ToArray();
            });
            return points;
        }

        /// <summary>
        /// Shorthand for a price graph whose PriceGraphConfig holds the currency's id.
        /// </summary>
        private static GraphEntity NewGraph(CurrencyEntity currency, params (EntityType type, EntityId id)[] series) =>
            NewGraph(GraphType.PRICE, new PriceGraphConfig { CurrencyId = (long)currency.Id }, series);

        private static GraphEntity NewGraph(GraphType graphType, object config, params (EntityType type, EntityId id)[] series)
        {
            // The config object becomes JSON through a Newtonsoft JObject; every test graph uses
            // daily intervals and a range length of 30.
            var graph = GraphEntity.CreateNew().AsEditable().SetName(Unique("G")).SetType(graphType).SetInterval(GraphInterval.DAY).SetRangeLength(30)
                .SetConfigJson(Newtonsoft.Json.Linq.JObject.FromObject(config).ToString());
            graph.Save(s_dm);
            // Numbers start at 1 and follow the argument order, which Series later sorts by.
            int number = 1;
            foreach (var (type, id) in series)
                GraphSeriesEntity.CreateNew().AsEditable().SetGraph(graph.BaseEntity).SetEntityType(type).SetEntityId(id).SetNumber(number++).Save(s_dm);
            return graph.BaseEntity;
        }

        /// <summary>
        /// Sorted by NUMBER ascending; -1 is passed as the count, and in the SQLite helper
        /// AddCountLimit a count of zero or less adds no LIMIT.
        /// </summary>
        private static List<GraphSeriesEntity> Series(GraphEntity graph) =>
            s_dm.GetGraphSeriesList(new GraphSeriesEntity.Filters { GraphId = graph.Id }, GraphSeriesEntity.OrderBy.NUMBER, EntityOrder.ASC, -1);

        /// <summary>
        /// The position's amount is the sum of its transaction amounts, and each transaction's
        /// portfolio price equals its price because both use the same currency.
        /// </summary>
        private static PositionEntity NewPosition(CurrencyEntity currency, InstrumentEntity instrument, params (int day, decimal amount, decimal price)[] transactions)
        {
            var portfolio = PortfolioEntity.CreateNew().AsEditable().SetName(Unique("P")).SetNote("").SetCurrency(currency);
            portfolio.Save(s_dm);
            var position = PositionEntity.CreateNew().AsEditable().SetPortfolio(portfolio.BaseEntity).SetInstrument(instrument).SetAmount(transactions.Sum(t => t.amount));
            position.Save(s_dm);
            foreach (var (day, amount, price) in transactions)
                TransactionEntity.CreateNew().AsEditable().SetPosition(position.BaseEntity).SetDate(Day(day)).SetAmount(amount).SetPrice(price).SetPriceInPortfolio(price).SetNote("").Save(s_dm);
            return position.BaseEntity;
        }

        [Fact]
        public void PositionEarningsGraphAppliesTransactionsInDateOrder()
        {
            var (currency, instrument) = NewInstrument((-25, 100m), (-15, 120m));
            var position = NewPosition(currency, instrument, (-20, 10m, 100m), (-10, 5m, 110m));

            // Index 0 is the earnings series of the single position.
            var points = ShowQuickGraph(ContextMenuActionUtils.ShowEarningsGraphPositionAction, position)[0];

            // Twelve days back only the first purchase counts: 10 x 120 - 10 x 100.
            Assert.Equal(200, points.Single(p => p.X == DateTimeAxis.ToDouble(Day(-12).Date)).Y);
        }

        [Fact]
        public void InstrumentPriceGraphAndItsWeekRange()
        {
            var (_, instrument) = NewInstrument((-20, 100m), (-10, 105m), (-2, 110m));

            // With no range button the 30-day range holds all three prices; button1W keeps only
            // the last week, where the day -2 value of 110 is the only one (-10 is outside).
            Assert.Equal(new double[] { 100, 105, 110 }, ShowQuickGraph(ContextMenuActionUtils.ShowGraphInstrumentAction, instrument)[0].Select(p => p.Y));
            Assert.Equal(new double[] { 110 }, ShowQuickGraph(ContextMenuActionUtils.ShowGraphInstrumentAction, instrument, "button1W")[0].Select(p => p.Y));
        }

        /// <summary>
        /// A saved per-interval earnings graph, refreshed after a price change, equals the same graph
        /// opened afresh.
        /// </summary>
        [Fact]
        public void PerIntervalEarningsRefreshedAfterAPriceChangeEqualAFreshGraph()
        {
            // Prices 100, 104, 110 on days -6, -4, -2 and a single purchase of 10 units at 100 on
            // day -6, graphed for the whole portfolio with IntervalDiff set.
            var (currency, instrument) = NewInstrument((-6, 100m), (-4, 104m), (-2, 110m));
            var portfolio = NewPosition(currency, instrument, (-6, 10m, 100m)).Portfolio;
            var graph = NewGraph(GraphType.EARNINGS, new EarningsGraphConfig { CurrencyId = (long)currency.Id, IntervalDiff = true }, (EntityType.PORTFOLIO, portfolio.Id));
            OnUi(async () =>
            {
                async Task<GraphWidget> Open()
                {
                    // The widget is built from a JSON config naming only the graph id, then hosted
                    // in a shown form before it loads.
                    var widget = (GraphWidget)WidgetTypes.GRAPH.CreateWidget(Newtonsoft.Json.Linq.JObject.FromObject(new { GraphId = (long)graph.Id }).ToString());
                    new Form { Controls = { widget } }.Show();
                    await widget.LoadDataAsync();
                    return widget;
                }
                List<double> Values(GraphWidget widget) => F<List<IGraphSeriesProvider>>(widget, "_seriesProviders").Single().Series.OfType<LineSeries>().First()
                    .ItemsSource.Cast<IDataPointProvider>().Select(d => d.GetDataPoint().Y).ToList();

                var shown = await Open();
                var before = Values(shown);
                // Date descending with a count of 1 gives the newest row, the day -2 value of 110,
                // which is then raised to 115.
                var newest = s_dm.GetInstrumentHistoryList(new InstrumentHistoryEntity.Filters { InstrumentId = instrument.Id }, InstrumentHistoryEntity.OrderBy.DATE, EntityOrder.DESC, 1)[0];
                newest.AsEditable().SetValue(115m).Save(s_dm);
                // Saving is followed by an explicit change notification, which the open widget has
                // to react to without being reopened.
                EntityUtils.NotifyDataChange(s_dm, newest, DataChangeType.MODIFICATION);
                // A change in the shown values marks that the refresh has been applied.
                await Until(() => !Values(shown).SequenceEqual(before));
                var fresh = await Open();
                // The refreshed widget must equal one loaded from scratch, so a refresh yields the
                // same per-interval values as a full load.
                Assert.Equal(Values(fresh), Values(shown));
                shown.FindForm()!.Close();
                fresh.FindForm()!.Close();
            });
        }

        /// <summary>Opens the graph's editor in a new window and waits for it to load.</summary>
        private static async Task<(FormBase, GraphEditorScreen)> OpenEditor(GraphEntity graph)
        {
            // Empty bounds take the main-window constructor's branch: default size, centred on the
            // screen, status strip shown.
            var form = new FormBase(Rectangle.Empty, false);
            form.Show();
            var editor = new GraphEditorScreen(graph);
            // SwitchScreen is async void, so loading is not awaited here and the next line polls
            // for its end instead.
            form.SwitchScreen(editor);
            // An enabled save-and-close button and a present type settings panel are taken
            // together as the end of loading.
            await Until(() => F<Button>(editor, "buttonSaveClose").Enabled && F<object>(editor, "_typeSettings") != null);
            return (form, editor);
        }

        [Fact]
        public void EditorMovesStoredSeriesUpAndSavesWithoutAskingAgain()
        {
            var (currency, instrument) = NewInstrument();
            var graph = NewGraph(currency, (EntityType.INSTRUMENT, instrument.Id), (EntityType.CURRENCY, currency.Id));
            OnUi(async () =>
            {
                var (form, editor) = await OpenEditor(graph);
                await Task.Delay(300);
                // Selects the second row, the currency series, before moving it up.
                F<MultiLevelDataGridView>(editor, "multiLevelDataGridViewSeries").SelectedIndices = new[] { 1 };
                F<Button>(editor, "buttonUp").PerformClick();
                await Task.Delay(300);
                Assert.Equal(EntityType.CURRENCY, F<GraphSeriesDataGridFiller>(editor, "_dataGridFiller").GetSourceEntity(0)!.EntityType);
                F<Button>(editor, "buttonSaveClose").PerformClick();
                // Save-and-close leaves the form with no screen; CloseForm then sets
                // _closeConfirmed, so OnFormClosing does not ask any screen again.
                await Until(() => form.CurrentScreen == null);
                form.CloseForm();
            });
            // The stored numbers now put the currency before the instrument, so the reorder
            // reached the database.
            Assert.Equal(new[] { EntityType.CURRENCY, EntityType.INSTRUMENT }, Series(graph).Select(s => s.EntityType).ToArray());
        }

        /// <summary>
        /// Declining the settings-loss question of a type switch keeps the series, and Cancel with
        /// an empty days field asks before closing.
        /// </summary>
        [Fact]
        public void EditorKeepsSeriesOfADeclinedTypeSwitchAndAsksBeforeClosingWithNoDays()
        {
            var (currency, instrument) = NewInstrument();
            // This second instrument is only needed for its currency, which becomes a selectable
            // alternative in the editor.
            var (otherCurrency, _) = NewInstrument();
            var graph = NewGraph(currency, (EntityType.INSTRUMENT, instrument.Id));
            OnUi(async () =>
            {
                var (form, editor) = await OpenEditor(graph);
                var currencies = F<ComboBox>(F<IGraphSettingsControl>(editor, "_typeSettings").UserControl, "comboBoxCurrency");
                // The currency list fills asynchronously, so the new currency is selected only
                // once it is listed.
                await Until(() => currencies.Items.Contains(otherCurrency));
                currencies.SelectedItem = otherCurrency;

                // Yes to removing the series, then No to losing the changed currency.
                var answers = new Queue<DialogResult>(new[] { DialogResult.Yes, DialogResult.No });
                // Each message box is answered once; the timer polls every 50 ms because a modal
                // box blocks the awaiting code, and boxes are matched by their type name.
                var answered = new HashSet<Form>();
                using var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (_, _) =>
                {
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && !answered.Contains(f));
                    if (box == null || answers.Count == 0) return;
                    answered.Add(box);
                    // Setting DialogResult on a modal form closes it with that answer.
                    box.DialogResult = answers.Dequeue();
                };
                timer.Start();
                var types = F<ComboBox>(editor, "comboBoxType");
                // Selecting by the enum's integer value treats the combo's items as being in
                // GraphType order.
                types.SelectedIndex = (int)GraphType.EARNINGS;
                await Until(() => answers.Count == 0);
                await Task.Delay(300);
                // The declined second question restores PRICE and keeps the single series.
                Assert.Equal((int)GraphType.PRICE, types.SelectedIndex);
                Assert.Equal(1, F<GraphSeriesDataGridFiller>(editor, "_dataGridFiller").RowCount);

                currencies.SelectedItem = currency;
                F<TextBox>(editor, "textBoxNumberOfDays").Text = "";
                // With the currency back but the days field empty, Cancel has to ask about unsaved
                // changes; answering No discards them.
                Assert.Equal("Do you want to save unsaved changes?", await ShellTests.Answer(DialogResult.No, async () => F<Button>(editor, "buttonCancel").PerformClick()));
                await Until(() => form.CurrentScreen == null);
                form.CloseForm();
            });
            // Neither the declined switch nor the discarded cancel changed the stored series.
            Assert.Single(Series(graph));
        }

        /// <summary>
        /// A loop still awaiting an update when the queue was cleared leaves once that update ends,
        /// so the requests after the clear are handled one at a time by the new loop.
        /// </summary>
        [Fact]
        public void UpdateQueueClearedDuringAnUpdateRunsLaterRequestsOneAtATime()
        {
            OnUi(async () =>
            {
                using var control = new Control();
                // Reading Handle forces the control's window handle to be created before the queue
                // uses the control.
                _ = control.Handle;
                var gates = new List<TaskCompletionSource<bool>>();
                var handled = new List<DataChangedEventArgs>();
                // Every handler call waits on its own gate, so the test decides when each update
                // ends.
                var queue = new DataUpdateQueue(control, async e =>
                {
                    var gate = new TaskCompletionSource<bool>();
                    gates.Add(gate);
                    await gate.Task;
                    handled.Add(e);
                });
                var (first, second, third) = (new DataChangedEventArgs(), new DataChangedEventArgs(), new DataChangedEventArgs());
                queue.Process(first);
                await Until(() => gates.Count == 1);
                // Cleared while the first update is still waiting at gates[0].
                queue.Clear();
                queue.Process(second);
                // The second request starts right away in a new loop, since the old loop is still
                // blocked.
                await Until(() => gates.Count == 2);
                queue.Process(third);
                // Releasing the first update must not start the third: the old loop leaves, and
                // the new loop is still busy with the second, so the count stays at 2.
                gates[0].SetResult(true);
                await Task.Delay(200);
                Assert.Equal(2, gates.Count);
                gates[1].SetResult(true);
                // The third begins only after the second has ended.
                await Until(() => gates.Count == 3);
                gates[2].SetResult(true);
                await Until(() => handled.Count == 3);
                // All three are handled in request order, the first included despite the clear.
                Assert.Equal(new[] { first, second, third }, handled);
            });
        }

        [Fact]
        public void DeleteGraphRemovesItsSeries()
        {
            var (currency, _) = NewInstrument();
            var graph = NewGraph(currency, (EntityType.CURRENCY, currency.Id));
            // The delete runs on the UI thread with fresh change arguments; afterwards neither the
            // graph nor any of its series can be found.
            OnUi(() => EntityUtils.DeleteGraphAsync(graph, new DataChangedEventArgs()));
            Assert.Empty(s_dm.GetGraphList(new GraphEntity.Filters { Id = graph.Id }));
            Assert.Empty(Series(graph));
        }
    }
}
