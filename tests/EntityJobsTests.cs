/*
 * Exercises the entity screens by setting their named controls and clicking their buttons, then
 * reads the outcome back through the data manager, while the deletion tests call EntityUtils
 * directly. Entities get names from Unique and are found again by those names, because all tests
 * write to the one database behind TestApp.DataManager. Open hosts a screen in a FormBase, and
 * ClickAndAnswer answers the modal message box that a click raises and returns its text. ErrorOf
 * turns a deletion into the base exception's message, or an empty string when the deletion went
 * through.
 */
using System.Reflection;
using Xunit;
using static Tests.TestApp;
using ZaldeTia;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Component;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Screen;
using EntityUtils = ZaldeTia.Data.EntityUtils;

namespace Tests
{
    /// <summary>
    /// Portfolio, instrument, market, currency and holiday jobs on the tests' database:
    /// the detail screens on one UI thread with a message loop (message boxes are answered through
    /// their buttons), the delete cascades and fillers of EntityUtils and Data.
    /// </summary>
    public class EntityJobsTests
    {
        private static readonly IDataManager s_dm = TestApp.DataManager;
        /// <summary>
        /// Both dates are fixed when the class is first used, 12 and 3 days back at the current
        /// clock time; the helpers put history rows an hour before them, so a price or rate of that
        /// day is already recorded when a transaction is entered.
        /// </summary>
        private static readonly DateTime s_d1 = DateTime.Now.AddDays(-12), s_d2 = DateTime.Now.AddDays(-3);

        private static void Click(object screen, string button) => F<Button>(screen, button).PerformClick();

        /// <summary>Clicks the button and answers the message box it shows; returns the box's text.</summary>
        private static async Task<string> ClickAndAnswer(object screen, string button, string answer)
        {
            // text is also the loop's stop condition: once a box has been read and answered,
            // polling ends.
            string? text = null;
            async Task Answer()
            {
                // Polls every 50 ms for at most 100 rounds, about five seconds; if no box appears
                // in that time, the method returns null.
                for (int i = 0; i < 100 && text == null; i++)
                {
                    await Task.Delay(50);
                    // The box is recognised by its class name MessageBoxForm, and its text is read
                    // from the private field msgbox_text by reflection, so both names have to
                    // match the WinForms implementation in use.
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                    if (box == null) continue;
                    text = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(box)!;
                    box.Controls.OfType<Button>().First(b => b.Text == answer).PerformClick();
                }
            }
            // The poller is started before the click because the click does not return while the
            // modal box is open; the poller's delays resume inside the box's own message loop on
            // this thread, and that lets it press the answer button.
            var answering = Answer();
            Click(screen, button);
            await answering;
            return text!;
        }

        private static async Task<FormBase> Open(IScreen screen)
        {
            var form = new FormBase(Rectangle.Empty, false);
            form.Show();
            form.SwitchScreen(screen);
            // The title holding " - " is what the tests take as the screen having loaded; its
            // controls are touched only after this.
            await Until(() => form.ScreenTitle.Contains(" - "));
            return form;
        }

        /// <summary>
        /// Saves the currency before its history so that each history row can refer to BaseEntity.
        /// The rows are saved in the order given and only the last one sets the currency's value,
        /// so callers list them oldest first; a last rate of 0 also falls back to 1, since the
        /// check is v != 0.
        /// </summary>
        private static CurrencyEntity NewCurrency(params (DateTime date, decimal value)[] history)
        {
            // As the currency screen saves it: the value is the newest rate, or 1.
            var currency = CurrencyEntity.CreateNew().AsEditable().SetName(Unique("C")).SetShortName(Unique("C")).SetValue(history.LastOrDefault().value is var v && v != 0 ? v : 1);
            currency.Save(s_dm);
            foreach (var (date, value) in history)
                CurrencyHistoryEntity.CreateNew().AsEditable().SetCurrency(currency.BaseEntity).SetDate(date).SetValue(value).SetSourceType(HistorySource.MANUAL).Save(s_dm);
            return currency.BaseEntity;
        }

        private static MarketEntity NewMarket(HolidayGroupEntity? holidays = null)
        {
            // holidays! only quiets the nullable check: called without an argument, the market is
            // saved with a null holiday group.
            var market = MarketEntity.CreateNew().AsEditable().SetName(Unique("M")).SetTimeZone(TimeZoneInfo.Local).SetHolidayGroup(holidays!);
            market.Save(s_dm);
            return market.BaseEntity;
        }

