/*
 * Drives the app's settings and download features end to end on the shared test data manager. It
 * covers rebasing currency histories when the reference currency changes, saving the Settings
 * screen, importing an instrument by search, configuring a downloader plug-in, and creating a
 * download task from a currency. It also lets the background downloader fill instrument history.
 * Helpers create currencies with manual rates and enabled daily tasks. UI steps run inside OnUi
 * and poll with Until, and the tests that open download screens or run tasks stop the background
 * downloader in a finally block.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.TestApp;
using ZaldeTia;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.Data.Logic;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Screen;

namespace Tests
{
    /// <summary>
    /// Settings and download jobs: the reference currency change and the background
    /// downloader against the local stand-in service (tests/run starts it).
    /// </summary>
    public class SettingsDownloadTests
    {
        private static readonly IDataManager s_dm = TestApp.DataManager;

        /// <summary>
        /// Several tests need some reference currency. When none is stored, a new currency becomes
        /// the reference by having its id written into the CURRENCY_REFERENCE_ID setting.
        /// </summary>
        private static void EnsureReferenceCurrency()
        {
            if (ZaldeTia.Data.EntityUtils.GetReferenceCurrency() == null)
                SettingEntity.CreateNew().AsEditable().SetKey(SettingEntity.CURRENCY_REFERENCE_ID).SetValue(NewCurrency().Id.ToString()).Save(s_dm);
        }

        /// <summary>
        /// Saves a currency with unique names and one manually sourced rate per (date, value) pair.
        /// It returns the stored entity, not its editable wrapper.
        /// </summary>
        private static CurrencyEntity NewCurrency(params (DateTime date, decimal value)[] history)
        {
            var currency = CurrencyEntity.CreateNew().AsEditable().SetName(Unique("C")).SetShortName(Unique("C"));
            currency.Save(s_dm);
            foreach (var (date, value) in history)
                CurrencyHistoryEntity.CreateNew().AsEditable().SetCurrency(currency.BaseEntity).SetDate(date).SetValue(value).SetSourceType(HistorySource.MANUAL).Save(s_dm);
            return currency.BaseEntity;
        }

        /// <summary>
        /// Saves an enabled daily task for the entity, with a plug-in config that is a JSON object
        /// holding only Symbol. A LastRun of DateTime.MinValue is what RunUntilTaskRan treats as
        /// not yet run.
        /// </summary>
        private static DownloaderTaskEntity NewTask(Entity entity, EntityType type, string plugin, string symbol)
        {
            var task = DownloaderTaskEntity.CreateNew().AsEditable().SetName(Unique("T")).SetEnabled(true).SetEntityType(type).SetEntityId(entity.Id)
                .SetResolution(DownloadResolution.DAILY).SetPluginId(plugin).SetPluginConfig($"{{\"Symbol\":\"{symbol}\"}}")
                .SetInterval(TimeSpan.FromDays(1)).SetLastRun(DateTime.MinValue).SetPriority(1);
            task.Save(s_dm);
            return task.BaseEntity;
        }

        /// <summary>The Settings screen's Save, without closing the screen.</summary>
        private static Task<bool> SaveSettings(SettingsScreen screen) =>
            (Task<bool>)typeof(SettingsScreen).GetMethod("SaveAsync", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(screen, null)!;

        /// <summary>
        /// The currency's rates, oldest first, so the assertions compare values in date order.
        /// </summary>
        private static List<CurrencyHistoryEntity> History(CurrencyEntity currency) =>
            s_dm.GetCurrencyHistoryList(new CurrencyHistoryEntity.Filters { CurrencyId = currency.Id }, CurrencyHistoryEntity.OrderBy.DATE, EntityOrder.ASC);

        /// <summary>
        /// The new reference has a rate at every date any currency has one, so nothing is asked; its
        /// history runs out exactly at the last date of another currency.
        /// </summary>
        [Fact]
        public void ChangingTheReferenceRebasesEveryHistoryAndDisablesTheNewReferencesTasks()
        {
            // Changing the reference requires an existing one to change from.
            EnsureReferenceCurrency();
            DateTime d1 = new(2001, 1, 1), d2 = new(2001, 1, 2);
            var other = NewCurrency((d1, 3m), (d2, 6m));
            // Every date already stored for any currency, except d1 and d2, gets a rate of 1 on
            // the new reference. The change then finds no date without a reference rate, and d1
            // and d2 get their own rates on the next line.
            var rates = s_dm.GetCurrencyHistoryList().Select(h => h.Date).Where(d => d != d1 && d != d2).Distinct().Select(d => (d, 1m));
            var reference = NewCurrency(rates.Append((d1, 2m)).Append((d2, 4m)).ToArray());
            var task = NewTask(reference, EntityType.CURRENCY, "alphavantage", "EUR");

            // The assertions expect other's rates over the reference's rates on the same date: 3 /
            // 2 and 6 / 4 both give 1.5. The reference itself ends with a single row of 1.
            ReferenceCurrencyChanger.ChangeReferenceCurrency(reference, new DataChangedEventArgs());

            Assert.Equal(new[] { 1.5m, 1.5m }, History(other).Select(h => h.Value));
            Assert.Equal(1m, Assert.Single(History(reference)).Value);
            // The task belongs to the currency that has just become the reference, so the change
            // must have switched it off.
            Assert.False(task.Enabled);
        }

        /// <summary>
        /// The Settings screen sets a first reference currency and, reopened in the same run, changes
        /// it: the change reads every stored rate, not only the one that the first set saved.
        /// </summary>
        [Fact]
        public void FirstReferenceSetThenChangedInOneRunRebasesTheStoredRates()
        {
            DateTime d1 = new(2002, 1, 1), d2 = new(2002, 1, 2);
            var other = NewCurrency((d1, 3m), (d2, 6m));
            // The same date cover as the first rebase test, taken before first is created.
            var rates = s_dm.GetCurrencyHistoryList().Select(h => h.Date).Where(d => d != d1 && d != d2).Distinct().Select(d => (d, 1m));
            // first has no history at all. It only has to be a valid first choice on the Settings
            // screen.
            var first = NewCurrency();
            var reference = NewCurrency(rates.Append((d1, 2m)).Append((d2, 4m)).ToArray());
            // As a start on a database without a reference currency: its setting is gone and nothing is cached.
            using (var connection = new SqliteConnection($"Data Source={DBPath}"))
            {
                // The setting row is deleted straight in SQLite, bypassing the data manager, so
                // the manager would still hold it in memory.
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = "DELETE FROM settings WHERE key = $key";
                command.Parameters.AddWithValue("$key", SettingEntity.CURRENCY_REFERENCE_ID);
                command.ExecuteNonQuery();
            }
            // Emptying the manager's _entities cache keeps the deleted setting from surviving in
            // memory, so the screen starts with no reference currency.
            F<System.Collections.IDictionary>(s_dm, "_entities").Clear();

            OnUi(async () =>
            {
                // Each currency gets a separate, freshly loaded screen. The first save sets first
                // as reference with no prompt. The second changes it to reference and needs the
                // dialog answered Yes through ShellTests.Answer.
                foreach (var currency in new[] { first, reference })
                {
                    var screen = new SettingsScreen { BaseForm = new FormBase() };
                    await screen.LoadDataAsync();
                    F<ComboBox>(screen, "comboBoxReferenceCurrency").SelectedItem = currency;
                    bool saved = false;
                    async Task Save() => saved = await SaveSettings(screen);
                    if (currency == first)
                        await Save();
                    else
                        await ShellTests.Answer(DialogResult.Yes, Save);
                    // SaveAsync returns false when the save does not go through, so each pass must
                    // report true.
                    Assert.True(saved);
                }
            });

            // The second save's choice is the one now stored as the reference setting.
            Assert.Equal(reference, ZaldeTia.Data.EntityUtils.GetReferenceCurrency());
            // Again 3 / 2 and 6 / 4. This needs the rates stored before the run, not only what the
            // first save wrote.
            Assert.Equal(new[] { 1.5m, 1.5m }, History(other).Select(h => h.Value));
        }

        /// <summary>
        /// One Save of the Settings screen stores the currency and download defaults and the
        /// new password, which the next login is pre-filled with.
        /// </summary>
        [Fact]
        public void SettingsSaveStoresDefaultsAndTheNewPasswordIsRemembered()
        {
            EnsureReferenceCurrency();
            // Kept so the finally block can restore the password for the same user.
            var user = TestApp.App.LoggedUser;
            try
            {
                OnUi(async () =>
                {
                    var screen = new SettingsScreen { BaseForm = new FormBase() };
                    await screen.LoadDataAsync();
                    // Only the time of day is checked: 7:00 must come back as the stored setting's
                    // TimeOfDay.
                    F<DateTimePicker>(screen, "dateTimePickerCurrencyOpenTime").Value = DateTime.Today.AddHours(7);
                    // The mask reads days, then hours:minutes, so this is an interval of 12 hours,
                    // as the assertion below expects.
                    F<MaskedTextBox>(screen, "maskedTextBoxDailyInterval").Text = "00, 12:00";
                    // The old password must match the current one, admin. The new one is typed
                    // twice, and both boxes must agree.
                    F<TextBox>(screen, "textBoxCredentialsOldPassword").Text = "admin";
                    F<TextBox>(screen, "textBoxCredentialsNewPassword").Text = F<TextBox>(screen, "textBoxCredentialsNewPasswordAgain").Text = "secret";
                    Assert.True(await SaveSettings(screen));
                });
                Assert.Equal(TimeSpan.FromHours(7), s_dm.GetSetting(SettingEntity.CURRENCY_DEFAULT_OPEN)!.GetValue<DateTime>().TimeOfDay);
                Assert.Equal(TimeSpan.FromHours(12), s_dm.GetSetting(SettingEntity.DOWNLOAD_TASK_DEFAULT_DAILY_INTERVAL)!.GetValue<TimeSpan>());
                // The decoded pair comes from the app configuration's saved credentials, not from
                // the database.
                Assert.Equal(("admin", "secret"), Utils.DecodeCredentials(TestApp.App.Configuration.Data.SavedCredentials));
            }
            finally
            {
                // Sets the password back to admin so that later logins with admin/admin, as in
                // SQLiteTests, still succeed.
                s_dm.ChangeCredentials(user, null, "secret", "admin");
                var open = s_dm.GetSetting(SettingEntity.CURRENCY_DEFAULT_OPEN)!;
                open.AsEditable().SetValue(open.GetString(Utils.DefaultCurrencyOpenTime)).Save(s_dm);
            }
        }

        [Fact]
        public void ImportBySearchSavesTheInstrumentWithItsDailyAndIntradayTasks()
        {
            // A market that the dialog's market combo can offer, on local time and weekdays.
            var market = MarketEntity.CreateNew().AsEditable().SetName("NASDAQ").SetTimeZone(TimeZoneInfo.Local).SetWorkingDays(new DaysSelector(DaysSelector.WEEK_DAYS));
            market.Save(s_dm);
            var currency = NewCurrency();
            var dialog = new InstrumentImportDialog();
            try
            {
                OnUi(async () =>
                {
                    var form = new FormBase();
                    form.Show();
                    form.SwitchScreen(dialog);
                    // The source list fills asynchronously after the screen is shown. Selecting a
                    // plug-in before then would find nothing to select.
                    await Until(() => F<ComboBox>(dialog, "comboBoxSource").Items.Count > 0);
                    F<ComboBox>(dialog, "comboBoxSource").SelectedItem = PluginManager.Instance.GetPlugin(PluginType.DOWNLOADER, "stockdata");
                    F<TextBox>(dialog, "textBoxSearch").Text = "apple";
                    F<ComboBox>(dialog, "comboBoxMarket").SelectedItem = market.BaseEntity;
                    F<ComboBox>(dialog, "comboBoxCurrency").SelectedItem = currency;
                    // The search runs against the chosen plug-in. The test waits for exactly one
                    // result and selects it for import.
                    F<Button>(dialog, "buttonSearch").PerformClick();
                    var results = F<ListView>(dialog, "listViewSearchResults");
                    await Until(() => results.Items.Count == 1);
                    results.Items[0].Selected = true;
                    F<Button>(dialog, "buttonImport").PerformClick();
                    // The import finishes asynchronously. Once ImportedInstrument is set, its Id
                    // is used below to find the tasks it created.
                    await Until(() => dialog.ImportedInstrument != null);
                });
            }
            finally
            {
                // Stopped even when an assertion fails, so the downloader does not keep running
                // into later tests.
                AsyncDataDownloader.Instance.Stop();
            }
            var tasks = s_dm.GetDownloaderTaskList(new DownloaderTaskEntity.Filters { EntityType = EntityType.INSTRUMENT, EntityId = dialog.ImportedInstrument!.Id });
            // The import creates two tasks with the symbol AAPL found for the search "apple": one
            // daily and one intraday, listed in that order.
            Assert.Equal(new[] { "AAPL - daily", "AAPL - intraday" }, tasks.Select(t => t.Name));
            Assert.All(tasks, t => Assert.True(t.Enabled && t.PluginId == "stockdata" && (string)JObject.Parse(t.PluginConfig)["Symbol"]! == "AAPL"));
            Assert.Equal(market.BaseEntity, dialog.ImportedInstrument.Market);
        }

        /// <summary>
        /// Returns the first direct child of type T. When there is none, it searches the children
        /// in order, descending into each one.
        /// </summary>
        private static T Find<T>(Control parent) where T : Control =>
            parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).First(c => c != null);

        /// <summary>Alpha Vantage's global settings control, as the plugin settings dialog shows and saves it.</summary>
        [Fact]
        public void PluginGlobalSettingsRefuseAnEmptyKeyAndAreStoredForThePlugin()
        {
            var plugin = (IDownloaderPlugin)PluginManager.Instance.GetPlugin(PluginType.DOWNLOADER, "alphavantage")!;
            OnUi(() =>
            {
                // The control works on DownloaderPluginSettingsConfig.Instance, so Save below
                // writes there and the read after OnUi sees the result.
                var control = plugin.GetPluginGlobalSettingsControl(DownloaderPluginSettingsConfig.Instance);
                // A single space counts as empty: ValidateData throws with exactly this message.
                F<TextBox>(control, "textBoxApiKey").Text = " ";
                Assert.Equal("API key can not be empty", Assert.ThrowsAny<Exception>(control.ValidateData).Message);
                F<TextBox>(control, "textBoxApiKey").Text = "test";
                F<TextBox>(control, "textBoxReferenceCurrency").Text = "USD";
                control.ValidateData();
                control.Save();
                // OnUi takes an async delegate. This body runs synchronously, so it returns a
                // completed task.
                return Task.CompletedTask;
            });
            var stored = DownloaderPluginSettingsConfig.Instance.GetPluginConfig(plugin)!;
            // The control's two text boxes are stored under the ApiKey and ReferenceCurrencySymbol
            // keys.
            Assert.Equal(("test", "USD"), ((string)stored["ApiKey"]!, (string)stored["ReferenceCurrencySymbol"]!));
        }

        /// <summary>
        /// A currency's "Downloader settings": New opens the task screen in the same window, the
        /// StockData control takes the symbol, Save returns to the list, which shows the new task.
        /// </summary>
        [Fact]
        public void NewTaskFromTheCurrencysTaskListIsSavedWithThePluginsSymbol()
        {
            var currency = NewCurrency();
            try
            {
                OnUi(async () =>
                {
                    var form = new FormBase();
                    form.Show();
                    // The list is bound to this currency's id and entity type, so tasks created
                    // from it belong to the currency.
                    var list = new DownloaderTaskListDialog(currency.Id, EntityType.CURRENCY);
                    form.SwitchScreen(list);
                    // The test waits for the list's title, which contains "tasks", before clicking
                    // New.
                    await Until(() => form.ScreenTitle.Contains("tasks"));
                    F<Button>(list, "buttonNew").PerformClick();
                    // New swaps the detail screen into the same form, so the test waits on
                    // form.CurrentScreen.
                    await Until(() => form.CurrentScreen is DownloaderTaskDetailScreen);
                    var detail = (DownloaderTaskDetailScreen)form.CurrentScreen!;
                    await Until(() => F<ComboBox>(detail, "comboBoxDownloader").Items.Count > 0);
                    F<TextBox>(detail, "textBoxName").Text = "CZK daily";
                    F<CheckBox>(detail, "checkBoxEnabled").Checked = true;
                    F<ComboBox>(detail, "comboBoxDownloader").SelectedItem = PluginManager.Instance.GetPlugin(PluginType.DOWNLOADER, "stockdata");
                    // The plug-in's settings control sits inside the group box. Find takes its
                    // first text box for the symbol.
                    Find<TextBox>(F<GroupBox>(detail, "groupBoxPluginSettings")).Text = "CZK";
                    F<Button>(detail, "buttonSave").PerformClick();
                    // Waits until Save has switched back to the list and the list's grid filler
                    // shows one row.
                    await Until(() => form.CurrentScreen == list && F<ZaldeTia.Data.DataGridFiller.IDataGridFiller>(list, "_dataGridFiller").RowCount == 1);
                    form.Close();
                });
            }
            finally
            {
                AsyncDataDownloader.Instance.Stop();
            }
            var task = Assert.Single(s_dm.GetDownloaderTaskList(new DownloaderTaskEntity.Filters { EntityType = EntityType.CURRENCY, EntityId = currency.Id }));
            Assert.True(task.Name == "CZK daily" && task.Enabled && task.PluginId == "stockdata" && (string)JObject.Parse(task.PluginConfig)["Symbol"]! == "CZK");
        }

        /// <summary>
        /// A daily StockData task run by the background downloader as after login, then once more as
        /// "Run now" does.
        /// </summary>
        [Fact]
        public void BackgroundDownloadFillsOpenAndCloseOfTradingDaysAndRunNowAddsNoDuplicates()
        {
            var stockData = PluginManager.Instance.GetPlugin(PluginType.DOWNLOADER, "stockdata")!;
            // StockData gets the demo key and a USD reference before the task runs.
            DownloaderPluginSettingsConfig.Instance.SavePluginConfig(stockData, JObject.Parse("{\"ApiKey\":\"demo\",\"ReferenceCurrencySymbol\":\"USD\"}"));
            var holidays = HolidayGroupEntity.CreateNew().AsEditable().SetName(Unique("H")).SetNote("");
            holidays.Save(s_dm);
            // Always a Wednesday, 7 to 13 days back. For example, on a Friday (5), (5 + 4) % 7 is
            // 2, so the date is 7 + 2 = 9 days earlier, a Wednesday. On a Wednesday, (3 + 4) % 7
            // is 0, giving exactly a week earlier.
            DateTime holiday = DateTime.Today.AddDays(-7 - ((int)DateTime.Today.DayOfWeek + 4) % 7);
            HolidayEntity.CreateNew().AsEditable().SetName("Wednesday off").SetDate(holiday).SetGroup(holidays.BaseEntity).Save(s_dm);
            // The market opens at 14:30 and closes at 21:00 local time, on weekdays except the
            // holiday. The assertions below accept rows only at these two times.
            var market = MarketEntity.CreateNew().AsEditable().SetName(Unique("M")).SetTimeZone(TimeZoneInfo.Local).SetOpenTime(DateTime.Today.AddHours(14.5))
                .SetCloseTime(DateTime.Today.AddHours(21)).SetWorkingDays(new DaysSelector(DaysSelector.WEEK_DAYS)).SetHolidayGroup(holidays.BaseEntity);
            market.Save(s_dm);
            var instrument = InstrumentEntity.CreateNew().AsEditable().SetName(Unique("I")).SetShortName("AAPL").SetMarket(market.BaseEntity).SetCurrency(NewCurrency());
            instrument.Save(s_dm);
            var task = NewTask(instrument.BaseEntity, EntityType.INSTRUMENT, "stockdata", "AAPL");

            // Starts the downloader and polls every 100 ms, up to 300 times (30 seconds), until
            // the task's LastRun leaves DateTime.MinValue. It also returns on timeout, which
            // leaves the assertions to fail.
            void RunUntilTaskRan()
            {
                AsyncDataDownloader.Instance.Start();
                for (int i = 0; i < 300 && task.LastRun == DateTime.MinValue; i++)
                    Thread.Sleep(100);
            }
            try
            {
                RunUntilTaskRan();
                // Resetting LastRun makes the task due again, as Run now does. The second run must
                // not repeat rows from the first.
                task.AsEditable().SetLastRun(DateTime.MinValue).Save(s_dm);
                RunUntilTaskRan();
            }
            finally
            {
                AsyncDataDownloader.Instance.Stop();
            }

            var history = s_dm.GetInstrumentHistoryList(new InstrumentHistoryEntity.Filters { InstrumentId = instrument.Id }, InstrumentHistoryEntity.OrderBy.DATE, EntityOrder.ASC);
            // With one open and one close row per trading day, more than 20 rows need at least
            // eleven trading days.
            Assert.True(history.Count > 20);
            // Equal counts mean no date appears twice, so the second run added no duplicates.
            Assert.Equal(history.Count, history.Select(h => h.Date).Distinct().Count());
            Assert.All(history, h => Assert.True(h.Date.Date != holiday && h.Date.DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday)
                && (h.Date.TimeOfDay == TimeSpan.FromHours(14.5) || h.Date.TimeOfDay == TimeSpan.FromHours(21)) && h.SourceType == HistorySource.DOWNLOAD));
            // The instrument's Price must equal the newest downloaded value.
            Assert.Equal(history.Last().Value, instrument.BaseEntity.Price);
        }
    }
}
