/*
 * Shows one instrument in an editable form: its short name, name, market and currency, plus a grid
 * of its price history that can be added to, modified and deleted. A constructor only records
 * which entity to show. LoadDataAsync must run next: it reads the instrument, currency and market
 * lists under a read lock, fills the controls and subscribes to the app-wide DataChanged event.
 * History edits are kept only in memory, in _modifiedHistory and _deletedHistory, until SaveAsync
 * writes them together with the instrument in one transaction under a write lock. Changes that
 * other screens report arrive through a DataUpdateQueue and are merged into the open form by
 * UpdateData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Globalization;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;

namespace ZaldeTia.UI.Screen
{
    [System.ComponentModel.ToolboxItem(false)]
    public class InstrumentDetailScreen : UserControl, IEntityScreen<InstrumentEntity>, ICloseableScreen
    {
        public UserControl UserControl { get { return this; } }
        public IScreen PreviousScreen { get => _previousScreen; set => _previousScreen = value; }
        public InstrumentEntity DisplayedEntity { get => _displayedEntity; }
        public IFormBase BaseForm { get; set; } = null;

        private IScreen _previousScreen;
        private InstrumentEntity _displayedEntity;
        /// <summary>
        /// False only for the id-only constructor with needLoad set, and tells LoadDataAsync to
        /// fetch the full entity before filling the form.
        /// </summary>
        private bool _isEntityLoaded = false;

        private List<CurrencyEntity> _currencies;
        private List<MarketEntity> _markets;
        private InstrumentHistoryDataGridFiller _historyFiller;

        /// <summary>
        /// History rows added or modified in the grid but not yet saved; SaveModifiedHistory writes
        /// them in list order.
        /// </summary>
        private readonly List<EditableInstrumentHistoryEntity> _modifiedHistory = new List<EditableInstrumentHistoryEntity>();
        /// <summary>
        /// Stored history rows removed in the grid; unsaved new rows never enter this list, because
        /// they have nothing to delete in the database.
        /// </summary>
        private readonly List<InstrumentHistoryEntity> _deletedHistory = new List<InstrumentHistoryEntity>();

        /// <summary>
        /// Runs UpdateData for DataChanged events that App_DataChanged hands over; disposed
        /// together with the screen.
        /// </summary>
        private readonly DataUpdateQueue _dataUpdateQueue;
        /// <summary>
        /// One key serves both to load the grid's column configuration and to save it back after a
        /// column is resized.
        /// </summary>
        private static readonly string HISTORY_TABLE_ID = "instrument-detail-history";

        private System.ComponentModel.IContainer components = null;

        private GroupBox panelBasicInfo;
        private Panel panelButtons;
        private MultiLevelDataGridView multiLevelDataGridViewHistory;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelShortName;
        private Label labelName;
        private Label labelMarket;
        private Label labelCurrency;
        private TextBox textBoxShortName;
        private TextBox textBoxName;
        private ComboBox comboBoxCurrency;
        private Button buttonCancel;
        private Button buttonSave;
        private GroupBox panelHistory;
        private TableLayoutPanel tableLayoutPanelHistoryEdit;
        private Label labelHistoryDate;
        private Label labelHistoryPrice;
        private DateTimePicker dateTimePickerHistoryDate;
        private Panel panelHistoryControls;
        private TextBox textBoxHistoryPrice;
        private Button buttonHistoryAdd;
        private Button buttonHistoryUpdate;
        private Button buttonHistoryDelete;
        private ComboBox comboBoxMarket;
        private Button buttonDownloaderSettings;
        private Panel panelWrapper;

        private InstrumentDetailScreen()
        {
            // Must run first, because every later line here uses controls that it creates.
            InitializeComponent();

            // The custom format joins the current culture's short date and short time patterns, so
            // one picker edits both date and time.
            dateTimePickerHistoryDate.CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            // Subtracts the current seconds so the starting value holds whole minutes;
            // milliseconds are left as they are.
            dateTimePickerHistoryDate.Value = dateTimePickerHistoryDate.Value.AddSeconds(-dateTimePickerHistoryDate.Value.Second);

            // Values will be initialized in LoadData method ///

            _displayedEntity = null;
            _historyFiller = null;
            _currencies = null;
            _markets = null;
            // The queue gets this control and UpdateData as its callback; it is built here so that
            // Dispose always has a queue to dispose.
            _dataUpdateQueue = new DataUpdateQueue(this, UpdateData);
        }

        /// <summary>
        /// Takes an entity that is already loaded, so LoadDataAsync only reads the currency and
        /// market lists and the history.
        /// </summary>
        public InstrumentDetailScreen(InstrumentEntity entity, IScreen previousScreen = null) : this()
        {
            _previousScreen = previousScreen;
            _displayedEntity = entity;
            _isEntityLoaded = true;
        }

        /// <summary>
        /// Starts from only an id; with needLoad true, LoadDataAsync replaces this placeholder with
        /// the stored entity or fails when no row has that id.
        /// </summary>
        public InstrumentDetailScreen(long id, bool needLoad = true, IScreen previousScreen = null) : this()
        {
            _previousScreen = previousScreen;
            _displayedEntity = InstrumentEntity.Create(id);
            _isEntityLoaded = !needLoad;
        }

        public async Task LoadDataAsync()
        {
            BaseForm.ScreenTitle = "Instrument";

            Exception exception = null;

            // All the reading runs inside the loading dialog. Any exception is caught here and
            // reported only after the dialog has closed.
            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    Utils.ExecuteInLock(LockType.READ, () =>
                    {
                        IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;

                        if (!_isEntityLoaded)
                        {
                            // Filters on the id alone and takes the first row; an empty result is
                            // turned into an exception, so the load fails and the screen closes.
                            IList<InstrumentEntity> list = dataManager.GetInstrumentList(new InstrumentEntity.Filters() { Id = _displayedEntity.Id });
                            if (list.Count == 0)
                            {
                                throw new InvalidOperationException($"Instrument with id {_displayedEntity.Id} was not found in database.");
                            }
                            _displayedEntity = list[0];
                        }

                        _currencies = dataManager.GetCurrencyList();
                        _markets = dataManager.GetMarketList();
                    });

                    // A new filler is built for whichever entity is current at this point, so
                    // after a reload it belongs to the stored instance. Wait() blocks inside the
                    // loading callback until the history rows are in.
                    _historyFiller = new InstrumentHistoryDataGridFiller(_displayedEntity);
                    _historyFiller.LoadAsync().Wait();
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }, "Loading the instrument");

            // On failure the screen returns to the previous screen before the event subscription
            // below, so a screen that failed to load never receives DataChanged.
            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred while loading the data: " + exception.Message);
                CloseScreen();
                return;
            }

            // Subscribing only after a successful load means App_DataChanged always finds
            // _historyFiller and the lists set; Dispose removes the handler again.
            IZaldeTiaApp.Instance.DataChanged += App_DataChanged;
            FillGuiBasicInfo();
            FillGuiHistory();
        }

        // Fill fields from _displayedEntity ///////////////////////////////////

        private void FillGuiBasicInfo()
        {
            BaseForm.ScreenTitle = "Instrument - " + (_displayedEntity.Name == "" ? "new" : _displayedEntity.Name);

            textBoxShortName.Text = _displayedEntity.ShortName;
            textBoxName.Text = _displayedEntity.Name;
            FillGuiMarket(_displayedEntity.Market);
            FillGuiCurrency(_displayedEntity.Currency);

            UpdateControlsStates();
        }

        private void FillGuiMarket(MarketEntity selected)
        {
            // The source is cleared before it is set again because the refresh code passes the
            // same list object after changing it in place, and assigning the same object again
            // would not rebind the items.
            comboBoxMarket.DataSource = null;
            comboBoxMarket.DataSource = _markets;
            // When GetNewEntityAsNull returns null, no item is selected and SelectedIndex stays at
            // -1, which ValidateData rejects.
            comboBoxMarket.SelectedItem = selected.GetNewEntityAsNull();
        }

        private void FillGuiCurrency(CurrencyEntity selected)
        {
            comboBoxCurrency.DataSource = null;
            comboBoxCurrency.DataSource = _currencies;
            comboBoxCurrency.SelectedItem = selected.GetNewEntityAsNull();
        }

        private void FillGuiHistory()
        {
            // The stored column layout is applied before the filler is attached.
            multiLevelDataGridViewHistory.Config = IZaldeTiaApp.Instance.Configuration.GetTableConfig(HISTORY_TABLE_ID);
            multiLevelDataGridViewHistory.DataGridFiller = _historyFiller;
            UpdateControlsStates();
        }

        // Data change and validation handling ///////////////////////////////////////////////

        private bool IsDataChanged()
        {
            // The form counts as changed when any basic field differs or any history edit or
            // deletion is waiting, and this decides whether closing asks about unsaved changes.
            return IsBasicDataChanged() || (_modifiedHistory.Count > 0) || (_deletedHistory.Count > 0);
        }

        private bool IsBasicDataChanged()
        {
            // Market and currency are compared by Id with null-conditional access, so an empty
            // selection matches only when the entity's value also comes back as null.
            bool isDataChanged = _displayedEntity.ShortName != textBoxShortName.Text ||
                                 _displayedEntity.Name != textBoxName.Text ||
                                 _displayedEntity.Market.GetNewEntityAsNull()?.Id != ((MarketEntity)comboBoxMarket.SelectedItem)?.Id ||
                                 _displayedEntity.Currency.GetNewEntityAsNull()?.Id != ((CurrencyEntity)comboBoxCurrency.SelectedItem)?.Id;
            return isDataChanged;
        }

        private bool ValidateData()
        {
            // Checks run in this order and stop at the first failure, so the user sees one message
            // at a time; text made only of spaces counts as empty because of Trim.
            if (textBoxName.Text.Trim().Length == 0)
            {
                ScreenUtils.ShowInvalidInputMessageBox("Instrument's name can not be empty!");
                return false;
            }
            else if (textBoxShortName.Text.Trim().Length == 0)
            {
                ScreenUtils.ShowInvalidInputMessageBox("Instrument's short name can not be empty!");
                return false;
            }
            else if (comboBoxMarket.SelectedIndex == -1)
            {
                ScreenUtils.ShowInvalidInputMessageBox("Instrument's market has to be selected!");
                return false;
            }
            else if (comboBoxCurrency.SelectedIndex == -1)
            {
                ScreenUtils.ShowInvalidInputMessageBox("Instrument's currency has to be selected!");
                return false;
            }
            return true;
        }

        private bool ValidateHistoryData()
        {
            string valueStr = textBoxHistoryPrice.Text.Trim();
            decimal value;
            // TryParse uses the current culture, the same as the later decimal.Parse calls on the
            // same trimmed text, so a value that passes here also parses there. Zero is accepted;
            // only negative values are rejected.
            if (valueStr.Length == 0 || !decimal.TryParse(valueStr, out value))
            {
                ScreenUtils.ShowInvalidInputMessageBox("Entered price is not a valid decimal number!");
                return false;
            }
            else if (value < 0)
            {
                ScreenUtils.ShowInvalidInputMessageBox("Entered price can not be negative!");
                return false;
            }

            // Compared with the local clock, so a record dated later in the current minute is
            // still rejected.
            if (dateTimePickerHistoryDate.Value > DateTime.Now)
            {
                ScreenUtils.ShowInvalidInputMessageBox("You can not enter a future record!");
                return false;
            }

            return true;
        }

        private async Task<bool> SaveAsync()
        {
            // Validation comes before the change check, so invalid input blocks saving even when
            // nothing changed. An unchanged, valid form returns true and writes nothing.
            if (!ValidateData()) return false;
            if (!IsDataChanged()) return true;

            // The stored price starts as the value of the first row in the history filler, or 0
            // when the grid has no rows.
            EditableInstrumentEntity editableInstrumentEntity = _displayedEntity.AsEditable()
                .SetName(textBoxName.Text)
                .SetShortName(textBoxShortName.Text)
                .SetMarket((MarketEntity)comboBoxMarket.SelectedItem)
                .SetCurrency((CurrencyEntity)comboBoxCurrency.SelectedItem)
                .SetPrice(_historyFiller.GetSourceEntity(0)?.Value ?? 0);

            // Read before Save, because the change type reported below has to describe the entity
            // as it was before this save.
            bool isNew = editableInstrumentEntity.IsNew;
            Exception exception = null;
            DataChangedEventArgs dataChangedArgs = new DataChangedEventArgs();

            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    Utils.ExecuteInLock(LockType.WRITE, () =>
                    {
                        IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;

                        // The instrument and all history changes are written in one transaction,
                        // so a failure in any of them throws out to the catch and the error box
                        // below.
                        dataManager.ExecuteInTransaction(() =>
                        {
                            if (!isNew)
                            {
                                // For an existing instrument, the newest stored history record
                                // wins when it is later than the first grid row and not pending
                                // deletion. Example: the grid's first row is dated day 2 with
                                // value 10 and the stored newest is dated day 3 with value 12, so
                                // the price becomes 12.
                                InstrumentHistoryEntity storedHistoryEntity = dataManager.GetInstrumentHistoryList(new InstrumentHistoryEntity.Filters() { InstrumentId = editableInstrumentEntity.Id }, order: EntityOrder.DESC, maxResults: 1).FirstOrDefault();
                                if (storedHistoryEntity != null && !_deletedHistory.Contains(storedHistoryEntity) && storedHistoryEntity.Date > (_historyFiller.GetSourceEntity(0)?.Date ?? DateTime.MinValue))
                                    editableInstrumentEntity.SetPrice(storedHistoryEntity.Value);
                            }

                            editableInstrumentEntity.Save(dataManager);
                            // After Save the form points at the saved base entity, which the
                            // change notification below reports.
                            _displayedEntity = editableInstrumentEntity.BaseEntity;

                            // Deletions are written before modifications.
                            SaveDeletedHistory(dataChangedArgs);
                            SaveModifiedHistory(dataChangedArgs);
                        });

                        dataChangedArgs.AddChangedEntity(editableInstrumentEntity.BaseEntity, isNew ? DataChangeType.ADDITION : DataChangeType.MODIFICATION);
                        // The notification is sent after the transaction has completed but while
                        // the write lock is still held; sender is this screen, so App_DataChanged
                        // here ignores it.
                        EntityUtils.NotifyDataChange(this, dataChangedArgs);
                    });
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }, "Saving");

            // Errors return false, so the Save and Cancel handlers leave the screen open with the
            // user's input still in place.
            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred while saving the data: " + exception.Message);
                return false;
            }

            return true;
        }

        private void SaveModifiedHistory(DataChangedEventArgs dataChangedEventArgs)
        {
            IDataManager dm = IZaldeTiaApp.Instance.DataManager;
            foreach (EditableInstrumentHistoryEntity modifiedEntity in _modifiedHistory)
            {
                // Read before Save, so the reported change type is ADDITION for a row that was new
                // before this save and MODIFICATION otherwise.
                bool isNew = modifiedEntity.IsNew;
                modifiedEntity.Save(dm);
                dataChangedEventArgs.AddChangedEntity(modifiedEntity.BaseEntity, isNew ? DataChangeType.ADDITION : DataChangeType.MODIFICATION);
            }
        }

        private void SaveDeletedHistory(DataChangedEventArgs dataChangedEventArgs)
        {
            IDataManager dm = IZaldeTiaApp.Instance.DataManager;

            foreach (InstrumentHistoryEntity deletedEntity in _deletedHistory)
            {
                deletedEntity.Delete(dm);
            }

            // All deleted rows are reported in one call, after every Delete in the loop has
            // succeeded.
            dataChangedEventArgs.AddChangedEntities(_deletedHistory, DataChangeType.REMOVAL);
        }

        public async Task<bool> PrepareCloseAsync()
        {
            // Without changes no box is shown and the result counts as No, so closing goes ahead
            // at once. Yes closes only when the save succeeds; Cancel and any other result keep
            // the screen open.
            DialogResult result = IsDataChanged() ? ScreenUtils.ShowUnsavedChangesMessageBox() : DialogResult.No;
            switch (result)
            {
                case DialogResult.Yes: return await SaveAsync();
                case DialogResult.No: return true;
                case DialogResult.Cancel: return false;
                default: return false;
            }
        }

        // Screen methods ////////////////////////////////////////////////////////

        public void CloseScreen() => BaseForm.SwitchScreen(_previousScreen, true, false);

        // GUI state manipulation ///////////////////////////////////////////

        private void UpdateControlsStates()
        {
            // Once history has rows, the currency is locked, which matches the warning shown in
            // buttonHistoryAdd_Click before the first row is added.
            bool historyContendsData = _historyFiller.RowCount != 0;
            bool singleSelectedInHistoryGrid = multiLevelDataGridViewHistory.SelectedIndices.Count == 1;
            bool anySelectedInHistoryGrid = multiLevelDataGridViewHistory.SelectedIndices.Count > 0;
            bool allSelectedInHistoryAreFromUser = anySelectedInHistoryGrid && IsAllSelectedItemFromSource(HistorySource.MANUAL);
            bool allSelectedInHistoryAreNotComputed = anySelectedInHistoryGrid && IsAllSelectedItemFromSource(HistorySource.MANUAL, HistorySource.DOWNLOAD);

            comboBoxCurrency.Enabled = !historyContendsData;
            // Modify needs exactly one selected row, and that row must be a manual one.
            buttonHistoryUpdate.Enabled = singleSelectedInHistoryGrid & allSelectedInHistoryAreFromUser;
            // Delete is allowed for any number of selected rows if every one of them is manual or
            // downloaded; a selection that includes a row from any other source disables it.
            buttonHistoryDelete.Enabled = allSelectedInHistoryAreNotComputed;
            // The downloader dialog is opened with the instrument's id, so it stays disabled for
            // an instrument that has not been saved yet.
            buttonDownloaderSettings.Enabled = !_displayedEntity.IsNew;
        }

        private bool IsAllSelectedItemFromSource(params HistorySource[] source)
        {
            return ScreenUtils.IsAllSelectedHistoryItemFromSource<InstrumentHistoryEntity>(multiLevelDataGridViewHistory, _historyFiller, source);
        }

        // Data manipulation /////////////////////////////////////////////////////////////

        private static void SortCurrenciesByShortName(List<CurrencyEntity> currencies)
        {
            // Keeps the currency list in order after ScreenUtils.UpdateEntityListAfterDataChange
            // has changed it; the comparison uses the current culture and ignores case.
            currencies.Sort((CurrencyEntity a, CurrencyEntity b) => string.Compare(a.ShortName, b.ShortName, StringComparison.CurrentCultureIgnoreCase));
        }

        private static void SortMarketsByName(List<MarketEntity> markets)
        {
            markets.Sort((MarketEntity a, MarketEntity b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
        }

        // GUI Event Handling //////////////////////////////////////////////

        private async void buttonSave_Click(object sender, EventArgs e)
        {
            // The screen closes only when SaveAsync returns true; validation failures and save
            // errors leave it open.
            if (await SaveAsync()) CloseScreen();
        }

        private async void buttonCancel_Click(object sender, EventArgs e)
        {
            if (await PrepareCloseAsync()) CloseScreen();
        }

        private void buttonDownloaderSettings_Click(object sender, EventArgs e)
        {
            WindowManager.Instance.ShowAsDialog(new DownloaderTaskListDialog(_displayedEntity.Id, EntityType.INSTRUMENT));
        }

        ////////////////////////////////////////////////////////////////////////////

        private void textBoxHistoryPrice_Enter(object sender, EventArgs e)
        {
            // Selects the existing price when the box gets focus, so typing replaces the old value
            // instead of adding to it.
            textBoxHistoryPrice.SelectAll();
        }

        private void buttonHistoryAdd_Click(object sender, EventArgs e)
        {
            // A currency has to be chosen before the first history row, because adding rows locks
            // the currency box.
            if (comboBoxCurrency.SelectedValue == null)
            {
                MessageBox.Show("You have to choose instrument's currency first.", "Reference currency not set", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (!ValidateHistoryData()) return;

            if (_historyFiller.RowCount == 0)
            {
                // Asked only for the first row, because that is the row that makes
                // UpdateControlsStates disable the currency box.
                DialogResult currencyResult = MessageBox.Show("Once you add the first item to your instrument history, you will no longer be able to change the currency. Do you want to continue?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (currencyResult != DialogResult.Yes) return;
            }

            EditableInstrumentHistoryEntity editableEntity = InstrumentHistoryEntity.CreateNew()
                .AsEditable()
                .SetDate(dateTimePickerHistoryDate.Value)
                .SetValue(decimal.Parse(textBoxHistoryPrice.Text.Trim()))
                .SetInstrument(_displayedEntity)
                .SetSourceType(HistorySource.MANUAL);

            // The row index returned by Add is used to select the new row after the grid has
            // refreshed.
            int row = _historyFiller.Add(editableEntity);
            _modifiedHistory.Add(editableEntity);
            multiLevelDataGridViewHistory.RefreshData();
            multiLevelDataGridViewHistory.SelectedIndices = new int[] { row };
            UpdateControlsStates();
            // Focus goes back to the date picker so the next record can be entered straight away.
            dateTimePickerHistoryDate.Focus();
        }

        private void buttonHistoryUpdate_Click(object sender, EventArgs e)
        {
            InstrumentHistoryEntity selected = ScreenUtils.GetSingleSelectedItem<InstrumentHistoryEntity>(multiLevelDataGridViewHistory, _historyFiller);

            // Input is validated before the selection is checked, so invalid input shows its
            // message even when no row is selected.
            if (!ValidateHistoryData() || selected == null) return;

            EditableInstrumentHistoryEntity editableEntity = selected.AsEditable()
                .SetDate(dateTimePickerHistoryDate.Value)
                .SetValue(decimal.Parse(textBoxHistoryPrice.Text.Trim()))
                .SetInstrument(_displayedEntity)
                .SetSourceType(HistorySource.MANUAL);

            // The edited row is tagged MANUAL whatever its earlier source was.
            int row = _historyFiller.Update(editableEntity);
            // Removing the entity before adding it again keeps one pending copy of the row however
            // many times it is modified.
            _modifiedHistory.Remove(editableEntity);
            _modifiedHistory.Add(editableEntity);
            multiLevelDataGridViewHistory.RefreshData();
            multiLevelDataGridViewHistory.SelectedIndices = new int[] { row };
            dateTimePickerHistoryDate.Focus();
        }

        private void buttonHistoryDelete_Click(object sender, EventArgs e)
        {
            ICollection<InstrumentHistoryEntity> selectedEntities = ScreenUtils.GetSelectedItems<InstrumentHistoryEntity>(multiLevelDataGridViewHistory, _historyFiller);
            if (selectedEntities.Count == 0) return;

            DialogResult result = MessageBox.Show("Do you really want to remove " + (selectedEntities.Count == 1 ? "the record" : $"{selectedEntities.Count} records") + "?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result != DialogResult.Yes) return;

            foreach (InstrumentHistoryEntity historyEntity in selectedEntities)
            {
                // Only stored rows are queued for deletion. Editable rows are also taken out of
                // the pending list, so an unsaved addition simply disappears. Example message: one
                // row gives "the record", three give "3 records".
                if (!historyEntity.IsNew) _deletedHistory.Add(historyEntity);
                if (historyEntity is EditableInstrumentHistoryEntity editableEntity)
                {
                    _modifiedHistory.Remove(editableEntity);
                }
                _historyFiller.Remove(historyEntity);
            }

            multiLevelDataGridViewHistory.RefreshData();
            UpdateControlsStates();
        }

        private void multiLevelDataGridViewHistory_SelectionChanged(object sender, MultiLevelDataGridViewMultipleRowEventArgs e)
        {
            UpdateControlsStates();

            // Only a single selected row is copied into the date and price editors, so that Modify
            // starts from that row's values.
            if (multiLevelDataGridViewHistory.SelectedIndices.Count != 1)
            {
                return;
            }

            InstrumentHistoryEntity entity = ScreenUtils.GetSingleSelectedItem<InstrumentHistoryEntity>(multiLevelDataGridViewHistory, _historyFiller);
            if (entity == null)
            {
                return;
            }

            dateTimePickerHistoryDate.Value = entity.Date;
            textBoxHistoryPrice.Text = entity.Value.ToString();
        }

        private void multiLevelDataGridViewHistory_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            IZaldeTiaApp.Instance.Configuration.SaveTableConfig(HISTORY_TABLE_ID, multiLevelDataGridViewHistory.Config);
        }

        private void App_DataChanged(object sender, DataChangedEventArgs e)
        {
            // Ignores notifications this screen sent itself from SaveAsync, and any that arrive
            // before the window handle exists.
            if (sender == this || !IsHandleCreated) return;
            _dataUpdateQueue.Process(e);
        }

        private async Task UpdateData(DataChangedEventArgs e)
        {
            try
            {
                // The grid selection is saved before any list changes, so RefreshDataAsync can
                // restore it afterwards.
                var state = new OnDataChagedRefreshState()
                {
                    SelectionSnapshot = multiLevelDataGridViewHistory.MakeSelectionSnapshot()
                };

                // The checks run left to right and stop at the first false. Of the four, only
                // CheckInstrumentChanged returns false, when the instrument has been removed, and
                // that closes the screen.
                if (!CheckInstrumentChanged(e, ref state) || !CheckInstrumentHistoryChanged(e, ref state) || !CheckCurrencyChanged(e, ref state) || !CheckMarketChanged(e, ref state))
                {
                    CloseScreen();
                    return;
                }

                await RefreshAfterDataChangeAsync(state);
            }
            catch (Exception e2)
            {
                // Any exception during the merge closes the screen rather than leave it showing
                // partly merged data.
                ScreenUtils.ShowErrorMessageBox("An error occured during refresh. Screen will be closed to prevent data corruption.\n" + e2.Message);
                CloseScreen();
            }
        }

        private bool CheckInstrumentChanged(DataChangedEventArgs e, ref OnDataChagedRefreshState state)
        {
            if (e.GetChangedEntities<InstrumentEntity>(DataChangeType.MODIFICATION).Contains(DisplayedEntity))
            {
                // With unsaved local edits the user decides: No keeps the local values and skips
                // the refresh; Yes, or having no local edits, reloads the basic fields.
                if (IsBasicDataChanged())
                {
                    DialogResult result = MessageBox.Show("Instrument was changed by other control! Do you want to reload data and lose changes you made here?", "Instrument changed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result != DialogResult.Yes) return true;
                }
                state.BasicInfoNeedRefresh = true;
            }
            else if (e.GetChangedEntities<InstrumentEntity>(DataChangeType.REMOVAL).Contains(DisplayedEntity))
            {
                ScreenUtils.ShowErrorMessageBox("Instrument was deleted by other control! The screen will be closed.");
                return false;
            }
            return true;
        }

        private bool CheckInstrumentHistoryChanged(DataChangedEventArgs e, ref OnDataChagedRefreshState state)
        {
            if (e.IsEntityTypeChanged<InstrumentHistoryEntity>())
            {
                state.HistoryNeedRefresh = true;
                // ScreenUtils merges the change into the filler, using the predicate to keep only
                // rows of this instrument and passing both pending lists.
                ScreenUtils.UpdateDataGridFillerAfterDataChange(_historyFiller, e, h => h.Instrument == _displayedEntity, _modifiedHistory, _deletedHistory, "Instrument history");
            }
            return true;
        }

        private bool CheckCurrencyChanged(DataChangedEventArgs e, ref OnDataChagedRefreshState state)
        {
            if (e.IsEntityTypeChanged<CurrencyEntity>())
            {
                state.CurrencyNeedRefresh = true;
                ScreenUtils.UpdateEntityListAfterDataChange(_currencies, e);
                SortCurrenciesByShortName(_currencies);

                // When the selected currency itself was modified, the history grid is redrawn as
                // well as the currency list.
                if (e.GetChangedEntities<CurrencyEntity>(DataChangeType.MODIFICATION).Contains((CurrencyEntity)comboBoxCurrency.SelectedItem))
                {
                    state.HistoryNeedRefresh = true;
                }
            }
            return true;
        }

        private bool CheckMarketChanged(DataChangedEventArgs e, ref OnDataChagedRefreshState state)
        {
            if (e.IsEntityTypeChanged<MarketEntity>())
            {
                state.MarketNeedRefresh = true;
                ScreenUtils.UpdateEntityListAfterDataChange(_markets, e);
                SortMarketsByName(_markets);
            }
            return true;
        }

        private async Task RefreshAfterDataChangeAsync(OnDataChagedRefreshState state)
        {
            // FillGuiBasicInfo rebinds both combo boxes itself, so the separate market or currency
            // refill is used only when the basic info is not refreshed.
            if (state.BasicInfoNeedRefresh)
            {
                FillGuiBasicInfo();
            }
            else
            {
                if (state.MarketNeedRefresh)
                {
                    FillGuiMarket(_displayedEntity.Market);
                }
                else if (state.CurrencyNeedRefresh)
                {
                    FillGuiCurrency(_displayedEntity.Currency);
                }
            }

            if (state.HistoryNeedRefresh)
            {
                // The snapshot taken in UpdateData restores the user's selection after the grid is
                // redrawn.
                await multiLevelDataGridViewHistory.RefreshDataAsync(state.SelectionSnapshot);
            }

            UpdateControlsStates();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the app-wide handler so the app stops calling this screen after
                // disposal; the queue is disposed with it.
                IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
                _dataUpdateQueue.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and wires their event handlers. The currency box starts
        /// disabled and UpdateControlsStates enables it later, and the empty custom date format
        /// here is replaced by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            TableConfig tableConfig = new TableConfig();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentDetailScreen));
            panelBasicInfo = new GroupBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            labelShortName = new Label();
            labelName = new Label();
            labelMarket = new Label();
            labelCurrency = new Label();
            textBoxShortName = new TextBox();
            textBoxName = new TextBox();
            comboBoxCurrency = new ComboBox();
            comboBoxMarket = new ComboBox();
            buttonDownloaderSettings = new Button();
            panelButtons = new Panel();
            buttonSave = new Button();
            buttonCancel = new Button();
            multiLevelDataGridViewHistory = new MultiLevelDataGridView();
            panelHistory = new GroupBox();
            panelHistoryControls = new Panel();
            tableLayoutPanelHistoryEdit = new TableLayoutPanel();
            labelHistoryDate = new Label();
            labelHistoryPrice = new Label();
            dateTimePickerHistoryDate = new DateTimePicker();
            textBoxHistoryPrice = new TextBox();
            buttonHistoryAdd = new Button();
            buttonHistoryUpdate = new Button();
            buttonHistoryDelete = new Button();
            panelWrapper = new Panel();
            panelBasicInfo.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            panelButtons.SuspendLayout();
            panelHistory.SuspendLayout();
            panelHistoryControls.SuspendLayout();
            tableLayoutPanelHistoryEdit.SuspendLayout();
            panelWrapper.SuspendLayout();
            SuspendLayout();
            // 
            // panelBasicInfo
            // 
            panelBasicInfo.AutoSize = true;
            panelBasicInfo.Controls.Add(tableLayoutPanel1);
            panelBasicInfo.Dock = DockStyle.Top;
            panelBasicInfo.Location = new System.Drawing.Point(0, 0);
            panelBasicInfo.Name = "panelBasicInfo";
            panelBasicInfo.Size = new System.Drawing.Size(545, 140);
            panelBasicInfo.TabIndex = 0;
            panelBasicInfo.TabStop = false;
            panelBasicInfo.Text = "Instrument's basic information";
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.ColumnCount = 4;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.Controls.Add(labelShortName, 0, 0);
            tableLayoutPanel1.Controls.Add(labelName, 0, 1);
            tableLayoutPanel1.Controls.Add(labelMarket, 0, 2);
            tableLayoutPanel1.Controls.Add(labelCurrency, 0, 3);
            tableLayoutPanel1.Controls.Add(textBoxShortName, 1, 0);
            tableLayoutPanel1.Controls.Add(textBoxName, 1, 1);
            tableLayoutPanel1.Controls.Add(comboBoxCurrency, 1, 3);
            tableLayoutPanel1.Controls.Add(comboBoxMarket, 1, 2);
            tableLayoutPanel1.Controls.Add(buttonDownloaderSettings, 3, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(3, 19);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 4;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.Size = new System.Drawing.Size(539, 118);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // labelShortName
            // 
            labelShortName.AutoSize = true;
            labelShortName.Dock = DockStyle.Fill;
            labelShortName.Location = new System.Drawing.Point(3, 0);
            labelShortName.Name = "labelShortName";
            labelShortName.Size = new System.Drawing.Size(73, 31);
            labelShortName.TabIndex = 0;
            labelShortName.Text = "Short Name:";
            labelShortName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelName
            // 
            labelName.AutoSize = true;
            labelName.Dock = DockStyle.Fill;
            labelName.Location = new System.Drawing.Point(3, 31);
            labelName.Name = "labelName";
            labelName.Size = new System.Drawing.Size(73, 29);
            labelName.TabIndex = 2;
            labelName.Text = "Name:";
            labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelMarket
            // 
            labelMarket.AutoSize = true;
            labelMarket.Dock = DockStyle.Fill;
            labelMarket.Location = new System.Drawing.Point(3, 60);
            labelMarket.Name = "labelMarket";
            labelMarket.Size = new System.Drawing.Size(73, 29);
            labelMarket.TabIndex = 4;
            labelMarket.Text = "Market:";
            labelMarket.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelCurrency
            // 
            labelCurrency.AutoSize = true;
            labelCurrency.Dock = DockStyle.Fill;
            labelCurrency.Location = new System.Drawing.Point(3, 89);
            labelCurrency.Name = "labelCurrency";
            labelCurrency.Size = new System.Drawing.Size(73, 29);
            labelCurrency.TabIndex = 6;
            labelCurrency.Text = "Currency:";
            labelCurrency.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxShortName
            // 
            textBoxShortName.Dock = DockStyle.Fill;
            textBoxShortName.Location = new System.Drawing.Point(82, 3);
            textBoxShortName.Name = "textBoxShortName";
            textBoxShortName.Size = new System.Drawing.Size(121, 23);
            textBoxShortName.TabIndex = 1;
            // 
            // textBoxName
            // 
            textBoxName.Dock = DockStyle.Fill;
            textBoxName.Location = new System.Drawing.Point(82, 34);
            textBoxName.Name = "textBoxName";
            textBoxName.Size = new System.Drawing.Size(121, 23);
            textBoxName.TabIndex = 3;
            // 
            // comboBoxCurrency
            // 
            comboBoxCurrency.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxCurrency.Enabled = false;
            comboBoxCurrency.FormattingEnabled = true;
            comboBoxCurrency.Location = new System.Drawing.Point(82, 92);
            comboBoxCurrency.Name = "comboBoxCurrency";
            comboBoxCurrency.Size = new System.Drawing.Size(121, 23);
            comboBoxCurrency.TabIndex = 7;
            // 
            // comboBoxMarket
            // 
            comboBoxMarket.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxMarket.FormattingEnabled = true;
            comboBoxMarket.Location = new System.Drawing.Point(82, 63);
            comboBoxMarket.Name = "comboBoxMarket";
            comboBoxMarket.Size = new System.Drawing.Size(121, 23);
            comboBoxMarket.TabIndex = 5;
            // 
            // buttonDownloaderSettings
            // 
            buttonDownloaderSettings.AutoSize = true;
            buttonDownloaderSettings.Location = new System.Drawing.Point(411, 3);
            buttonDownloaderSettings.Name = "buttonDownloaderSettings";
            buttonDownloaderSettings.Size = new System.Drawing.Size(125, 25);
            buttonDownloaderSettings.TabIndex = 8;
            buttonDownloaderSettings.Text = "Downloader settings";
            buttonDownloaderSettings.UseVisualStyleBackColor = true;
            buttonDownloaderSettings.Click += buttonDownloaderSettings_Click;
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(buttonSave);
            panelButtons.Controls.Add(buttonCancel);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Location = new System.Drawing.Point(0, 329);
            panelButtons.Name = "panelButtons";
            panelButtons.Size = new System.Drawing.Size(545, 42);
            panelButtons.TabIndex = 2;
            // 
            // buttonSave
            // 
            buttonSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonSave.Location = new System.Drawing.Point(380, 10);
            buttonSave.Name = "buttonSave";
            buttonSave.Size = new System.Drawing.Size(75, 23);
            buttonSave.TabIndex = 0;
            buttonSave.Text = "Save";
            buttonSave.UseVisualStyleBackColor = true;
            buttonSave.Click += buttonSave_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonCancel.Location = new System.Drawing.Point(461, 10);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 1;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // multiLevelDataGridViewHistory
            // 
            multiLevelDataGridViewHistory.Config = tableConfig;
            multiLevelDataGridViewHistory.DataGridFiller = null;
            multiLevelDataGridViewHistory.Dock = DockStyle.Fill;
            multiLevelDataGridViewHistory.Location = new System.Drawing.Point(3, 73);
            multiLevelDataGridViewHistory.MultiSelect = true;
            multiLevelDataGridViewHistory.Name = "multiLevelDataGridViewHistory";
            multiLevelDataGridViewHistory.SelectedIndices = (IList<int>)resources.GetObject("multiLevelDataGridViewHistory.SelectedIndices");
            multiLevelDataGridViewHistory.Size = new System.Drawing.Size(539, 113);
            multiLevelDataGridViewHistory.TabIndex = 1;
            multiLevelDataGridViewHistory.SelectionChanged += multiLevelDataGridViewHistory_SelectionChanged;
            multiLevelDataGridViewHistory.ColumnWidthChanged += multiLevelDataGridViewHistory_ColumnWidthChanged;
            // 
            // panelHistory
            // 
            panelHistory.Controls.Add(multiLevelDataGridViewHistory);
            panelHistory.Controls.Add(panelHistoryControls);
            panelHistory.Dock = DockStyle.Fill;
            panelHistory.Location = new System.Drawing.Point(0, 140);
            panelHistory.Name = "panelHistory";
            panelHistory.Size = new System.Drawing.Size(545, 189);
            panelHistory.TabIndex = 1;
            panelHistory.TabStop = false;
            panelHistory.Text = "Instrument's price history";
            // 
            // panelHistoryControls
            // 
            panelHistoryControls.Controls.Add(tableLayoutPanelHistoryEdit);
            panelHistoryControls.Dock = DockStyle.Top;
            panelHistoryControls.Location = new System.Drawing.Point(3, 19);
            panelHistoryControls.Name = "panelHistoryControls";
            panelHistoryControls.Padding = new Padding(5);
            panelHistoryControls.Size = new System.Drawing.Size(539, 54);
            panelHistoryControls.TabIndex = 0;
            // 
            // tableLayoutPanelHistoryEdit
            // 
            tableLayoutPanelHistoryEdit.ColumnCount = 6;
            tableLayoutPanelHistoryEdit.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelHistoryEdit.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelHistoryEdit.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelHistoryEdit.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelHistoryEdit.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelHistoryEdit.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelHistoryEdit.Controls.Add(labelHistoryDate, 0, 0);
            tableLayoutPanelHistoryEdit.Controls.Add(labelHistoryPrice, 1, 0);
            tableLayoutPanelHistoryEdit.Controls.Add(dateTimePickerHistoryDate, 0, 1);
            tableLayoutPanelHistoryEdit.Controls.Add(textBoxHistoryPrice, 1, 1);
            tableLayoutPanelHistoryEdit.Controls.Add(buttonHistoryAdd, 2, 1);
            tableLayoutPanelHistoryEdit.Controls.Add(buttonHistoryUpdate, 3, 1);
            tableLayoutPanelHistoryEdit.Controls.Add(buttonHistoryDelete, 4, 1);
            tableLayoutPanelHistoryEdit.Dock = DockStyle.Fill;
            tableLayoutPanelHistoryEdit.Location = new System.Drawing.Point(5, 5);
            tableLayoutPanelHistoryEdit.Name = "tableLayoutPanelHistoryEdit";
            tableLayoutPanelHistoryEdit.RowCount = 2;
            tableLayoutPanelHistoryEdit.RowStyles.Add(new RowStyle());
            tableLayoutPanelHistoryEdit.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelHistoryEdit.Size = new System.Drawing.Size(529, 44);
            tableLayoutPanelHistoryEdit.TabIndex = 0;
            // 
            // labelHistoryDate
            // 
            labelHistoryDate.AutoSize = true;
            labelHistoryDate.Dock = DockStyle.Fill;
            labelHistoryDate.Location = new System.Drawing.Point(3, 0);
            labelHistoryDate.Name = "labelHistoryDate";
            labelHistoryDate.Size = new System.Drawing.Size(162, 15);
            labelHistoryDate.TabIndex = 0;
            labelHistoryDate.Text = "Date and time:";
            labelHistoryDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelHistoryPrice
            // 
            labelHistoryPrice.AutoSize = true;
            labelHistoryPrice.Dock = DockStyle.Fill;
            labelHistoryPrice.Location = new System.Drawing.Point(171, 0);
            labelHistoryPrice.Name = "labelHistoryPrice";
            labelHistoryPrice.Size = new System.Drawing.Size(100, 15);
            labelHistoryPrice.TabIndex = 2;
            labelHistoryPrice.Text = "Price:";
            labelHistoryPrice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dateTimePickerHistoryDate
            // 
            dateTimePickerHistoryDate.CustomFormat = "";
            dateTimePickerHistoryDate.Format = DateTimePickerFormat.Custom;
            dateTimePickerHistoryDate.Location = new System.Drawing.Point(3, 18);
            dateTimePickerHistoryDate.Name = "dateTimePickerHistoryDate";
            dateTimePickerHistoryDate.Size = new System.Drawing.Size(162, 23);
            dateTimePickerHistoryDate.TabIndex = 1;
            // 
            // textBoxHistoryPrice
            // 
            textBoxHistoryPrice.Location = new System.Drawing.Point(171, 18);
            textBoxHistoryPrice.Name = "textBoxHistoryPrice";
            textBoxHistoryPrice.Size = new System.Drawing.Size(100, 23);
            textBoxHistoryPrice.TabIndex = 3;
            textBoxHistoryPrice.Enter += textBoxHistoryPrice_Enter;
            // 
            // buttonHistoryAdd
            // 
            buttonHistoryAdd.Location = new System.Drawing.Point(277, 18);
            buttonHistoryAdd.Name = "buttonHistoryAdd";
            buttonHistoryAdd.Size = new System.Drawing.Size(75, 23);
            buttonHistoryAdd.TabIndex = 4;
            buttonHistoryAdd.Text = "Add new";
            buttonHistoryAdd.UseVisualStyleBackColor = true;
            buttonHistoryAdd.Click += buttonHistoryAdd_Click;
            // 
            // buttonHistoryUpdate
            // 
            buttonHistoryUpdate.Location = new System.Drawing.Point(358, 18);
            buttonHistoryUpdate.Name = "buttonHistoryUpdate";
            buttonHistoryUpdate.Size = new System.Drawing.Size(75, 23);
            buttonHistoryUpdate.TabIndex = 5;
            buttonHistoryUpdate.Text = "Modify";
            buttonHistoryUpdate.UseVisualStyleBackColor = true;
            buttonHistoryUpdate.Click += buttonHistoryUpdate_Click;
            // 
            // buttonHistoryDelete
            // 
            buttonHistoryDelete.Location = new System.Drawing.Point(439, 18);
            buttonHistoryDelete.Name = "buttonHistoryDelete";
            buttonHistoryDelete.Size = new System.Drawing.Size(75, 23);
            buttonHistoryDelete.TabIndex = 6;
            buttonHistoryDelete.Text = "Delete";
            buttonHistoryDelete.UseVisualStyleBackColor = true;
            buttonHistoryDelete.Click += buttonHistoryDelete_Click;
            // 
            // panelWrapper
            // 
            panelWrapper.AutoScroll = true;
            panelWrapper.AutoScrollMinSize = new System.Drawing.Size(540, 320);
            panelWrapper.Controls.Add(panelHistory);
            panelWrapper.Controls.Add(panelBasicInfo);
            panelWrapper.Dock = DockStyle.Fill;
            panelWrapper.Location = new System.Drawing.Point(0, 0);
            panelWrapper.Name = "panelWrapper";
            panelWrapper.Size = new System.Drawing.Size(545, 329);
            panelWrapper.TabIndex = 3;
            // 
            // InstrumentDetailScreen
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panelWrapper);
            Controls.Add(panelButtons);
            Name = "InstrumentDetailScreen";
            Size = new System.Drawing.Size(545, 371);
            panelBasicInfo.ResumeLayout(false);
            panelBasicInfo.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            panelButtons.ResumeLayout(false);
            panelHistory.ResumeLayout(false);
            panelHistoryControls.ResumeLayout(false);
            tableLayoutPanelHistoryEdit.ResumeLayout(false);
            tableLayoutPanelHistoryEdit.PerformLayout();
            panelWrapper.ResumeLayout(false);
            panelWrapper.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// Collects what the Check methods find for RefreshAfterDataChangeAsync. It is a struct, so
        /// the methods take it by ref; a plain value parameter would change only a copy and the
        /// flags would be lost.
        /// </summary>
        private struct OnDataChagedRefreshState
        {
            public bool HistoryNeedRefresh;
            public bool BasicInfoNeedRefresh;
            public bool CurrencyNeedRefresh;
            public bool MarketNeedRefresh;
            public ISelectionSnapshot SelectionSnapshot;

            /// <summary>
            /// Starts with every flag false, so only what a Check method sets triggers a refresh.
            /// </summary>
            public OnDataChagedRefreshState()
            {
                HistoryNeedRefresh = false;
                BasicInfoNeedRefresh = false;
                CurrencyNeedRefresh = false;
                MarketNeedRefresh = false;
                SelectionSnapshot = null;
            }
        }
    }
}