        private static InstrumentEntity NewInstrument(CurrencyEntity currency, params (DateTime date, decimal price)[] history)
        {
            // Each call creates a new market for the instrument, and the market deletion test
            // relies on this to get a market that is used by exactly this one instrument.
            var instrument = InstrumentEntity.CreateNew().AsEditable().SetName(Unique("I")).SetShortName(Unique("I")).SetMarket(NewMarket()).SetCurrency(currency);
            instrument.Save(s_dm);
            foreach (var (date, price) in history)
                InstrumentHistoryEntity.CreateNew().AsEditable().SetInstrument(instrument.BaseEntity).SetDate(date).SetValue(price).SetSourceType(HistorySource.MANUAL).Save(s_dm);
            // Called once, after all history rows are saved, so the price it sets can take every
            // one of them into account.
            EntityUtils.UpdateInstrumentPrice(instrument.Id);
            return instrument.BaseEntity;
        }

        private static HolidayGroupEntity NewHolidayGroup()
        {
            var group = HolidayGroupEntity.CreateNew().AsEditable().SetName(Unique("H")).SetNote("");
            group.Save(s_dm);
            // The single holiday is dated today, so each group made here starts with exactly one
            // holiday.
            HolidayEntity.CreateNew().AsEditable().SetName("Day").SetDate(DateTime.Today).SetGroup(group.BaseEntity).Save(s_dm);
            return group.BaseEntity;
        }

        /// <summary>The Add button refuses without a reference currency; one is set when the database has none.</summary>
        private static void EnsureReferenceCurrency()
        {
            // A setting is added only when no reference currency exists, storing a new currency's
            // id as text; a reference left by earlier tests is kept as it is.
            if (EntityUtils.GetReferenceCurrency() == null)
                SettingEntity.CreateNew().AsEditable().SetKey(SettingEntity.CURRENCY_REFERENCE_ID).SetValue(NewCurrency().Id.ToString()).Save(s_dm);
        }

        /// <summary>Enters the transactions on a new portfolio's screen and saves it, as a user does.</summary>
        private static async Task<PortfolioEntity> NewPortfolio(CurrencyEntity currency, params (InstrumentEntity instrument, DateTime date, decimal amount, decimal price)[] transactions)
        {
            EnsureReferenceCurrency();
            var screen = new PortfolioDetailScreen(Entity.NEW_ENTITY_ID, false);
            var form = await Open(screen);
            string name = Unique("P");
            F<TextBox>(screen, "textBoxName").Text = name;
            F<ComboBox>(screen, "comboBoxCurrency").SelectedItem = currency;
            foreach (var (instrument, date, amount, price) in transactions)
            {
                await EnterTransaction(screen, instrument, date, amount, price);
                // Checked before the add: a filler with no rows means this is the portfolio's
                // first transaction, which the screen answers with a notice that has to be closed,
                // while later adds show no box. A null filler fails the pattern and gets a plain
                // click.
                if (F<object>(screen, "_positionFiller") is PositionDataGridFiller { RowCount: 0 })
                    Assert.StartsWith("Once you add the first transaction", await ClickAndAnswer(screen, "buttonTransactionAdd", "OK"));
                else
                    Click(screen, "buttonTransactionAdd");
                await Task.Delay(300);
            }
            Click(screen, "buttonSave");
            // The screen is left only once the save has gone through, and only then is the
            // portfolio looked up by its unique name.
            await Until(() => form.CurrentScreen == null);
            form.CloseForm();
            return s_dm.GetPortfolioList().Single(p => p.Name == name);
        }

        private static async Task EnterTransaction(PortfolioDetailScreen screen, InstrumentEntity instrument, DateTime date, decimal amount, decimal price)
        {
            F<ComboBox>(screen, "comboBoxTransactionInstrument").SelectedItem = instrument;
            F<DateTimePicker>(screen, "dateTimePickerTransactionDate").Value = date;
            await Task.Delay(300);
            F<TextBox>(screen, "textBoxTransactionAmount").Text = amount.ToString();
            F<TextBox>(screen, "textBoxTransactionPrice").Text = price.ToString();
        }

