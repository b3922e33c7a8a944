/*
 * Drives the application's shell, list screens, dashboard, widgets and settings dialogs end to end
 * against the one shared test database. Each UI test hands its body to OnUi so it runs on the UI
 * thread, and waits on asynchronous loading with Until. The helpers walk the control tree to find
 * controls, press buttons once they are enabled, and answer message boxes through a polling timer.
 * Records are made through editable wrappers saved with the shared DataManager, and their names
 * get random suffixes so tests sharing the database can tell their own rows apart.
 */
using System.Reflection;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.TestApp;
using ZaldeTia;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Component.Widget;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Screen;
using ZaldeTia.UI.Widget;

namespace Tests
{
    /// <summary>
    /// The shell and the dashboard on the tests' database and UI thread.
    /// </summary>
    public class ShellTests
    {

        /// <summary>
        /// Lists every descendant lazily in pre-order, with each control before its own children,
        /// so it sees controls added after the call when enumerated later.
        /// </summary>
        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => All(c).Prepend(c));

        /// <summary>
        /// Returns the first control of type T in pre-order that matches, where a null predicate
        /// matches any; First throws when none is found, which fails the test.
        /// </summary>
        private static T Find<T>(Control parent, Func<T, bool>? match = null) where T : Control =>
            All(parent).OfType<T>().First(c => match?.Invoke(c) ?? true);

        /// <summary>
        /// Waits for the button to be enabled again after the loading dialog.
        /// </summary>
        private static async Task Click(Control parent, string text)
        {
            // The button is looked up once, so it must already exist; Until then polls about every
            // 50 ms for up to 200 tries before asserting.
            var button = Find<Button>(parent, b => b.Text == text);
            await Until(() => button.Enabled);
            // PerformClick ignores a button that can't be selected, which is why the wait above
            // comes first.
            button.PerformClick();
        }