        private static async Task SelectTransaction(PortfolioDetailScreen screen, TransactionEntity transaction)
        {
            var positions = F<PositionDataGridFiller>(screen, "_positionFiller");
            // The transaction's position row is found through its instrument.
            int row = positions.IndexOf(positions.GetEntityByInstrument(transaction.Position.Instrument));
            var grid = F<MultiLevelDataGridView>(screen, "multiLevelDataGridViewPositions");
            // The row's sub-grid is opened only when it is not already open.
            var sub = grid.GetSubGridByIndex(row) ?? await grid.ToggleSubGridAsync(row);
            // First throws when no transaction row of the sub-grid has the id asked for.
            sub.SelectedIndices = new[] { Enumerable.Range(0, sub.DataGridFiller.RowCount).First(i => ((TransactionEntity)sub.DataGridFiller.GetSourceEntity(i)!).Id == transaction.Id) };
            // The Modify button turning enabled is the sign that the selection took effect.
            await Until(() => F<Button>(screen, "buttonTransactionModify").Enabled);
        }

        /// <summary>
        /// Gives each position's transactions in date order, the positions one after another in the
        /// order GetPositionList returns them; with a single position, index 0 is the oldest
        /// transaction.
        /// </summary>
        private static List<TransactionEntity> Transactions(PortfolioEntity portfolio) =>
            s_dm.GetPositionList(new PositionEntity.Filters { PortfolioId = portfolio.Id })
                .SelectMany(p => s_dm.GetTransactionList(new TransactionEntity.Filters { PositionId = p.Id }, TransactionEntity.OrderBy.DATE, EntityOrder.ASC)).ToList();

        /// <summary>
        /// An exception thrown by the deletion is caught inside the UI callback and only its
        /// innermost message is kept; a deletion that completes leaves the message empty, which the
        /// tests compare with "".
        /// </summary>
        private static string ErrorOf(Func<DataChangedEventArgs, Task> delete)
        {
            string message = "";
            OnUi(async () =>
            {
                try { await delete(new DataChangedEventArgs()); }
                catch (Exception e) { message = e.GetBaseException().Message; }
            });
            return message;
        }

        // ---------------------------------------- Portfolios ----------------------------------------

        [Fact]
        public void PortfolioListShowsEarningsAndPerformanceOfTheEnteredTransactions()
        {
            OnUi(async () =>
            {
                // Buy 10 at 100 USD when 1 USD = 0.80, sell 3 at 110 USD when 1 USD = 0.92; price now 110.
                var usd = NewCurrency((s_d1.AddHours(-1), 0.8m), (s_d2.AddHours(-1), 0.92m));
                var aapl = NewInstrument(usd, (s_d1.AddHours(-1), 100m), (s_d2.AddHours(-1), 110m));
                var portfolio = await NewPortfolio(NewCurrency(), (aapl, s_d1, 10, 100), (aapl, s_d2, -3, 110));
                var filler = new PortfolioDataGridFiller();
                await filler.LoadAsync();
                int row = filler.IndexOf(portfolio);
                // 7 * 110 * 0.92 - (10 * 80 - 3 * 101.2) = 708.4 - 496.4; the week before, 10 * 100 * 0.80 - 800 = 0.
                Assert.Equal(212m, decimal.Parse(filler.GetCellValue(row, 2).Split(' ')[0]));
                // Column 3 holds three figures joined by '/', and only the part before the first
                // space is compared.
                Assert.Equal("0.00/212.00/212.00", filler.GetCellValue(row, 3).Split(' ')[0]);
                // Money-weighted: 800 g^12 - 303.6 g^3 = 708.4 gives g^12 - 1 = 29.0 %, found within 0.1 % of the target.
                Assert.InRange(decimal.Parse(filler.GetCellValue(row, 4).TrimEnd('%')), 28.8m, 29.2m);
                var positions = (await filler.GetSubDataGridFillerAsync(row))!;
                // Turning point: (1000 - 330) / 7 USD.
                Assert.Equal(95.71m, decimal.Parse(positions.GetCellValue(0, 8).Split(' ')[0]));

                // Bought and sold at one time: nothing compounds, so 0 %, not the search's extreme value.
                var once = await NewPortfolio(NewCurrency(), (aapl, s_d1, 10, 100), (aapl, s_d1, -10, 110));
                // Reloaded so that the second portfolio, saved after the first load, has a row of
                // its own.
                await filler.LoadAsync();
                row = filler.IndexOf(once);
                positions = (await filler.GetSubDataGridFillerAsync(row))!;
                // The performance cells may still read "-%", which decimal.Parse would reject, so
                // the test waits until neither of them does.
                await Until(() => filler.GetCellValue(row, 4) != "-%" && positions.GetCellValue(0, 6) != "-%");
                Assert.Equal(0m, decimal.Parse(filler.GetCellValue(row, 4).TrimEnd('%')));
                Assert.Equal(0m, decimal.Parse(positions.GetCellValue(0, 6).TrimEnd('%')));
            });
        }

        [Fact]
        public void NewPortfolioNeedsNameAndCurrencyAndIsSaved()
        {
            var currency = NewCurrency();
            OnUi(async () =>
            {
                var screen = new PortfolioDetailScreen(Entity.NEW_ENTITY_ID, false);
                var form = await Open(screen);
                string name = Unique("P");
                // With every field empty, the name is reported first; the missing currency is
                // reported only after a name has been entered.
                Assert.Equal("Portfolio's name can not be empty!", await ClickAndAnswer(screen, "buttonSave", "OK"));
                F<TextBox>(screen, "textBoxName").Text = name;
                Assert.Equal("Portfolio's currency has to be selected!", await ClickAndAnswer(screen, "buttonSave", "OK"));
                F<ComboBox>(screen, "comboBoxCurrency").SelectedItem = currency;
                Click(screen, "buttonSave");
                await Until(() => form.CurrentScreen == null);
                form.CloseForm();
                // Assert.Same holds only if the portfolio's Currency is the very object that
                // NewCurrency returned, not an equal copy.
                Assert.Same(currency, s_dm.GetPortfolioList().Single(p => p.Name == name).Currency);
            });
        }

        [Fact]
        public void BuysAndSellsAreRecordedAndABelowZeroSellIsRefused()
        {
            // 1 USD = 0.90 on the day of the buy: the price in the portfolio is 90.
            var usd = NewCurrency((s_d1.AddHours(-1), 0.9m));
            var instrument = NewInstrument(usd, (s_d1.AddHours(-1), 100m));
            OnUi(async () =>
            {
                var portfolio = await NewPortfolio(NewCurrency(), (instrument, s_d1, 10, 100));
                var screen = new PortfolioDetailScreen(portfolio);
                var form = await Open(screen);
                // The portfolio holds 10, so selling 11 would take the position below zero.
                await EnterTransaction(screen, instrument, s_d2, -11, 120);
                Assert.Equal("Position's amount can not be negative at any point of time.", await ClickAndAnswer(screen, "buttonTransactionAdd", "OK"));
                // The amount is still -11 here; with tomorrow's date, the message given is the one
                // about a future transaction.
                F<DateTimePicker>(screen, "dateTimePickerTransactionDate").Value = DateTime.Now.AddDays(1);
                Assert.Equal("You can not enter a future transaction!", await ClickAndAnswer(screen, "buttonTransactionAdd", "OK"));
                await EnterTransaction(screen, instrument, s_d2, -4, 120);
                Click(screen, "buttonTransactionAdd");
                await Task.Delay(300);
                Click(screen, "buttonSave");
                await Until(() => form.CurrentScreen == null);
                form.CloseForm();
                var transactions = Transactions(portfolio);
                // Both trades fall under the 0.9 rate of s_d1: 100 × 0.9 = 90 and 120 × 0.9 = 108,
                // and the position keeps 10 − 4 = 6.
                Assert.Equal(new[] { (10m, 90m), (-4m, 108m) }, transactions.Select(t => (t.Amount, t.PricePortfolio)));
                Assert.Equal(6m, transactions[0].Position.Amount);
                // The sell is the newest price of the instrument.
                Assert.Equal(120m, s_dm.GetInstrumentList(new InstrumentEntity.Filters { Id = instrument.Id })[0].Price);
            });
        }