        /// <summary>
        /// Runs the action, answers the message box it shows and returns the box's text.
        /// </summary>
        internal static async Task<string> Answer(DialogResult answer, Func<Task> action)
        {
            // Stays null until the timer sees a box, and Until below waits on that.
            string? text = null;
            // The timer ticks on the UI thread and keeps ticking inside the modal loop of a box
            // that the action shows and blocks on.
            using var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (_, _) =>
            {
                // The box form is found by its type name, and its text is read from a private
                // field by reflection.
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box == null) return;
                // Stops at the first box, so only one box per call is answered.
                timer.Stop();
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(box);
                // Setting DialogResult on the modal box closes it and makes it return this answer.
                box.DialogResult = answer;
            };
            // Started before the action, because a box shown synchronously inside the action would
            // block it until answered.
            timer.Start();
            await action();
            // Also covers a box that appears only after the action's task finishes; if no box ever
            // appears, the assertion in Until fails.
            await Until(() => text != null);
            return text!;
        }

        /// <summary>
        /// Hosts the screen in a FormBase with empty bounds; the form is returned so the test can
        /// check or dispose it.
        /// </summary>
        private static FormBase Show(IScreen screen)
        {
            var form = new FormBase(Rectangle.Empty, false);
            form.Show();
            form.SwitchScreen(screen);
            return form;
        }

        /// <summary>
        /// Hidden first, so no paint of its grids is still pending when it is disposed.
        /// </summary>
        private static async Task Gone(Control form)
        {
            form.Hide();
            // Lets the messages already queued for the hidden form run before it is disposed.
            await Task.Delay(100);
            form.Dispose();
        }

        /// <summary>
        /// The grid's inner DataGridView is its first child control; the cast throws if that ever
        /// changes.
        /// </summary>
        private static DataGridView View(Control screen) => (DataGridView)Find<MultiLevelDataGridView>(screen).Controls[0];

        /// <summary>
        /// Compares the text the cell displays, so counts are checked as strings such as "1".
        /// </summary>
        private static string Cell(DataGridView view, int row, int column) => (string)view.Rows[row].Cells[column].FormattedValue;

        /// <summary>
        /// First row whose first cell shows the name; it throws when the name isn't listed.
        /// </summary>
        private static int RowOf(DataGridView view, string name) =>
            Enumerable.Range(0, view.RowCount).First(r => Cell(view, r, 0) == name);

        /// <summary>
        /// Hides TestApp.Unique inside this class: the name, a space and the first six hex digits
        /// of a new GUID, e.g. "old 3fa85f".
        /// </summary>
        private static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N").Substring(0, 6);

        private static HolidayGroupEntity NewGroup(string name)
        {
            var group = HolidayGroupEntity.CreateNew().AsEditable().SetName(name).SetNote("");
            // BaseEntity is the process-wide instance for this id, which later tests compare with
            // Assert.Same.
            group.Save(TestApp.DataManager);
            return group.BaseEntity;
        }

        private static HolidayEntity NewHoliday(HolidayGroupEntity group, int day)
        {
            // Dates fall in January 2024, so the day must be 1 to 31 or DateTime throws.
            var holiday = HolidayEntity.CreateNew().AsEditable().SetGroup(group).SetName(Unique("h")).SetDate(new DateTime(2024, 1, day));
            holiday.Save(TestApp.DataManager);
            return holiday.BaseEntity;
        }

        private static CurrencyEntity NewCurrency(string name)
        {
            // The currency's value is 2, with two history rates: 1 twenty days ago and 2 now. Each
            // date is moved a minute back so that both are already past when they are read.
            var currency = CurrencyEntity.CreateNew().AsEditable().SetName(name).SetShortName(name).SetValue(2m);
            currency.Save(TestApp.DataManager);
            foreach (var (days, value) in new[] { (20, 1m), (0, 2m) })
                CurrencyHistoryEntity.CreateNew().AsEditable().SetCurrency(currency.BaseEntity)
                    .SetDate(DateTime.Now.AddDays(-days).AddMinutes(-1)).SetValue(value).Save(TestApp.DataManager);
            return currency.BaseEntity;
        }

        private static WidgetEntity NewWidget()
        {
            // Uses the first dashboard listed and creates one only when none exists.
            var dashboard = TestApp.DataManager.GetDashboardList(null, default, default, 1).FirstOrDefault();
            if (dashboard == null)
            {
                dashboard = DashboardEntity.CreateNew();
                dashboard.AsEditable().Save(TestApp.DataManager);
            }
            // Finds the lowest Bottom among the dashboard's widgets, or 0 when there are none, and
            // places the new 4 by 4 widget there. With widgets ending at row 8, for example, it
            // takes rows 8 to 11, so it never overlaps them.
            int bottom = TestApp.DataManager.GetWidgetList(new WidgetEntity.Filters { DashboardId = dashboard.Id }, default, default, -1)
                .Select(w => w.Rectangle.Bottom).DefaultIfEmpty(0).Max();
            var widget = WidgetEntity.CreateNew().AsEditable().SetDashboard(dashboard).SetTitle(Unique("w"))
                .SetRectangle(new Rectangle(0, bottom, 4, 4)).SetTypeId("blank").SetConfigJson("{}");
            widget.Save(TestApp.DataManager);
            return widget.BaseEntity;
        }

        [Fact]
        public void DatabaseSettingsSaveTheFilePathAndRefuseAnEmptyOne()
        {
            // The plug-in whose configuration holds the database file path.
            IPlugin sqlite = PluginManager.Instance.GetPlugin(PluginType.DATABASE, "sqlite")!;
            string path = TestApp.DBPath + ".other";
            OnUi(async () =>
            {
                var dialog = new DatabaseSettingsDialog();
                var form = Show(dialog);
                var textBox = Find<TextBox>(dialog);
                // Whitespace-only text is refused like empty text.
                textBox.Text = " ";
                Assert.Equal("Database file can not be empty", await Answer(DialogResult.OK, () => Click(dialog, "Save")));
                textBox.Text = path;
                await Click(dialog, "Save");
                // A valid save closes the dialog and disposes its form.
                Assert.True(form.IsDisposed);
            });
            try
            {
                // Read back from the saved configuration after the UI part has finished.
                Assert.Equal(path, (string)TestApp.App.Configuration.GetPluginConfig(sqlite)!["DBPath"]!);
                Assert.Equal("sqlite", TestApp.App.Configuration.Data.SelectedDatabase);
            }
            finally
            {
                // Points the plug-in configuration back at the test database, even when an
                // assertion above fails.
                TestApp.App.Configuration.SavePluginConfig(sqlite, new JObject { ["DBPath"] = TestApp.DBPath });
            }
        }

        [Fact]
        public void SidebarSwitchesScreensOpensAWindowAndAsksBeforeLeavingUnsavedChanges()
        {
            OnUi(async () =>
            {
                // A form created through the window manager is registered in its Forms list, which
                // the window count below relies on.
                var form = (FormBase)WindowManager.Instance.CreateNewForm();
                // Shows the sidebar whose buttons are clicked by text below.
                form.Sidebar = true;
                await Click(form, "Holidays");
                await Until(() => form.CurrentScreen is HolidayGroupListScreen);

                int windows = WindowManager.Instance.Forms.Count();
                await Click(form, "Open new window");
                // The new window is the last one registered, and it is closed again at once.
                var second = WindowManager.Instance.Forms.Last();
                Assert.Equal(windows + 1, WindowManager.Instance.Forms.Count());
                second.CloseForm();

                // Kept so the list screen's control can be disposed at the end.
                var list = form.CurrentScreen!.UserControl;
                await Click(list, "New");
                // A new record's detail screen has a title ending in "new".
                await Until(() => form.ScreenTitle.EndsWith("new"));
                Find<TextBox>(form.CurrentScreen!.UserControl, t => t.Name == "textBoxName").Text = Unique("unsaved");
                // Cancel on the unsaved-changes question keeps the detail screen open.
                Assert.Equal("Do you want to save unsaved changes?", await Answer(DialogResult.Cancel, () => Click(form, "Graphs")));
                Assert.IsType<HolidayGroupDetailScreen>(form.CurrentScreen);
                // No discards the typed name and lets the switch go ahead.
                await Answer(DialogResult.No, () => Click(form, "Graphs"));
                await Until(() => form.CurrentScreen is GraphListScreen);
                // The window stays registered, so closing a later window never ends the application.
                form.SwitchScreen(null);
                form.Hide();
                list.Dispose();
            });
        }

        [Fact]
        public void ListScreenListsTheRecordsAndOpensTheSelectedOne()
        {
            var group = NewGroup(Unique("list"));
            OnUi(async () =>
            {
                var screen = new HolidayGroupListScreen();
                var form = Show(screen);
                var grid = Find<MultiLevelDataGridView>(screen);
                // A set DataGridFiller marks the grid as loaded; before that, it has no rows to
                // select.
                await Until(() => grid.DataGridFiller != null);
                grid.SelectedIndices = new[] { RowOf(View(screen), group.Name) };
                await Click(screen, "Detail");
                await Until(() => form.ScreenTitle.EndsWith(group.Name));
                // Same instance, not just equal, because entities keep one instance per id.
                Assert.Same(group, Assert.IsType<HolidayGroupDetailScreen>(form.CurrentScreen).DisplayedEntity);
                await Gone(form);
                screen.Dispose();
            });
        }

        [Fact]
        public void HeaderClickSortsColumnWidthIsKeptAndARowExpandsItsHolidays()
        {
            // The A, B and C prefixes fix the name order whatever the random suffixes are.
            var a = NewGroup(Unique("A sort"));
            var b = NewGroup(Unique("B sort"));
            var c = NewGroup(Unique("C sort"));
            NewHoliday(a, 1);
            OnUi(async () =>
            {
                var screen = new HolidayGroupListScreen();
                var form = Show(screen);
                var grid = Find<MultiLevelDataGridView>(screen);
                await Until(() => grid.DataGridFiller != null);
                var view = View(screen);
                Assert.True(RowOf(view, a.Name) < RowOf(view, b.Name));
                // Calls the grid's protected header-click handler by reflection for column 0, with
                // row -1 meaning the header, to act as a left click.
                typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)!
                    .Invoke(view, new object[] { new DataGridViewCellMouseEventArgs(0, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                // One header click reverses the starting order of the two rows.
                await Until(() => RowOf(view, a.Name) > RowOf(view, b.Name));

                view.Columns[0].Width = 123;
                // A width change is written to the table's configuration at once, under the
                // screen's "holiday-group-list" key.
                Assert.Equal(123, TestApp.App.Configuration.Data.Tables["holiday-group-list"].ColumnWidths[0]);

                // Grids opened on a lower row and then on a higher one still leave the row below both its own.
                int item = RowOf(view, a.Name);
                await grid.ToggleSubGridAsync(item - 1);
                await grid.ToggleSubGridAsync(RowOf(view, c.Name));
                // Returns the sub-grid that was opened; group a has exactly one holiday.
                var holidays = (MultiLevelDataGridView)await grid.ToggleSubGridAsync(item);
                Assert.Equal(1, holidays.DataGridFiller.RowCount);
                await Gone(form);
            });
        }

        [Fact]
        public void HolidaysSavedWithANewGroupAreCountedOnlyInThatGroup()
        {
            var old = NewGroup(Unique("old"));
            NewHoliday(old, 2);
            OnUi(async () =>
            {
                var screen = new HolidayGroupListScreen();
                var form = Show(screen);
                var grid = Find<MultiLevelDataGridView>(screen);
                await Until(() => grid.DataGridFiller != null);

                // As the group's detail screen reports saving a new group with one holiday.
                var group = NewGroup(Unique("new"));
                // Builds one change event that holds both additions, the group and then its
                // holiday.
                var args = new DataChangedEventArgs();
                args.AddChangedEntity(group, DataChangeType.ADDITION);
                args.AddChangedEntity(NewHoliday(group, 3), DataChangeType.ADDITION);
                ZaldeTia.Data.EntityUtils.NotifyDataChange(this, args);

                var view = View(screen);
                await Until(() => Enumerable.Range(0, view.RowCount).Any(r => Cell(view, r, 0) == group.Name));
                // The new row can appear before its count is filled in, so this gives the count
                // time to settle.
                await Task.Delay(300);
                // Column 1 shows the holiday count: the new group counts only its own holiday, and
                // the old group's count doesn't change.
                Assert.Equal("1", Cell(view, RowOf(view, group.Name), 1));
                Assert.Equal("1", Cell(view, RowOf(view, old.Name), 1));
                await Gone(form);
            });
        }

        [Fact]
        public void StartUpLoggerWritesErrorsToTheApplicationLog()
        {
            string message = Unique("logged");
            TestApp.App.Logger.Error(message);
            // FileShare.ReadWrite lets the file be read while the logger still has it open for
            // writing.
            using var log = new StreamReader(new FileStream(Path.Combine(AppContext.BaseDirectory, "application.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            Assert.Contains(message, log.ReadToEnd());
        }

        [Fact]
        public void DashboardLoadsItsWidgets()
        {
            var widget = NewWidget();
            OnUi(async () =>
            {
                var screen = new DashboardScreen();
                var form = Show(screen);
                // The dashboard loads its widgets asynchronously, so the test waits for a place
                // with this widget's title.
                await Until(() => All(screen).OfType<WidgetPlace>().Any(p => p.Title == widget.Title));
                // The "blank" type id set in NewWidget gives a BlankWidget.
                Assert.IsType<BlankWidget>(All(screen).OfType<WidgetPlace>().First(p => p.Title == widget.Title).Widget);
                await Gone(form);
            });
        }

        [Fact]
        public void NewWindowOpensAtTheRememberedBounds()
        {
            var bounds = new Rectangle(100, 80, 908, 627);
            OnUi(async () =>
            {
                var form = new FormBase(bounds, false);
                form.Show();
                // Gives the window time to reach its bounds before they are compared.
                await Task.Delay(200);
                Assert.Equal(bounds, form.DesktopBounds);
                await Gone(form);
            });
        }

        /// <summary>
        /// Calls the control's protected OnMouseDown, OnMouseMove or OnMouseUp by reflection, with
        /// the left button at the given point, so no real input is needed.
        /// </summary>
        private static void Mouse(Control control, string name, Point point) =>
            typeof(Control).GetMethod("OnMouse" + name, BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0) });

        [Fact]
        public void DraggedRectangleAddsAWidgetOverlapIsRefusedAndRemoveDeletesIt()
        {
            var first = NewWidget();
            IReadOnlyCollection<WidgetEntity> Widgets() => TestApp.DataManager.GetWidgetList(new WidgetEntity.Filters { DashboardId = first.Dashboard.Id }, default, default, -1);
            OnUi(async () =>
            {
                var screen = new DashboardScreen();
                var form = Show(screen);
                await Until(() => All(screen).OfType<WidgetPlace>().Any(p => p.Title == first.Title));
                var holder = Find<WidgetsHolder>(screen);
                // cell is the pixel width of one grid column and is also used as the row height.
                // row is one below the lowest widget's bottom, so the drag starts on an empty row.
                int count = Widgets().Count, cell = holder.Width / holder.ColumnCount, row = Widgets().Max(w => w.Rectangle.Bottom) + 1;
                // The two pixels put each point inside a cell rather than on its edge. For
                // example, with cell 50 and row 9, the drag runs from (102, 452) to (202, 502),
                // covering columns 2 to 4 and rows 9 to 10.
                var from = new Point(cell * 2 + 2, cell * row + 2);
                var to = new Point(cell * 4 + 2, cell * (row + 1) + 2);
                async Task Drag(Point end)
                {
                    // Create mode is entered again before every drag.
                    holder.EnterWidgetCreateMode();
                    Mouse(holder, "Down", from);
                    Mouse(holder, "Move", end);
                    Mouse(holder, "Up", end);
                    // Lets work posted by the mouse-up handler run before the caller continues.
                    await Task.Yield();
                }
                // Ending one cell left of the start gives no width: refused like a negative one.
                Assert.Equal("The size of the widget can not be negative.", await Answer(DialogResult.OK, () => Drag(new Point(from.X - cell, from.Y))));
                await Drag(to);
                await Until(() => Widgets().Count == count + 1);
                // Identified by its top row, since no other widget starts there.
                var added = Widgets().Single(w => w.Rectangle.Y == row);
                // Both end cells are included: three columns wide and two rows high.
                Assert.Equal(new Rectangle(2, row, 3, 2), added.Rectangle);

                // The same drag again covers the widget just added.
                Assert.Equal("Widgets can not overlap.", await Answer(DialogResult.OK, () => Drag(to)));
                var place = All(screen).OfType<WidgetPlace>().Single(p => p.Rectangle == added.Rectangle);
                // The Remove action's box is answered OK, and its text is not checked.
                await Answer(DialogResult.OK, async () => holder.WidgetActions.First(a => a.Title == "Remove").Action(place.Widget));
                await Until(() => Widgets().Count == count);
                await Gone(form);
            });
        }

        [Fact]
        public void WidgetSettingsMakeATableAndRefuseAGraphWithoutAGraph()
        {
            var widget = NewWidget();
            OnUi(async () =>
            {
                var dialog = new WidgetSettingsDialog(widget, _ => true);
                var form = Show(dialog);
                // The type combo box is found by its control name.
                var type = Find<ComboBox>(dialog, c => c.Name == "comboBoxType");
                type.SelectedItem = WidgetTypes.GRAPH;
                // Choosing the graph type without choosing a graph is refused on save.
                Assert.Equal("Graph has to be selected.", await Answer(DialogResult.OK, () => Click(dialog, "Save")));
                type.SelectedItem = WidgetTypes.TABLE;
                await Click(dialog, "Save");
                await Until(() => form.IsDisposed);
            });
            // Checked after the UI part: saving updates this same entity instance.
            Assert.Equal("table", widget.TypeId);
            // A table widget saved without further choices stores "instrument_list" as its table
            // type.
            Assert.Equal("instrument_list", (string)JObject.Parse(widget.ConfigJson)["TypeId"]!);
        }

        [Fact]
        public void DashboardSettingsSaveNameAndWidthAndRefuseAnEmptyName()
        {
            string name = Unique("board");
            OnUi(async () =>
            {
                var dialog = new DashboardSettingsDialog(DashboardEntity.CreateNew(), 1);
                var form = Show(dialog);
                var textBox = Find<TextBox>(dialog);
                textBox.Text = " ";
                Assert.Equal("Dashboard's name can not be empty!", await Answer(DialogResult.OK, () => Click(dialog, "Save")));
                textBox.Text = name;
                // The width is set to 12 columns.
                Find<NumericUpDown>(dialog).Value = 12;
                await Click(dialog, "Save");
                await Until(() => form.IsDisposed);
                // The grid narrows to the saved width at once, as the dashboard screen applies it.
                var holder = new WidgetsHolder { Dock = DockStyle.Fill };
                var host = new Form { ClientSize = new Size(600, 300) };
                host.Controls.Add(holder);
                host.Show();
                // Setting 50 columns first shows that the later change really narrows the grid.
                holder.ChangeColumnCount(50);
                holder.ChangeColumnCount(TestApp.DataManager.GetDashboardList().Single(d => d.Name == name).Width);
                var grid = F<TableLayoutPanel>(holder, "tableLayoutPanel");
                grid.PerformLayout();
                // Twelve columns fill the client width within a 12-pixel margin, which allows each
                // column to be rounded down by up to one pixel. For example, a 600-pixel width
                // gives 50 per column.
                Assert.InRange(grid.GetColumnWidths()[0] * 12, grid.ClientSize.Width - 12, grid.ClientSize.Width);
                await Gone(host);
            });
            // The width saved through the dialog is read back from the database.
            Assert.Equal(12, TestApp.DataManager.GetDashboardList().Single(d => d.Name == name).Width);
        }

        [Fact]
        public void TableWidgetShowsOneCurrencysHistory()
        {
            var currency = NewCurrency(Unique("T"));
            // The table shows one currency's detail, chosen by its id.
            var config = new JObject { ["TypeId"] = "currency_detail", ["EntityId"] = new JObject { ["Id"] = (long)currency.Id } };
            OnUi(async () =>
            {
                var widget = WidgetTypes.TABLE.CreateWidget(config.ToString());
                var form = new Form();
                form.Controls.Add(widget.UserControl);
                form.Show();
                await widget.LoadDataAsync();
                // One row for each of the two history rates that NewCurrency saved.
                Assert.Equal(2, Find<MultiLevelDataGridView>(widget.UserControl).DataGridFiller.RowCount);
                await Gone(form);
            });
        }

        [Fact]
        public void GraphWidgetDrawsASavedGraphAndARangeButtonNarrowsIt()
        {
            var currency = NewCurrency(Unique("G"));
            var market = MarketEntity.CreateNew().AsEditable().SetName(Unique("m")).SetTimeZone(TimeZoneInfo.Local);
            market.Save(TestApp.DataManager);
            var instrument = InstrumentEntity.CreateNew().AsEditable().SetName(Unique("i")).SetShortName("I")
                .SetCurrency(currency).SetMarket(market.BaseEntity).SetPrice(2m);
            instrument.Save(TestApp.DataManager);
            // Two instrument prices, 1 twenty days ago and 2 now, for the graph to draw.
            foreach (var (days, value) in new[] { (20, 1m), (0, 2m) })
                InstrumentHistoryEntity.CreateNew().AsEditable().SetInstrument(instrument.BaseEntity)
                    .SetDate(DateTime.Now.AddDays(-days).AddMinutes(-1)).SetValue(value).Save(TestApp.DataManager);
            // A daily price graph with an open end and a range length of 30, in the new currency,
            // with one line series for the instrument.
            var graph = GraphEntity.CreateNew().AsEditable().SetName(Unique("graph")).SetType(GraphType.PRICE).SetInterval(GraphInterval.DAY)
                .SetRangeEnd(null).SetRangeLength(30).SetConfigJson(new JObject { ["CurrencyId"] = (long)currency.Id }.ToString());
            graph.Save(TestApp.DataManager);
            GraphSeriesEntity.CreateNew().AsEditable().SetGraph(graph.BaseEntity).SetNumber(0).SetType(GraphSeriesType.LINE)
                .SetEntityType(EntityType.INSTRUMENT).SetEntityId(instrument.Id).SetConfigJson("{}").Save(TestApp.DataManager);
            OnUi(async () =>
            {
                var widget = WidgetTypes.GRAPH.CreateWidget(new JObject { ["GraphId"] = (long)graph.Id }.ToString());
                var form = new Form { Size = new Size(600, 400) };
                form.Controls.Add(widget.UserControl);
                form.Show();
                await widget.LoadDataAsync();
                var plot = Find<OxyPlot.WindowsForms.PlotView>(widget.UserControl);
                Assert.Single(plot.Model.Series);
                // The horizontal axis's starting minimum, used to measure the range button's
                // effect.
                double start = plot.Model.Axes[0].AbsoluteMinimum;
                await Click(widget.UserControl, "1D");
                // The 1D button raises the minimum by more than 20, which narrows the range shown.
                await Until(() => plot.Model.Axes[0].AbsoluteMinimum > start + 20);
                // A series added to the graph elsewhere shows at once.
                var added = GraphSeriesEntity.CreateNew().AsEditable().SetGraph(graph.BaseEntity).SetNumber(1).SetType(GraphSeriesType.LINE)
                    .SetEntityType(EntityType.INSTRUMENT).SetEntityId(instrument.Id).SetConfigJson("{}");
                added.Save(TestApp.DataManager);
                // The open widget learns of the new series only through this change notification.
                ZaldeTia.Data.EntityUtils.NotifyDataChange(this, added.BaseEntity, DataChangeType.ADDITION);
                await Until(() => plot.Model.Series.Count == 2);
                await Gone(form);
            });
        }
    }
}