        [Fact]
        public void ATransactionMovedToAnotherInstrumentLeavesBothPositionsRecalculated()
        {
            var usd = NewCurrency();
            var a = NewInstrument(usd, (s_d1.AddHours(-1), 100m));
            var b = NewInstrument(usd, (s_d1.AddHours(-1), 50m));
            OnUi(async () =>
            {
                // a is bought twice, 10 at 100 and then 2 at 120; Transactions gives them in date
                // order, so [1] is the s_d2 buy that gets moved.
                var portfolio = await NewPortfolio(usd, (a, s_d1, 10, 100), (a, s_d2, 2, 120));
                var screen = new PortfolioDetailScreen(portfolio);
                var form = await Open(screen);
                await SelectTransaction(screen, Transactions(portfolio)[1]);
                F<ComboBox>(screen, "comboBoxTransactionInstrument").SelectedItem = b;
                await Task.Delay(300);
                F<TextBox>(screen, "textBoxTransactionPrice").Text = "50";
                Click(screen, "buttonTransactionModify");
                var positions = F<PositionDataGridFiller>(screen, "_positionFiller");
                // Two rows mean that b now has a position of its own beside a.
                await Until(() => positions.RowCount == 2);
                // a keeps 10 bought at 100 and is priced 100 again: its earnings drop from 12 * 120 - 1240 to 0.
                await Until(() => positions.GetCellValue(positions.IndexOf(positions.GetEntityByInstrument(a)), 4) == "0.00 " + usd.ShortName);
                Click(screen, "buttonSave");
                await Until(() => form.CurrentScreen == null);
                form.CloseForm();
                // Sorting by the negated amount puts a's 10 before b's 2, whatever order
                // Transactions returns them in.
                Assert.Equal(new[] { (a.Id, 10m), (b.Id, 2m) }, Transactions(portfolio).Select(t => (t.Position.Instrument.Id, t.Amount)).OrderBy(t => -t.Item2));
            });
        }

        [Fact]
        public void RemovingThePositionsLastTransactionRemovesThePosition()
        {
            var usd = NewCurrency();
            var instrument = NewInstrument(usd, (s_d1.AddHours(-1), 100m));
            OnUi(async () =>
            {
                // The buy at 130 is recorded as a price of the instrument, above the 100 of its
                // history.
                var portfolio = await NewPortfolio(usd, (instrument, s_d1, 5, 130));
                var screen = new PortfolioDetailScreen(portfolio);
                var form = await Open(screen);
                await SelectTransaction(screen, Transactions(portfolio)[0]);
                Assert.Equal("Do you really want to remove this transaction?", await ClickAndAnswer(screen, "buttonTransactionDelete", "Yes"));
                // The position row is gone from the grid as soon as the answer is given, before
                // anything is saved.
                Assert.Equal(0, F<PositionDataGridFiller>(screen, "_positionFiller").RowCount);
                Click(screen, "buttonSave");
                await Until(() => form.CurrentScreen == null);
                form.CloseForm();
                Assert.Empty(s_dm.GetPositionList(new PositionEntity.Filters { PortfolioId = portfolio.Id }));
                // The transaction's price record went with it.
                Assert.Equal(100m, s_dm.GetInstrumentList(new InstrumentEntity.Filters { Id = instrument.Id })[0].Price);
            });
        }

        [Fact]
        public void DeletingAPortfolioRemovesItsPositionsAndRepricesTheInstrument()
        {
            var usd = NewCurrency();
            // This history row is dated s_d1 itself, older than the s_d2 buy at 250.
            var instrument = NewInstrument(usd, (s_d1, 200m));
            PortfolioEntity portfolio = null!;
            OnUi(async () =>
            {
                portfolio = await NewPortfolio(usd, (instrument, s_d2, 1, 250));
                // instrument is the object created before the portfolio, yet it shows 250: saving
                // the buy changed that same object.
                Assert.Equal(250m, instrument.Price);
                await EntityUtils.DeletePortfolioAsync(portfolio, new DataChangedEventArgs());
            });
            Assert.DoesNotContain(portfolio, s_dm.GetPortfolioList());
            Assert.Empty(s_dm.GetPositionList(new PositionEntity.Filters { InstrumentId = instrument.Id }));
            // Back to the newest price left once the transaction's record is gone.
            Assert.Equal(200m, instrument.Price);
        }

        // ---------------------------------------- Instruments ----------------------------------------

        [Fact]
        public void NewInstrumentNeedsItsMarketAndIsSaved()
        {
            var currency = NewCurrency();
            var market = NewMarket();
            OnUi(async () =>
            {
                var screen = new InstrumentDetailScreen(Entity.NEW_ENTITY_ID, false);
                var form = await Open(screen);
                string name = Unique("I");
                F<TextBox>(screen, "textBoxName").Text = name;
                F<TextBox>(screen, "textBoxShortName").Text = name;
                // Name and short name are filled in but no market is chosen, so the market is the
                // missing field that gets reported.
                Assert.Equal("Instrument's market has to be selected!", await ClickAndAnswer(screen, "buttonSave", "OK"));
                F<ComboBox>(screen, "comboBoxMarket").SelectedItem = market;
                F<ComboBox>(screen, "comboBoxCurrency").SelectedItem = currency;
                Click(screen, "buttonSave");
                await Until(() => form.CurrentScreen == null);
                form.CloseForm();
                var saved = s_dm.GetInstrumentList().Single(i => i.Name == name);
                Assert.Equal((market, currency), (saved.Market, saved.Currency));
            });
        }

        [Fact]
        public void PriceEnteredByHandBecomesTheInstrumentsPrice()
        {
            var instrument = NewInstrument(NewCurrency(), (s_d1, 100m));
            OnUi(async () =>
            {
                var screen = new InstrumentDetailScreen(instrument);
                var form = await Open(screen);
                F<DateTimePicker>(screen, "dateTimePickerHistoryDate").Value = s_d2;
                // -1 is refused with a message; the next price, 104.5, is dated s_d2, later than
                // the 100 of s_d1.
                F<TextBox>(screen, "textBoxHistoryPrice").Text = "-1";
                Assert.Equal("Entered price can not be negative!", await ClickAndAnswer(screen, "buttonHistoryAdd", "OK"));
                F<TextBox>(screen, "textBoxHistoryPrice").Text = "104.5";
                Click(screen, "buttonHistoryAdd");
                Click(screen, "buttonSave");
                await Until(() => form.CurrentScreen == null);
                form.CloseForm();
            });
            // Checked on the object created before the screen opened: the later, hand-entered
            // price is now its price, and its history holds the original record and the new one.
            Assert.Equal(104.5m, instrument.Price);
            Assert.Equal(2, s_dm.GetInstrumentHistoryList(new InstrumentHistoryEntity.Filters { InstrumentId = instrument.Id }, InstrumentHistoryEntity.OrderBy.DATE, EntityOrder.ASC).Count);
        }

        [Fact]
        public void AnInstrumentInAPositionIsNotDeletedAnUnusedOneIsWithItsHistory()
        {
            var usd = NewCurrency();
            var used = NewInstrument(usd, (s_d1, 10m));
            var unused = NewInstrument(usd, (s_d1, 10m));
            // Putting used into a portfolio is what ties it to a position; unused is in none.
            OnUi(async () => await NewPortfolio(usd, (used, s_d2, 1, 10)));
            Assert.StartsWith("The instrument is being used in the portfolio", ErrorOf(args => EntityUtils.DeleteInstrumentAsync(used, args)));
            Assert.Equal("", ErrorOf(args => EntityUtils.DeleteInstrumentAsync(unused, args)));
            Assert.DoesNotContain(unused, s_dm.GetInstrumentList());
            // Deleting unused also took its history rows.
            Assert.Empty(s_dm.GetInstrumentHistoryList(new InstrumentHistoryEntity.Filters { InstrumentId = unused.Id }, InstrumentHistoryEntity.OrderBy.DATE, EntityOrder.ASC));
        }

        // ---------------------------------------- Markets ----------------------------------------

        [Fact]
        public void NewMarketStartsInTheLocalZoneOnWeekdaysAndIsSaved()
        {
            var holidays = NewHolidayGroup();
            OnUi(async () =>
            {
                var screen = new MarketDetailScreen(MarketEntity.NEW_ENTITY_ID, false);
                var form = await Open(screen);
                string name = Unique("M");
                F<TextBox>(screen, "textBoxName").Text = name;
                F<ComboBox>(screen, "comboBoxHolidays").SelectedItem = holidays;
                F<DateTimePicker>(screen, "dateTimePickerOpenTime").Value = DateTime.Today.AddHours(9.5);
                Click(screen, "buttonSave");
                await Until(() => form.CurrentScreen == null);
                form.CloseForm();
                var saved = s_dm.GetMarketList().Single(m => m.Name == name);
                // Time zone and working days were never set on the screen, so local zone and
                // weekdays are what it gives a new market; 9.5 hours is the 09:30 picked as the
                // open time.
                Assert.Equal((TimeZoneInfo.Local.Id, DaysSelector.WEEK_DAYS, holidays.Id, 9.5), (saved.TimeZone.Id, saved.WorkingDays.Selected, saved.HolidayGroup.Id, saved.OpenTime.TimeOfDay.TotalHours));
            });
        }

        [Fact]
        public void AMarketOfAnInstrumentIsNotDeletedAnUnusedOneIs()
        {
            var used = NewInstrument(NewCurrency()).Market;
            var unused = NewMarket();
            Assert.StartsWith("The market is being used by the instrument", ErrorOf(args => EntityUtils.DeleteMarketAsync(used, args)));
            Assert.Equal("", ErrorOf(args => EntityUtils.DeleteMarketAsync(unused, args)));
            Assert.DoesNotContain(unused, s_dm.GetMarketList());
        }

        // ---------------------------------------- Currencies ----------------------------------------

        [Fact]
        public void CurrencyWithOwnHoursIsSavedAndThenCountsAsUnchanged()
        {
            OnUi(async () =>
            {
                var screen = new CurrencyDetailScreen(Entity.NEW_ENTITY_ID, false);
                var form = await Open(screen);
                string name = Unique("C");
                F<TextBox>(screen, "textBoxName").Text = name;
                Assert.Equal("Currency's short name can not be empty!", await ClickAndAnswer(screen, "buttonSave", "OK"));
                F<TextBox>(screen, "textBoxShortName").Text = name;
                // Checking the group turns on the currency's own hours; the working days are left
                // as the screen sets them, which the save records as weekdays.
                F<CheckedGroupBox>(screen, "checkedGroupBoxTimes").Checked = true;
                F<DateTimePicker>(screen, "dateTimePickerOpenTime").Value = DateTime.Today.AddHours(9.5);
                // Saving leaves the screen without asking to save again.
                Click(screen, "buttonSave");
                await Until(() => form.CurrentScreen == null);
                var saved = s_dm.GetCurrencyList().Single(c => c.Name == name);
                Assert.Equal((9.5, DaysSelector.WEEK_DAYS), (saved.OpenTime!.Value.TimeOfDay.TotalHours, saved.WorkingDays!.Value.Selected));
                // Opened again and left untouched, it has nothing to save.
                var again = new CurrencyDetailScreen(saved);
                form.SwitchScreen(again);
                await Until(() => form.ScreenTitle.Contains(" - "));
                // IsDataChanged is private, so it is called through reflection; false means that
                // loading the saved currency into the screen marked nothing as changed.
                Assert.False((bool)typeof(CurrencyDetailScreen).GetMethod("IsDataChanged", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(again, null)!);
                form.CloseForm();
            });
        }

        [Fact]
        public void ChangedRateRepricesTheTransactionsOfDependentPortfolios()
        {
            var usd = NewCurrency((s_d1.AddHours(-1), 0.9m));
            var instrument = NewInstrument(usd, (s_d1.AddHours(-1), 100m));
            PortfolioEntity portfolio = null!;
            OnUi(async () => portfolio = await NewPortfolio(NewCurrency(), (instrument, s_d1, 10, 100)));
            // [0] is the single 0.9 record that NewCurrency saved for usd.
            var rate = s_dm.GetCurrencyHistoryList(new CurrencyHistoryEntity.Filters { CurrencyId = usd.Id }, CurrencyHistoryEntity.OrderBy.DATE, EntityOrder.ASC)[0];
            // As the currency screen saves it: the record, then the converted prices over the edited range.
            rate.AsEditable().SetValue(0.8m).Save(s_dm);
            EntityUtils.RecalculateConvertedPrices(usd, DateTime.MinValue, DateTime.Now, new DataChangedEventArgs());
            var transaction = Transactions(portfolio).Single();
            // 100 × 0.8 = 80 per unit for the transaction and 10 × 80 = 800 for the position,
            // where the old 0.9 rate would have given 90 and 900.
            Assert.Equal((80m, 800m), (transaction.PricePortfolio, transaction.Position.PricePortfolio));
        }

        [Fact]
        public void TheReferenceAndUsedCurrenciesAreNotDeletedAnUnusedOneIsWithItsHistory()
        {
            // Makes sure a reference currency exists, so that the first delete below has one to
            // refuse.
            EnsureReferenceCurrency();
            var used = NewInstrument(NewCurrency()).Currency;
            var unused = NewCurrency((s_d1, 2m));
            Assert.Equal("Reference currency can not be deleted.", ErrorOf(args => EntityUtils.DeleteCurrencyAsync(EntityUtils.GetReferenceCurrency(), args)));
            Assert.StartsWith("The currency is being used by the instrument", ErrorOf(args => EntityUtils.DeleteCurrencyAsync(used, args)));
            Assert.Equal("", ErrorOf(args => EntityUtils.DeleteCurrencyAsync(unused, args)));
            Assert.DoesNotContain(unused, s_dm.GetCurrencyList());
            // The unused currency's rate row of 2 went with it.
            Assert.Empty(s_dm.GetCurrencyHistoryList(new CurrencyHistoryEntity.Filters { CurrencyId = unused.Id }, CurrencyHistoryEntity.OrderBy.DATE, EntityOrder.ASC));
        }

        // ---------------------------------------- Holidays ----------------------------------------

        [Fact]
        public void HolidaysAreAddedAndClonedAndADuplicateDateIsRefused()
        {
            // 1 May of the year before the current one; cloning is expected to add the same day
            // one year later.
            DateTime lastYear = new DateTime(DateTime.Today.Year - 1, 5, 1);
            OnUi(async () =>
            {
                var screen = new HolidayGroupDetailScreen(Entity.NEW_ENTITY_ID, false);
                var form = await Open(screen);
                // The holiday's name box sits under its label, left of the date.
                var nameBox = F<TextBox>(screen, "textBoxHolidayName");
                Assert.Equal(new TableLayoutPanelCellPosition(0, 1), F<TableLayoutPanel>(screen, "tableLayoutPanelHistoryEdit").GetPositionFromControl(nameBox));
                string name = Unique("H");
                F<TextBox>(screen, "textBoxName").Text = name;
                nameBox.Text = "Labour Day";
                F<DateTimePicker>(screen, "dateTimePickerHolidayDate").Value = lastYear;
                // The first add succeeds; the second, with the name and date left unchanged, hits
                // the duplicate-date check.
                Click(screen, "buttonHolidayAdd");
                Assert.Equal("A holiday with this date already exists!", await ClickAndAnswer(screen, "buttonHolidayAdd", "OK"));
                // Answering Yes to the clone prompt copies the holiday to the following year, as
                // the dates compared below show.
                await ClickAndAnswer(screen, "buttonClonePrevious", "Yes");
                Click(screen, "buttonSave");
                await Until(() => form.CurrentScreen == null);
                form.CloseForm();
                var group = s_dm.GetHolidayGroupList().Single(g => g.Name == name);
                // Ordered by date, so lastYear comes before its copy.
                var dates = s_dm.GetHolidayList(new HolidayEntity.Filters { HolidayGroupId = group.Id }, HolidayEntity.OrderBy.DATE).Select(h => h.Date);
                Assert.Equal(new[] { lastYear, lastYear.AddYears(1) }, dates);
            });
        }

        [Fact]
        public void AHolidayGroupOfAMarketIsNotDeletedAnUnusedOneIsWithItsHolidays()
        {
            // used becomes the holiday group of the market made on the next line; unused belongs
            // to no market.
            var used = NewHolidayGroup();
            NewMarket(used);
            var unused = NewHolidayGroup();
            Assert.StartsWith("The holiday group is being used by the market", ErrorOf(args => EntityUtils.DeleteHolidayGroupAsync(used, args)));
            Assert.Equal("", ErrorOf(args => EntityUtils.DeleteHolidayGroupAsync(unused, args)));
            Assert.DoesNotContain(unused, s_dm.GetHolidayGroupList());
            // Deleting the unused group also took its holiday.
            Assert.Empty(s_dm.GetHolidayList(new HolidayEntity.Filters { HolidayGroupId = unused.Id }, HolidayEntity.OrderBy.DATE));
        }
    }
}
