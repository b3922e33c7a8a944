/*
 * Edits one portfolio's name, note and currency together with its positions and their
 * transactions, all held in memory until the user saves. Added, changed and removed positions and
 * transactions are tracked in four pending collections, and the position grid filler and its
 * per-position transaction sub-fillers always show that pending state. LoadDataAsync must run
 * first, after BaseForm is set: it loads the portfolio, currencies and instruments, fills the
 * grids and subscribes to the application's DataChanged event. SaveAsync writes every pending
 * change in one data-manager transaction under a write lock and then announces the changes.
 * Changes announced by other senders are queued and merged into the pending state by UpdateData,
 * which may ask the user, discard conflicting edits or close the screen. The
 * _updatePriceOnInstrumentSelection flag suppresses the automatic price lookup while code, rather
 * than the user, fills the transaction editor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.Data.ValueProvider;
using ZaldeTia.UI.Component;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;
using IDataManager = ZaldeTia.API.IDataManager;

namespace ZaldeTia.UI.Screen;

[ToolboxItem(false)]
public class PortfolioDetailScreen : UserControl, IEntityScreen<PortfolioEntity>, ICloseableScreen
{
    /// <summary>
    /// Key under which the positions grid's column configuration is loaded and saved.
    /// </summary>
    private static readonly string POSITION_TABLE_ID = "portfolio-detail-position";
    /// <summary>
    /// Key for the transaction sub-grids' configuration; every sub-grid shares this one key, so a
    /// width change in one sub-grid is stored for all of them.
    /// </summary>
    private static readonly string TRANSACTION_TABLE_ID = "portfolio-detail-transaction";

    /// <summary>
    /// Screen that CloseScreen and ScreenConstraintsFailed switch back to.
    /// </summary>
    private IScreen _previousScreen;
    /// <summary>
    /// Loaded in LoadDataAsync; adding a transaction is refused while it is null (see
    /// CheckReferenceCurrencyIsSet).
    /// </summary>
    private CurrencyEntity _referenceCurrency;


    /// <summary>
    /// Data source of comboBoxCurrency; replaced on load, then updated in place and re-sorted by
    /// short name when currencies change elsewhere.
    /// </summary>
    private List<CurrencyEntity> _currencies = new();

    /// <summary>
    /// Data source of comboBoxTransactionInstrument, ordered by name, so an index into this list is
    /// also an index into the combo box; multiLevelDataGridViewPositions_SelectionChanged relies on
    /// that.
    /// </summary>
    private List<InstrumentEntity> _instruments = new();
    /// <summary>
    /// The portfolio being edited; when built from an id it is only a stub until LoadDataAsync
    /// replaces it with the stored entity.
    /// </summary>
    private PortfolioEntity _displayedEntity;
    /// <summary>
    /// False means LoadDataAsync still has to fetch the portfolio by its id.
    /// </summary>
    private bool _isEntityLoaded = false;

    /// <summary>
    /// Row source of the top-level grid; it also hands out one TransactionDataGridFiller per
    /// position, which holds that position's transactions as currently edited. The private
    /// constructor leaves it null, and each public constructor assigns it.
    /// </summary>
    private readonly PositionDataGridFiller _positionFiller;

    /// <summary>
    /// Positions with unsaved changes, in editable form. SaveModifiedPositionsAndTransaction saves
    /// only positions found here, and lookups are made with plain PositionEntity keys as well as
    /// editable ones.
    /// </summary>
    private readonly EditableEntityHashSet<EditablePositionEntity, PositionEntity> _modifiedPositions = new();
    /// <summary>
    /// Stored positions whose last transaction was removed on this screen; they are deleted on
    /// save. RemoveEmptyPosition keeps new positions out of this set.
    /// </summary>
    private readonly HashSet<PositionEntity> _deletedPositions = new();
    /// <summary>
    /// New or changed transactions per position. A position's entry is saved only while that
    /// position is also in _modifiedPositions, because saving walks _modifiedPositions and looks
    /// each one up here.
    /// </summary>
    private readonly EditableEntityDictionary<EditablePositionEntity, PositionEntity, EditableEntityHashSet<EditableTransactionEntity, TransactionEntity>> _modifiedTransactions = new();
    /// <summary>
    /// Stored transactions removed on this screen; RemoveTransactionUnsafeAsync adds only
    /// transactions that are not new, so transactions that were never saved just vanish.
    /// </summary>
    private readonly HashSet<TransactionEntity> _deletedTransactions = new();

    /// <summary>
    /// Transaction currently loaded into the editor fields. Modify and Delete are enabled only
    /// while it is set. Selecting a sub-grid row or adding or modifying a transaction sets it;
    /// selecting a position row or deleting clears it.
    /// </summary>
    private TransactionEntity _selectedTransaction;

    /// <summary>
    /// Receives external change notifications from App_DataChanged and passes them to UpdateData;
    /// it is disposed together with the screen.
    /// </summary>
    private readonly DataUpdateQueue _dataUpdateQueue;

    private System.ComponentModel.IContainer components = null;

    private Panel panelButtons;
    private TableLayoutPanel tableLayoutPanelBasicInformation;
    private ZaldeTia.UI.Component.MultiLevelDataGridView.MultiLevelDataGridView multiLevelDataGridViewPositions;
    private Label labelName;
    private TextBox textBoxName;
    private Label labelCurrency;
    private Label labelNote;
    private TextBox textBoxNote;
    private ComboBox comboBoxCurrency;
    private TableLayoutPanel tableLayoutPanel1;
    private Label labelTransactionInstrument;
    private Label labelTransactionAmount;
    private Label labelTransactionPrice;
    private Label labelTransactionNote;
    private ComboBox comboBoxTransactionInstrument;
    private TextBox textBoxTransactionAmount;
    private TextBox textBoxTransactionPrice;
    private TextBox textBoxTransactionNote;
    private Button buttonTransactionAdd;
    private Button buttonTransactionModify;
    private Button buttonTransactionDelete;
    private GroupBox groupBoxBasicInfo;
    private GroupBox groupBoxPositions;
    private Button buttonSave;
    private Button buttonCancel;
    private Label labelTransactionCurrency;
    private TableLayoutPanel tableLayoutPanel2;
    private Label label1;
    private DateTimePicker dateTimePickerTransactionDate;
    private Panel panelWrapper;

    public UserControl UserControl => this;

    public IScreen PreviousScreen
    { get => _previousScreen; set => _previousScreen = value; }

    /// <summary>
    /// Must be assigned before LoadDataAsync, which sets the screen title through it.
    /// </summary>
    public IFormBase BaseForm { get; set; } = null;

    public PortfolioEntity DisplayedEntity => _displayedEntity;

    /// <summary>
    /// While false, SetInstrumentPriceToTextBoxAsync returns at once. Code that changes the
    /// instrument combo, the date or the grids sets it to false in a try block and restores it in
    /// finally, so the user's typed price is not overwritten by a lookup.
    /// </summary>
    private bool _updatePriceOnInstrumentSelection = true;

    /// <summary>
    /// Re-entrancy guard: setting column widths on the other sub-grids raises ColumnWidthChanged
    /// again, and without this guard each raised event would start a new round of propagation.
    /// </summary>
    private bool ignoreColumnWidthChangedEvent = false;

    // Flag for DateTimePicker ValueChanged event, indicates that DateTimePicker Value was changed by program
    // Technically redundant, if DropDown events work correctly, but it should be safe with them
    private bool _pickerDateChangedProgramatically = false;


    #region Constructors

    // Private constructor to be used by other constructors
    private PortfolioDetailScreen()
    {
        InitializeComponent();
        // Combining the culture's short date and short time patterns makes the picker show and
        // edit hours and minutes, not only the date.
        dateTimePickerTransactionDate.CustomFormat =
            CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
        DateTime initialTransactionDateTime = dateTimePickerTransactionDate.Value;
        // Moves the initial value back by its seconds, so a picker opened at 14:32:47 starts at
        // 14:32. Going through SetTransactionDatePickerValue marks the change as programmatic, so
        // it triggers no price lookup.
        SetTransactionDatePickerValue(initialTransactionDateTime.AddSeconds(-dateTimePickerTransactionDate.Value.Second));
        _displayedEntity = null;
        _positionFiller = null;
        // The queue is bound to this control and to UpdateData, which processes each queued
        // DataChangedEventArgs.
        _dataUpdateQueue = new DataUpdateQueue(this, UpdateData);
        // Gives every position row in the grid the shared position context menu actions.
        ContextMenuActionUtils.AddActionsToList(multiLevelDataGridViewPositions.RowContextMenuActions,
            ContextMenuActionUtils.PositionActions);
    }

    /// <summary>
    /// Use when the portfolio entity is already complete; LoadDataAsync then skips fetching it and
    /// only loads currencies, instruments and positions.
    /// </summary>
    public PortfolioDetailScreen(PortfolioEntity entity, IScreen previousScreen = null) : this()
    {
        _previousScreen = previousScreen;
        _displayedEntity = entity;
        _isEntityLoaded = true;
        _positionFiller = new PositionDataGridFiller(_displayedEntity);
    }

    /// <summary>
    /// Builds a stub from the id. With needLoad false, the stub's Name, Note and Currency are shown
    /// as they are, without a database fetch.
    /// </summary>
    public PortfolioDetailScreen(long id, bool needLoad = true, IScreen previousScreen = null) : this()
    {
        _previousScreen = previousScreen;
        _displayedEntity = PortfolioEntity.Create(id);
        _isEntityLoaded = !needLoad;
        _positionFiller = new PositionDataGridFiller(_displayedEntity);
    }

    #endregion Constructors

    /// <summary>
    /// Loads everything the screen needs in a loading dialog, then fills the controls. On any
    /// failure it shows the message and closes the screen without subscribing to DataChanged.
    /// </summary>
    public async Task LoadDataAsync()
    {
        BaseForm.ScreenTitle = "Portfolio";

        Exception exception = null;

        // Exceptions are caught inside the callback and kept in a local variable, so the error box
        // is shown only after the loading dialog has closed.
        await LoadingDialog.ShowLoading(() =>
        {
            try
            {
                // All database reads for the portfolio, currencies, instruments and reference
                // currency happen under one read lock, so they see the data in one consistent
                // state.
                Utils.ExecuteInLock(LockType.READ, () =>
                {
                    IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
                    if (!_isEntityLoaded)
                    {
                        var entities = dataManager.GetPortfolioList(new PortfolioEntity.Filters { Id = _displayedEntity.Id });
                        // An id with no stored portfolio ends the load here; the catch below turns
                        // this into an error message and closes the screen.
                        if (entities.Count == 0) throw new InvalidOperationException($"Portfolio with id {_displayedEntity.Id} was not found in database.");
                        else
                        {
                            _displayedEntity = entities[0];
                            _isEntityLoaded = true;
                        }
                    }
                    _currencies = dataManager.GetCurrencyList();
                    _instruments = dataManager.GetInstrumentList(null, InstrumentEntity.OrderBy.NAME);
                    _referenceCurrency = EntityUtils.GetReferenceCurrency();
                });

                // The callback is synchronous, so the filler's load is waited on. A failure
                // arrives wrapped in an AggregateException, whose message is what the user sees.
                _positionFiller.LoadAsync().Wait();
            }
            catch (Exception e)
            {
                exception = e;
            }
        }, "Loading the portfolio");

        if (exception != null)
        {
            ScreenUtils.ShowErrorMessageBox($"An error occurred while loading the data: {exception.Message}");
            CloseScreen();
            return;
        }

        // The subscription is made only after a successful load; Dispose removes it again.
        IZaldeTiaApp.Instance.DataChanged += App_DataChanged;
        FillGuiBasicInfo();
        FillGuiTransactionInstrument();
        // Positions are filled last because FillGuiPositions calls UpdateControlsStates, which
        // reads the filler's row count.
        FillGuiPositions();
    }


    private void FillGuiBasicInfo()
    {
        // A portfolio whose name is the empty string is titled as new.
        BaseForm.ScreenTitle = $"Portfolio - {(_displayedEntity.Name == "" ? "new" : _displayedEntity.Name)}";
        textBoxName.Text = _displayedEntity.Name;
        textBoxNote.Text = _displayedEntity.Note;
        FillGuiCurrency(_displayedEntity.Currency?.Id);
    }

    private void FillGuiCurrency(EntityId? selectedId)
    {
        // Clearing DataSource first makes the combo re-read _currencies even when the same list
        // instance is assigned again after being changed in place.
        comboBoxCurrency.DataSource = null;
        comboBoxCurrency.DataSource = _currencies;
        // When no currency has the given id, for example a null id, nothing is selected;
        // ValidateData then blocks saving until the user picks one.
        comboBoxCurrency.SelectedItem = _currencies.FirstOrDefault(value => value?.Id == selectedId);
    }

    private void FillGuiTransactionInstrument(EntityId? selectedId = null)
    {
        // Same reset as in FillGuiCurrency. Setting SelectedItem here raises SelectedIndexChanged
        // and so a price lookup, unless the caller has cleared _updatePriceOnInstrumentSelection.
        comboBoxTransactionInstrument.DataSource = null;
        comboBoxTransactionInstrument.DataSource = _instruments;
        comboBoxTransactionInstrument.SelectedItem = _instruments.FirstOrDefault(value => value?.Id == selectedId);
    }

    private void FillGuiPositions()
    {
        // Applies the stored column configuration before the filler is attached, so the rows
        // appear with the saved layout.
        multiLevelDataGridViewPositions.Config = IZaldeTiaApp.Instance.Configuration.GetTableConfig(POSITION_TABLE_ID);
        multiLevelDataGridViewPositions.DataGridFiller = _positionFiller;
        UpdateControlsStates();
    }

    private bool IsDataChanged()
    {
        // True when any basic field differs from the entity or any pending collection is
        // non-empty; PrepareCloseAsync uses it to decide whether to ask about unsaved changes.
        return IsBasicDataChanged() ||
               _modifiedTransactions.Count > 0 ||
               _deletedTransactions.Count > 0 ||
               _modifiedPositions.Count > 0 ||
               _deletedPositions.Count > 0;
    }

    private bool IsBasicDataChanged()
    {
        // Currencies are compared by Id, and the null-conditional operators make "no currency" on
        // either side compare as null.
        return _displayedEntity.Name != textBoxName.Text ||
               _displayedEntity.Note != textBoxNote.Text ||
               EntityUtils.GetNewEntityAsNull(_displayedEntity.Currency)?.Id != ((CurrencyEntity)comboBoxCurrency.SelectedItem)?.Id;
    }

    private bool ValidateData()
    {
        // The name must contain at least one non-space character; it is still saved untrimmed by
        // SaveAsync.
        if (textBoxName.Text.Trim().Length == 0)
        {
            ScreenUtils.ShowInvalidInputMessageBox("Portfolio's name can not be empty!");
            return false;
        }
        if (comboBoxCurrency.SelectedIndex == -1)
        {
            ScreenUtils.ShowInvalidInputMessageBox("Portfolio's currency has to be selected!");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks the transaction editor: an instrument is selected, the amount parses as a non-zero
    /// decimal (negative amounts are allowed), the price parses as a decimal that is not negative,
    /// and the date is not later than now. For example, amount "0" or "abc" is rejected, while "-5"
    /// passes.
    /// </summary>
    private bool ValidateTransactionData()
    {
        if (comboBoxTransactionInstrument.SelectedIndex == -1)
        {
            ScreenUtils.ShowInvalidInputMessageBox("Instrument has to be selected.");
            return false;
        }

        // The trimmed text is bound to amount, must be non-empty, must parse with the current
        // culture and must not be zero; any failure falls to the else branch.
        if (textBoxTransactionAmount.Text.Trim() is var amount and {Length: not 0} && decimal.TryParse(amount, out decimal amountDecimal) && amountDecimal != 0)
        {
            // OK
        }
        else
        {
            ScreenUtils.ShowInvalidInputMessageBox("Entered amount is not a valid non-zero decimal number!");
            return false;
        }

        if (textBoxTransactionPrice.Text.Trim() is var price and { Length: not 0 } && decimal.TryParse(price, out decimal priceDecimal))
        {
            if (priceDecimal < 0)
            {
                ScreenUtils.ShowInvalidInputMessageBox("Entered price can not be negative!");
                return false;
            }
        }
        else
        {
            ScreenUtils.ShowInvalidInputMessageBox("Entered price is not a valid decimal number!");
            return false;
        }

        // Compared with local DateTime.Now, so any time later than this moment counts as a future
        // transaction.
        if (dateTimePickerTransactionDate.Value > DateTime.Now)
        {
            ScreenUtils.ShowInvalidInputMessageBox("You can not enter a future transaction!");
            return false;
        }

        return true;
    }

    private bool CheckReferenceCurrencyIsSet()
    {
        // Uses a plain MessageBox with an error icon instead of ScreenUtils, and returns false so
        // the add is cancelled.
        if (_referenceCurrency == null)
        {
            MessageBox.Show("You have to set the reference currency in settings first.", "Reference currency not set", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
        return true;
    }

    private bool CheckPortfolioCurrencyIsSet()
    {
        // Needed before adding because FieldsToTransaction converts the price into the currency
        // selected in this combo box.
        if (comboBoxCurrency.SelectedIndex == -1)
        {
            ScreenUtils.ShowInvalidInputMessageBox("Portfolio's currency has to be selected first.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns false when validation or writing fails, and true when there was nothing to save or
    /// everything was written, so buttonSave_Click closes the screen only on true.
    /// </summary>
    private async Task<bool> SaveAsync()
    {
        if (!ValidateData()) return false;

        // With no changes, nothing is written and true is returned, so Save simply closes the
        // screen.
        if (!IsDataChanged()) return true;

        var editedEntity = _displayedEntity.AsEditable()
                                           .SetName(textBoxName.Text)
                                           .SetNote(textBoxNote.Text)
                                           .SetCurrency((CurrencyEntity)comboBoxCurrency.SelectedItem);
        // Read before the entity is saved, so the notification reports an addition or a
        // modification according to the state before writing.
        bool isNew = editedEntity.IsNew;
        var dataChangedArgs = new DataChangedEventArgs();
        Exception exception = null;

        await LoadingDialog.ShowLoading(() =>
        {
            try
            {
                Utils.ExecuteInLock(LockType.WRITE, () =>
                {
                    var dataManager = IZaldeTiaApp.Instance.DataManager;
                    // The portfolio, deletions and modifications are written in one data-manager
                    // transaction. Deleted transactions go before deleted positions, and modified
                    // positions before their transactions.
                    dataManager.ExecuteInTransaction(() =>
                    {
                        editedEntity.Save(dataManager);
                        SaveDeletedTransactions(dataChangedArgs);
                        SaveDeletedPositions(dataChangedArgs);
                        SaveModifiedPositionsAndTransaction(dataChangedArgs);
                    });

                    // The portfolio entry is added after the transaction completes, and the
                    // notification is raised with this screen as sender, so App_DataChanged here
                    // ignores it while other screens process it.
                    dataChangedArgs.AddChangedEntity(_displayedEntity, isNew ? DataChangeType.ADDITION : DataChangeType.MODIFICATION);
                    EntityUtils.NotifyDataChange(this, dataChangedArgs); // Notify about changes immediately
                });
            }
            catch (Exception e)
            {
                exception = e;
            }
        }, "Saving");

        if (exception != null)
        {
            // After a failed save the screen stays open and all pending edits are kept, so the
            // user can try again or cancel.
            ScreenUtils.ShowErrorMessageBox($"An error occurred while saving the data: {exception.Message}");
            return false;
        }

        return true;
    }

    /// <summary>
    /// For each position queued for deletion: delete it, report the removal, then refresh its
    /// instrument's price through EntityUtils.UpdateInstrumentPrice and report the returned entity
    /// as modified.
    /// </summary>
    private void SaveDeletedPositions(DataChangedEventArgs dataChangedArgs)
    {
        var dataManager = IZaldeTiaApp.Instance.DataManager;
        foreach (var position in _deletedPositions)
        {
            position.Delete(dataManager);
            dataChangedArgs.AddChangedEntity(position, DataChangeType.REMOVAL);
            dataChangedArgs.AddChangedEntity(EntityUtils.UpdateInstrumentPrice(position.Instrument.Id), DataChangeType.MODIFICATION);
        }
    }

    /// <summary>
    /// Saves each pending position. Only positions that also have pending transactions get those
    /// transactions saved and their instrument price refreshed; a position with no entry in
    /// _modifiedTransactions is saved alone.
    /// </summary>
    private void SaveModifiedPositionsAndTransaction(DataChangedEventArgs dataChangedArgs)
    {
        var dataManager = IZaldeTiaApp.Instance.DataManager;
        foreach (var modifiedPosition in _modifiedPositions)
        {
            // Read before Save, so the reported change type reflects whether the position existed
            // before this save.
            bool isPositionNew = modifiedPosition.IsNew;
            modifiedPosition.Save(dataManager);
            var position = modifiedPosition.BaseEntity;

            dataChangedArgs.AddChangedEntity(position, isPositionNew ? DataChangeType.ADDITION : DataChangeType.MODIFICATION);

            if (!_modifiedTransactions.ContainsKey(modifiedPosition)) continue;

            var modifiedList = _modifiedTransactions[modifiedPosition];
            SaveModifiedTransactionsForPosition(dataManager, modifiedList, position, dataChangedArgs);
            dataChangedArgs.AddChangedEntity(EntityUtils.UpdateInstrumentPrice(modifiedPosition.Instrument.Id), DataChangeType.MODIFICATION);
        }
    }

    /// <summary>
    /// Saves each transaction, then creates or updates the instrument history record linked to it,
    /// and reports both with the same change type. For example, transaction 42 saved with price
    /// 10.5 on date D yields a history record with source TRANSACTION, source id 42, date D and
    /// value 10.5.
    /// </summary>
    private static void SaveModifiedTransactionsForPosition(IDataManager dataManager, IEnumerable<EditableTransactionEntity> transactions, PositionEntity position, DataChangedEventArgs dataChangedArgs)
    {
        foreach (var transaction in transactions)
        {
            bool isEntityNew = transaction.IsNew;
            transaction.Save(dataManager);
            var transactionBase = transaction.BaseEntity;

            // An existing linked record is reused so a changed transaction updates its history
            // value instead of adding a second record; otherwise a new record is created.
            var history = (GetHistoryRecordForTransaction(transaction) ??
                          InstrumentHistoryEntity.CreateNew())
                          .AsEditable()
                          .SetInstrument(position.Instrument)
                          .SetSourceType(HistorySource.TRANSACTION)
                          .SetSourceId(transactionBase.Id)
                          .SetDate(transactionBase.Date)
                          .SetValue(transactionBase.Price);
            history.Save(dataManager);
            var historyBase = history.BaseEntity;

            var dataChangeType = isEntityNew ? DataChangeType.ADDITION : DataChangeType.MODIFICATION;
            dataChangedArgs.AddChangedEntity(transactionBase, dataChangeType);
            dataChangedArgs.AddChangedEntity(historyBase, dataChangeType);
        }
    }

    /// <summary>
    /// For each transaction queued for deletion, its linked history record is deleted first, if
    /// there is one, then the transaction itself, and both removals are reported.
    /// </summary>
    private void SaveDeletedTransactions(DataChangedEventArgs dataChangedArgs)
    {
        var dataManager = IZaldeTiaApp.Instance.DataManager;
        foreach (var transaction in _deletedTransactions)
        {
            var history = GetHistoryRecordForTransaction(transaction);
            if (history != null)
            {
                history.Delete(dataManager);
                dataChangedArgs.AddChangedEntity(history, DataChangeType.REMOVAL);
            }
            transaction.Delete(dataManager);
            dataChangedArgs.AddChangedEntity(transaction, DataChangeType.REMOVAL);
        }
    }

    public async Task<bool> PrepareCloseAsync()
    {
        // The question is asked only when something changed; with no changes the result is treated
        // as No.
        var result = IsDataChanged() ? ScreenUtils.ShowUnsavedChangesMessageBox() : DialogResult.No;
        // Yes closes only if the save succeeds, No discards the pending edits, and any other
        // answer, such as Cancel, keeps the screen open.
        return result switch
        {
            DialogResult.Yes => await SaveAsync(),
            DialogResult.No => true,
            _ => false
        };
    }

    /// <summary>
    /// Passes askForClose false; buttonSave_Click and buttonCancel_Click have already dealt with
    /// unsaved changes before calling it.
    /// </summary>
    public void CloseScreen() => BaseForm.SwitchScreen(_previousScreen, disposePrevious: true, askForClose: false);

    private void UpdateControlsStates()
    {
        // Once any position row exists, the portfolio currency is locked, because the
        // portfolio-currency prices of the transactions were converted with it.
        bool hasData = _positionFiller.RowCount != 0;
        bool hasTransaction = _selectedTransaction != null;

        comboBoxCurrency.Enabled = !hasData;
        buttonTransactionModify.Enabled = hasTransaction;
        buttonTransactionDelete.Enabled = hasTransaction;
    }

    private void SetEditorCurrencyFromSelectedInstrument()
    {
        var instrument = (InstrumentEntity)comboBoxTransactionInstrument.SelectedItem;
        // The price box is entered in the instrument's currency, which this label shows; with no
        // instrument selected it becomes null.
        labelTransactionCurrency.Text = instrument?.Currency.ShortName;
    }

    /// <summary>
    /// Clears the selection of every sub-grid except the excluded one, so at most one transaction
    /// is selected across all sub-grids.
    /// </summary>
    private void DeselectSubDataGrids(IMultiLevelDataGridView exclude = null)
    {
        foreach (var subGridView in multiLevelDataGridViewPositions.SubGrids)
        {
            if (subGridView != exclude)
                subGridView.SelectedIndices = Array.Empty<int>();
        }
    }

    /// <summary>
    /// Fills the price box with the selected instrument's value at the picker's date. It uses the
    /// value provider of that instrument's position sub-filler when there is one, and the database
    /// history provider otherwise.
    /// </summary>
    private async Task SetInstrumentPriceToTextBoxAsync()
    {
        if (!_updatePriceOnInstrumentSelection) return;
        var selectedItem = comboBoxTransactionInstrument.SelectedItem;
        if (selectedItem is not InstrumentEntity instrument) return;
        // The date is read before the dialog starts, so the price matches the date the picker
        // showed when the lookup began.
        var dateTime = dateTimePickerTransactionDate.Value;
        // The provider's result always replaces this starting value before the text box is set.
        decimal instrumentPrice = 1;

        await LoadingDialog.ShowLoading(() =>
        {
            // Blocking on Result is done inside the loading-dialog callback, the same way
            // LoadDataAsync waits on the filler.
            IInstrumentValueProvider provider = _positionFiller.GetSubDataGridFillerByEntityAsync(_positionFiller.GetEntityByInstrument(instrument)).Result?.InstrumentValueProvider ??
                                                InstrumentDatabaseHistoryValueProvider.Instance;
            instrumentPrice = provider.GetValueForDate(instrument, dateTime);
        }, $"Loading the price of {instrument.Name} for {dateTime:g}");

        // Formatted with the current culture, which is also what decimal.TryParse in
        // ValidateTransactionData and decimal.Parse in FieldsToTransaction expect.
        textBoxTransactionPrice.Text = instrumentPrice.ToString();
    }

    private static void ReportInvalidAmountForPosition()
    {
        ScreenUtils.ShowInvalidInputMessageBox("Position's amount can not be negative at any point of time.");
    }

    private bool ShowFirstTransactionWarning()
    {
        // Asks only while the grid has no positions, because the first added transaction locks the
        // currency combo through UpdateControlsStates.
        if (_positionFiller.RowCount == 0)
        {
            const string message = "Once you add the first transaction, you will no longer be able to change the portfolio's currency. Do you want to continue?";
            const string caption = "Confirmation";
            const MessageBoxButtons buttons = MessageBoxButtons.OKCancel;
            const MessageBoxIcon icon = MessageBoxIcon.Question;

            DialogResult result = MessageBox.Show(message, caption, buttons, icon);
            if (result != DialogResult.OK) return false;
        }

        return true;
    }

    /// <summary>
    /// Checks that adding the transaction keeps the running amount from going negative. Existing
    /// transactions are sorted by date, and the new one is placed by InsertAfter with the predicate
    /// Date &lt;= its date. Example: +10 on day 1 and -4 on day 3, adding -8 on day 2 gives running
    /// totals 10, 2, -6, so the add is refused.
    /// </summary>
    private static bool CanAddTransaction(TransactionDataGridFiller transactionFiller, TransactionEntity transaction)
    {
        // A null filler, meaning the position has no rows yet, counts as an empty list, so only
        // the new transaction is checked and a first negative amount fails.
        var transactionList = (transactionFiller?.Entities ?? Array.Empty<TransactionEntity>()).OrderBy(e => e.Date)
                                                                                               .InsertAfter(tr => tr.Date <= transaction.Date, transaction);
        return CheckAmountValid(transactionList);
    }

    /// <summary>
    /// Checks the remaining transactions in date order. Example: +10 on day 1 and -4 on day 3;
    /// removing the +10 leaves -4 alone, so the removal is refused.
    /// </summary>
    private static bool CanRemoveTransaction(TransactionDataGridFiller transactionFiller, TransactionEntity transaction)
    {
        var transactionList = transactionFiller.Entities.Where(tr => tr != transaction).OrderBy(e => e.Date);
        return CheckAmountValid(transactionList);
    }

    private async Task<bool> AddTransactionAsync(EditablePositionEntity position, EditableTransactionEntity transaction)
    {
        // Awaiting the sub-filler lets an existing position's transactions be loaded before the
        // amount check.
        var transactionFiller = await _positionFiller.GetSubDataGridFillerByEntityAsync(position);
        if (!CanAddTransaction(transactionFiller, transaction))
        {
            return false;
        }

        await AddTransactionUnsafeAsync(position, transaction);
        return true;
    }

    /// <summary>
    /// Applies an add without checking amounts, so callers must have validated it first. It updates
    /// the position totals, pushes the position to its grid row, adds the transaction to that row's
    /// sub-filler and records both as pending.
    /// </summary>
    private Task AddTransactionUnsafeAsync(EditablePositionEntity position, EditableTransactionEntity transaction)
    {
        RecalculatePosition(position, transaction);

        // Update returns the position's row index, so the sub-filler is taken from that row
        // without loading it again.
        var positionIndex = _positionFiller.Update(position);
        var transactionFiller = _positionFiller.GetSubDataGridFillerWithoutLoading(positionIndex);
        transactionFiller.Add(transaction);

        if (!_modifiedPositions.Contains(position))
        {
            _modifiedPositions.Add(position);
        }

        // Takes the position's existing pending set, or a new empty one, and writes it back, so
        // the key exists after the first added transaction.
        var modifiedList = _modifiedTransactions.GetValueOrDefault(position, new EditableEntityHashSet<EditableTransactionEntity, TransactionEntity>());
        modifiedList.Add(transaction);
        _modifiedTransactions[position] = modifiedList;

        // A position that an earlier removal emptied is revived here, so saving updates it instead
        // of deleting it.
        if (_deletedPositions.Contains(position))
        {
            _deletedPositions.Remove(position);
        }

        return Task.CompletedTask;
    }

    private async Task<bool> RemoveTransactionAsync(EditablePositionEntity position, TransactionEntity transaction)
    {
        var transactionFiller = await _positionFiller.GetSubDataGridFillerByEntityAsync(position);
        // A missing sub-filler also gives false, which buttonTransactionDelete_Click reports as an
        // invalid amount.
        if (transactionFiller == null || !CanRemoveTransaction(transactionFiller, transaction))
        {
            return false;
        }

        await RemoveTransactionUnsafeAsync(position, transaction);

        return true;
    }

    /// <summary>
    /// Applies a removal without checking amounts. Stored transactions are queued for deletion,
    /// while new ones just leave the pending set. If the position's last row goes, the whole
    /// position is dropped through RemoveEmptyPosition.
    /// </summary>
    private async Task RemoveTransactionUnsafeAsync(EditablePositionEntity position, TransactionEntity transaction)
    {
        RecalculatePosition(position, null, transaction);

        if (!transaction.IsNew) _deletedTransactions.Add(transaction);

        var transactionFiller = await _positionFiller.GetSubDataGridFillerByEntityAsync(position);
        transactionFiller?.Remove(transaction);

        // With a null filler, RowCount?. gives null, the comparison is false, and the else branch
        // runs.
        if (transactionFiller?.RowCount == 0) RemoveEmptyPosition(position);
        else
        {
            _modifiedPositions.Add(position);
            var modifiedList = _modifiedTransactions.GetValueOrDefault(position, new EditableEntityHashSet<EditableTransactionEntity, TransactionEntity>());

            // Only editable transactions can be in the pending set; a plain stored transaction is
            // tracked through _deletedTransactions instead.
            if (transaction is EditableTransactionEntity selectedEditableTransaction)
            {
                modifiedList.Remove(selectedEditableTransaction);
            }
            // An empty pending set is removed, not kept, so ContainsKey checks elsewhere mean "has
            // pending transactions".
            if (modifiedList.Count > 0)
            {
                _modifiedTransactions[position] = modifiedList;
            }
            else
            {
                _modifiedTransactions.Remove(position);
            }

            _positionFiller.Update(position);
        }
    }

    /// <summary>
    /// Builds an editable transaction from the editor fields for the given position. It relies on
    /// earlier validation, because decimal.Parse throws on invalid text. The typed price stays in
    /// the instrument's currency, and a copy converted into the portfolio's currency at the
    /// transaction date is stored beside it.
    /// </summary>
    private EditableTransactionEntity FieldsToTransaction(EditablePositionEntity position, TransactionEntity transaction = null)
    {
        var date = dateTimePickerTransactionDate.Value;
        var priceInstrument = Decimal.Parse(textBoxTransactionPrice.Text);
        var amount = Decimal.Parse(textBoxTransactionAmount.Text);
        var pricePortfolio = Utils.ConvertToCurrency(priceInstrument, position.Instrument.Currency, (CurrencyEntity)comboBoxCurrency.SelectedItem, date);

        // When an existing transaction is passed in, its base entity is kept, so a modification
        // updates that same transaction.
        transaction ??= TransactionEntity.CreateNew();
        var editableTransaction = transaction.AsEditable()
                                             .SetPosition(position)
                                             .SetDate(date)
                                             .SetAmount(amount)
                                             .SetPrice(priceInstrument)
                                             .SetPriceInPortfolio(pricePortfolio)
                                             .SetNote(textBoxTransactionNote.Text);
        return editableTransaction;
    }

    /// <summary>
    /// A new transaction has no history record yet. Otherwise, records with source TRANSACTION and
    /// this transaction's id are read latest date first, and the first one is returned, or null
    /// when there are none.
    /// </summary>
    private static InstrumentHistoryEntity GetHistoryRecordForTransaction(TransactionEntity transaction)
    {
        if (transaction.IsNew) return null;
        var dataManager = IZaldeTiaApp.Instance.DataManager;
        var criteria = new InstrumentHistoryEntity.Filters
        {
            HistorySourceType = HistorySource.TRANSACTION,
            HistorySourceId = transaction.Id
        };
        var list = dataManager.GetInstrumentHistoryList(criteria, InstrumentHistoryEntity.OrderBy.DATE, EntityOrder.DESC);
        if (list.Count == 0) return null;

        return list[0];
    }

    /// <summary>
    /// Finds the position to hold a transaction for the instrument: first a displayed position,
    /// then one queued for deletion, which is reused instead of creating a duplicate, and otherwise
    /// a new editable position of this portfolio. Instruments are compared by reference.
    /// </summary>
    private PositionEntity GetPositionForInstrument(InstrumentEntity instrument)
    {
        var position = _positionFiller.GetEntityByInstrument(instrument);
        position ??= _deletedPositions.FirstOrDefault(p => p.Instrument == instrument);
        return position ??
               PositionEntity.CreateNew()
                             .AsEditable()
                             .SetPortfolio(_displayedEntity)
                             .SetInstrument(instrument);
    }

    /// <summary>
    /// Updates the position's totals incrementally, swapping oldTransaction's contribution for
    /// newTransaction's; either may be null. Price holds the summed amount times price, and
    /// NullEarning is Price divided by Amount. Example: amount 10 with price 1000, adding 5 at 120
    /// gives amount 15, price 1600 and NullEarning 1600/15, about 106.67.
    /// </summary>
    private static void RecalculatePosition(EditablePositionEntity position, TransactionEntity newTransaction, TransactionEntity oldTransaction = null)
    {
        var newAmount = 0m;
        var newPrice = 0m;
        var newPricePortfolio = 0m;
        var oldAmount = 0m;
        var oldPrice = 0m;
        var oldPricePortfolio = 0m;

        if (newTransaction != null)
        {
            newAmount = newTransaction.Amount;
            newPrice = newTransaction.Price;
            newPricePortfolio = newTransaction.PricePortfolio;
        }
        if (oldTransaction != null)
        {
            oldAmount = oldTransaction.Amount;
            oldPrice = oldTransaction.Price;
            oldPricePortfolio = oldTransaction.PricePortfolio;
        }

        var newPositionAmount = position.Amount + newAmount - oldAmount;
        var newPositionPrice = position.Price - oldAmount * oldPrice + newAmount * newPrice;
        var newPositionPricePortfolio = position.PricePortfolio - oldAmount * oldPricePortfolio + newAmount * newPricePortfolio;

        // A zero or negative amount sets NullEarning to 0 instead of dividing by zero.
        position.SetAmount(newPositionAmount)
                .SetPrice(newPositionPrice)
                .SetPriceInPortfolio(newPositionPricePortfolio)
                .SetNullEarning(newPositionAmount > 0 ? newPositionPrice / newPositionAmount : 0);
    }

    /// <summary>
    /// Walks the transactions in the given order, adding amounts; false as soon as the running
    /// total drops below zero. Example: +5, -3, -3 gives 5, 2, -1, so false. An empty sequence
    /// gives true.
    /// </summary>
    private static bool CheckAmountValid(IEnumerable<TransactionEntity> transactions)
    {
        decimal totalAmount = 0;
        foreach (var transaction in transactions)
        {
            totalAmount += transaction.Amount;
            if (totalAmount < 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Drops every pending edit of the position and removes its row. Only a stored position is
    /// queued for deletion; a new one simply disappears.
    /// </summary>
    private void RemoveEmptyPosition(EditablePositionEntity position)
    {
        _modifiedPositions.Remove(position);
        _modifiedTransactions.Remove(position);
        if (!position.IsNew) _deletedPositions.Add(position);
        _positionFiller.Remove(position);
    }

    /// <summary>
    /// Runs the filler's recalculation of one position row inside a loading dialog; a failure is
    /// shown as a message and not rethrown, so the calling handler carries on.
    /// </summary>
    private async Task RecalculateDataGridFillerPositionAsync(int positionIndex)
    {
        await LoadingDialog.ShowLoading(() =>
        {
            try
            {
                _positionFiller.RecalculatePositionAsync(positionIndex).Wait();
            }
            catch (Exception e)
            {
                ScreenUtils.ShowErrorMessageBox($"Performance recalculation failed.\nError: {e.Message}");
            }
        }, "Calculating performance and earnings");
    }

    /// <summary>
    /// Gets EditablePositionEntity belonging to the specified PositionEntity
    /// and containing the cached copy of its TransactionEntities, or creates new
    /// with no cached data.
    /// </summary>
    private EditablePositionEntity GetEditablePositionOrCreate(PositionEntity position)
    {
        // Looking up with the plain entity returns the editable form already tracked, so pending
        // transaction changes on it are not lost.
        _modifiedPositions.TryGetValue(position, out var existingEditable);
        return existingEditable ?? position.AsEditable();
    }

    private static void SortInstrumentsByName(List<InstrumentEntity> instruments)
    {
        // Sorts in place, culture-aware and case-insensitive, after changes from elsewhere altered
        // the list; FillGuiTransactionInstrument then rebinds it.
        instruments.Sort((a,b) => String.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
    }

    private static void SortCurrenciesByShortName(List<CurrencyEntity> currencies)
    {
        // Same in-place sort for currencies, by short name.
        currencies.Sort((a,b) => String.Compare(a.ShortName, b.ShortName, StringComparison.CurrentCultureIgnoreCase));
    }

    #region Event handlers

    private async void buttonSave_Click(object sender, EventArgs e)
    {
        // The screen closes only after a successful or empty save; on failure it stays open with
        // its edits.
        if (await SaveAsync()) CloseScreen();
    }


    private async void buttonCancel_Click(object sender, EventArgs e)
    {
        if (await PrepareCloseAsync()) CloseScreen();
    }


    private async void comboBoxTransactionInstrument_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The price lookup is awaited before the currency label is set, so the label changes only
        // after the price box is filled.
        await SetInstrumentPriceToTextBoxAsync();
        SetEditorCurrencyFromSelectedInstrument();
    }


    private void multiLevelDataGridViewPositions_SelectionChanged(object sender, MultiLevelDataGridViewMultipleRowEventArgs e)
    {
        // Continues only when exactly one position row is selected, as returned by
        // GetSingleSelectedItem.
        var selectedPosition = ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewPositions, _positionFiller);
        if (selectedPosition == null) return;
        // Finds the position's instrument by Id in _instruments, whose indices match the combo's;
        // a miss gives -1, which clears the combo's selection.
        var index = _instruments.FindIndex(value => value.Id == selectedPosition.Instrument.Id);
        if (index != comboBoxTransactionInstrument.SelectedIndex)
        {
            // This assignment raises SelectedIndexChanged with price lookup enabled, so the editor
            // gets the instrument's price at the current date.
            comboBoxTransactionInstrument.SelectedIndex = index;
        }
        // Selecting a position means no transaction is being edited; all sub-grid selections are
        // cleared and Modify and Delete become disabled.
        _selectedTransaction = null;
        DeselectSubDataGrids();
        UpdateControlsStates();
    }

    private void multiLevelDataGridViewPositions_SubGridCreated(object sender, SubGridEventArgs e)
    {
        // Each sub-grid created when a position row is expanded gets the shared transaction
        // configuration and this screen's selection and width handlers.
        e.SubGridView.Config = IZaldeTiaApp.Instance.Configuration.GetTableConfig(TRANSACTION_TABLE_ID);
        e.SubGridView.SelectionChanged += SubGridView_SelectionChanged;
        e.SubGridView.ColumnWidthChanged += SubGridView_ColumnWidthChanged;
    }

    private void SubGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
    {
        // A null sender, or an event raised by the propagation loop below, is ignored.
        if (ignoreColumnWidthChangedEvent || sender == null) return;
        ignoreColumnWidthChangedEvent = true;

        foreach (var grid in multiLevelDataGridViewPositions.SubGrids)
        {
            // Copies the changed column's width to the same column index in every sub-grid, so all
            // expanded positions share one layout.
            grid.Columns[e.Column.Index].Width = e.Column.Width;
        }

        // The config of the grid that raised the event is stored under the shared transaction key.
        IZaldeTiaApp.Instance.Configuration.SaveTableConfig(TRANSACTION_TABLE_ID, ((IMultiLevelDataGridView)sender).Config);
        ignoreColumnWidthChangedEvent = false;
    }

    private void SubGridView_SelectionChanged(object sender, MultiLevelDataGridViewMultipleRowEventArgs e)
    {
        // Called before the early returns, so the buttons match the current state even when no
        // single transaction is selected.
        UpdateControlsStates();

        if (sender is not IMultiLevelDataGridView dataGridView) return;
        var transaction = ScreenUtils.GetSingleSelectedItem(dataGridView, (IDataGridFiller<TransactionEntity>)dataGridView.DataGridFiller);
        if (transaction == null) return;

        // The editor is filled from the transaction with price lookup disabled, so the stored
        // price is shown instead of one looked up by the combo and date changes.
        _updatePriceOnInstrumentSelection = false;
        try
        {
            // The instrument is matched by Id in the combo's own data source, so the entity
            // instance from the transaction does not have to be the one in the list.
            comboBoxTransactionInstrument.SelectedItem = ((IList<InstrumentEntity>)comboBoxTransactionInstrument.DataSource).FirstOrDefault(value => value?.Id == transaction.Position.Instrument.Id);
            SetTransactionDatePickerValue(transaction.Date);
            textBoxTransactionAmount.Text = transaction.Amount.ToString();
            textBoxTransactionPrice.Text = transaction.Price.ToString();
            textBoxTransactionNote.Text = transaction.Note;
            _selectedTransaction = transaction;
            DeselectSubDataGrids(dataGridView);
            // Clearing the other sub-grids and the position grid keeps a single selected row
            // across the whole view.
            multiLevelDataGridViewPositions.SelectedIndices = Array.Empty<int>();
        }
        finally
        {
            _updatePriceOnInstrumentSelection = true;
        }

        UpdateControlsStates();
    }

    /// <summary>
    /// Adds the editor's transaction. It checks the reference currency, the portfolio currency and
    /// the fields, confirms the first transaction, applies the add, recalculates the position and
    /// refreshes the grid. It then expands the position's sub-grid if needed and selects the new
    /// transaction.
    /// </summary>
    private async void buttonTransactionAdd_Click(object sender, EventArgs e)
    {
        if (!CheckReferenceCurrencyIsSet() || !CheckPortfolioCurrencyIsSet() || !ValidateTransactionData()) return;
        if (!ShowFirstTransactionWarning()) return;

        // Taken before any change, so the grid's selection state can be restored after
        // RefreshDataAsync.
        var selectionSnapshot = multiLevelDataGridViewPositions.MakeSelectionSnapshot();

        var positionForInstrument = GetPositionForInstrument((InstrumentEntity)comboBoxTransactionInstrument.SelectedItem);
        // An existing editable position is reused so its earlier pending changes stay attached; a
        // plain one gets an editable wrapper.
        var position = positionForInstrument as EditablePositionEntity ?? positionForInstrument.AsEditable();
        var transaction = FieldsToTransaction(position);

        if (!await AddTransactionAsync(position, transaction))
        {
            ReportInvalidAmountForPosition();
            return;
        }

        // The index is read after the add, because a new position only gets a row inside
        // AddTransactionUnsafeAsync.
        await RecalculateDataGridFillerPositionAsync(_positionFiller.IndexOf(position));

        _updatePriceOnInstrumentSelection = false;
        try
        {
            await multiLevelDataGridViewPositions.RefreshDataAsync(selectionSnapshot);

            var index = _positionFiller.IndexOf(position);
            // If the position's sub-grid is not shown yet, ToggleSubGridAsync opens it, so the new
            // transaction can be selected.
            var subGrid = multiLevelDataGridViewPositions.GetSubGridByIndex(index) ??
                          await multiLevelDataGridViewPositions.ToggleSubGridAsync(index);
            if (subGrid != null && subGrid.DataGridFiller != null) 
                subGrid.SelectedIndices = new[] { subGrid.DataGridFiller.IndexOf(transaction) };
        }
        finally
        {
            _updatePriceOnInstrumentSelection = true;
        }

        _selectedTransaction = transaction;
        UpdateControlsStates();
    }

    /// <summary>
    /// Replaces the selected transaction with the editor's values. With the same instrument the
    /// transaction is changed in place inside its position. With another instrument it is removed
    /// from the old position and added to the target position as a new transaction.
    /// </summary>
    private async void buttonTransactionModify_Click(object sender, EventArgs e)
    {
        if (_selectedTransaction == null)
        {
            ScreenUtils.ShowInvalidInputMessageBox("No transaction is selected!");
            return;
        }
        if (!ValidateTransactionData()) return;

        var selectionSnapshot = multiLevelDataGridViewPositions.MakeSelectionSnapshot();

        var positionForInstrument = GetPositionForInstrument((InstrumentEntity)comboBoxTransactionInstrument.SelectedItem);
        var position = positionForInstrument as EditablePositionEntity ?? positionForInstrument.AsEditable();
        var transaction = FieldsToTransaction(position, _selectedTransaction);

        // Instruments are compared by Id, since the entity instances may differ.
        if (position.Instrument.Id == _selectedTransaction.Position.Instrument.Id)
        {
            var transactionFiller = await _positionFiller.GetSubDataGridFillerByEntityAsync(position);
            // The amount check runs on the position's transactions with the old version left out
            // and the edited one inserted at its date.
            var transactions = transactionFiller.Entities.Where(tr => tr != _selectedTransaction)
                                                         .OrderBy(b => b.Date)
                                                         .InsertAfter(tr => tr.Date <= transaction.Date, transaction);
            if (!CheckAmountValid(transactions))
            {
                ReportInvalidAmountForPosition();
                return;
            }

            // Swaps the old transaction's amount and price contribution for the new one in the
            // position's totals.
            RecalculatePosition(position, transaction, _selectedTransaction);
            var positionIndex = _positionFiller.Update(position);
            _modifiedPositions.Add(position);
            transactionFiller.Update(transaction);
            // Only a selected plain stored transaction needs its edited copy added to the pending
            // set; an editable selection is taken to be one already tracked there.
            if (_selectedTransaction is not EditableTransactionEntity)
            {
                var modifiedList = _modifiedTransactions.GetValueOrDefault(position, new EditableEntityHashSet<EditableTransactionEntity, TransactionEntity>());
                modifiedList.Add(transaction);
                _modifiedTransactions[position] = modifiedList;
            }

            await RecalculateDataGridFillerPositionAsync(positionIndex);
        }
        else
        {
            // The original position is fetched in editable form, reusing a pending one so its
            // other changes are kept.
            var originalPosition = GetEditablePositionOrCreate(_selectedTransaction.Position);
            var transactionFiller = await _positionFiller.GetSubDataGridFillerByEntityAsync(position);
            var originalTransactionFiller = await _positionFiller.GetSubDataGridFillerByEntityAsync(originalPosition);

            // The moved transaction gets a fresh base entity, so saving inserts it under the
            // target position while the original is deleted from the old one.
            transaction = transaction.CopyWithDifferentBaseEntity(TransactionEntity.CreateNew());

            // Both checks run before anything is changed, so a refusal leaves every pending
            // collection untouched.
            if (!CanAddTransaction(transactionFiller, transaction) ||
                !CanRemoveTransaction(originalTransactionFiller, _selectedTransaction))
            {
                ReportInvalidAmountForPosition();
                return;
            }

            // The add runs before the removal; the removal may empty the original position and
            // drop its row, which the index check below accounts for.
            await AddTransactionUnsafeAsync(position, transaction);
            await RemoveTransactionUnsafeAsync(originalPosition, _selectedTransaction);
            await RecalculateDataGridFillerPositionAsync(_positionFiller.IndexOf(position));
            // The old position, unless the move emptied it, lost a transaction too.
            var originalIndex = _positionFiller.IndexOf(originalPosition);
            if (originalIndex != -1) await RecalculateDataGridFillerPositionAsync(originalIndex);
        }

        // The refresh and the re-selection of the edited transaction run with price lookup
        // disabled, so the entered price stays in the editor.
        _updatePriceOnInstrumentSelection = false;
        try
        {
            await multiLevelDataGridViewPositions.RefreshDataAsync(selectionSnapshot);

            var index = _positionFiller.IndexOf(position);
            var subGrid = multiLevelDataGridViewPositions.GetSubGridByIndex(index) ??
                          await multiLevelDataGridViewPositions.ToggleSubGridAsync(index);
            if (subGrid != null && subGrid.DataGridFiller != null) 
                subGrid.SelectedIndices = new[] { subGrid.DataGridFiller.IndexOf(transaction) };
        }
        finally
        {
            _updatePriceOnInstrumentSelection = true;
        }

        _selectedTransaction = transaction;
        UpdateControlsStates();
    }

    /// <summary>
    /// Removes the selected transaction after confirmation; a stored transaction is queued for
    /// deletion and applied on save.
    /// </summary>
    private async void buttonTransactionDelete_Click(object sender, EventArgs e)
    {
        if (_selectedTransaction == null)
        {
            ScreenUtils.ShowInvalidInputMessageBox("No transaction is selected!");
            return;
        }

        var result = MessageBox.Show("Do you really want to remove this transaction?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        if (result != DialogResult.Yes) return;

        var selectionSnapshot = multiLevelDataGridViewPositions.MakeSelectionSnapshot();
        // Reusing the tracked editable position keeps its other pending changes while its totals
        // are reduced.
        var position = GetEditablePositionOrCreate(_selectedTransaction.Position);

        if (!await RemoveTransactionAsync(position, _selectedTransaction))
        {
            ReportInvalidAmountForPosition();
            return;
        }

        _selectedTransaction = null;
        // -1 here means the removal emptied the position and its row was dropped, so there is
        // nothing to recalculate.
        var positionIndex = _positionFiller.IndexOf(position);

        if (positionIndex != -1)
        {
            await RecalculateDataGridFillerPositionAsync(positionIndex);

            _updatePriceOnInstrumentSelection = false;
            try
            {
                await multiLevelDataGridViewPositions.RefreshDataAsync(selectionSnapshot);
            }
            finally
            {
                _updatePriceOnInstrumentSelection = true;
            }
        }
        else
        {
            await multiLevelDataGridViewPositions.RefreshDataAsync(selectionSnapshot);
        }

        UpdateControlsStates();
    }

    private void dateTimePickerTransactionDate_DropDown(object sender, EventArgs e)
    {
        // While the calendar is open, price lookups are suspended, so moving through dates in it
        // does not load a price for each change.
        _updatePriceOnInstrumentSelection = false;
    }


    private async void dateTimePickerTransactionDate_CloseUp(object sender, EventArgs e)
    {
        // When the calendar closes, lookups are re-enabled and one price is loaded for the chosen
        // date.
        _updatePriceOnInstrumentSelection = true;
        await SetInstrumentPriceToTextBoxAsync();
    }

    private void SetTransactionDatePickerValue(DateTime value)
    {
        // Set before Value, so the ValueChanged handler skips one price lookup.
        _pickerDateChangedProgramatically = true;
        dateTimePickerTransactionDate.Value = value;
    }

    private async void dateTimePickerTransactionDate_ValueChanged(object sender, EventArgs e)
    {
        // A programmatic change clears the flag and skips the lookup once; user changes reach the
        // lookup, which itself returns early while the calendar is open.
        if (_pickerDateChangedProgramatically)
        {
            _pickerDateChangedProgramatically = false;
            return;
        }

        await SetInstrumentPriceToTextBoxAsync();
    }

    private void multiLevelDataGridViewPositions_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
    {
        // Stores the positions grid's layout under its own key on every column width change.
        IZaldeTiaApp.Instance.Configuration.SaveTableConfig(POSITION_TABLE_ID, multiLevelDataGridViewPositions.Config);
    }

    #endregion Event handlers

    // Local event handlers

    private void App_DataChanged(object sender, DataChangedEventArgs e)
    {
        // Notifications sent by this screen (SaveAsync passes this) and those arriving before the
        // window handle exists are dropped; all others are queued for UpdateData.
        if (sender == this || !IsHandleCreated) return;
        _dataUpdateQueue.Process(e);
    }

    /// <summary>
    /// Merges one external change into the screen. It snapshots the editor fields, runs the checks
    /// in a fixed order, and then refreshes the controls once. A check returning false, or any
    /// exception, closes the screen instead.
    /// </summary>
    private async Task UpdateData(DataChangedEventArgs e)
    {
        try
        {
            EditorState editorState = SnapshotEditorState();
            OnDataChagedRefreshState refreshState = new();

            // The checks mutate the pending collections and the refresh state, so their order
            // matters: instruments and currencies are merged before positions and transactions.
            // The || chain stops at the first check that returns false.
            if (!CheckPortfolioChanged(e, refreshState) ||
                !CheckInstrumentChanged(e, refreshState) ||
                !CheckInstrumentHistoryChanged(e, refreshState) ||
                !CheckCurrencyChanged(e, refreshState) ||
                !CheckCurrencyHistoryChanged(e, refreshState) ||
                !CheckPositionAndTransactionChanged(e, refreshState)
            ) { CloseScreen(); return; }

            await RefreshAfterDataChangeAsync(refreshState, editorState);
        }
        catch (Exception ex)
        {
            ScreenUtils.ShowErrorMessageBox("An error occured during refresh. Screen will be closed to prevent data corruption.\n" + ex.Message);
            CloseScreen();
        }
    }

    private bool CheckPortfolioChanged(DataChangedEventArgs e, OnDataChagedRefreshState state)
    {
        // When the displayed portfolio was modified elsewhere and local basic edits exist, the
        // user chooses: No keeps the local edits and skips the basic-info refresh, Yes reloads
        // them.
        if (e.GetChangedEntities<PortfolioEntity>(DataChangeType.MODIFICATION).Contains(_displayedEntity))
        {
            if (IsBasicDataChanged())
            {
                var result = MessageBox.Show(
                    "Portfolio was changed by other control! Do you want to reload data and lose changes you made here?", "Portfolio changed",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result != DialogResult.Yes) return true;
            }
            state.BasicInfoNeedRefresh = true;
        }
        else if (e.GetChangedEntities<PortfolioEntity>(DataChangeType.REMOVAL).Contains(_displayedEntity))
        {
            ScreenUtils.ShowErrorMessageBox("Portfolio was deleted by other control! The screen will be closed.");
            // A removed portfolio cannot be edited further; returning false makes UpdateData close
            // the screen.
            return false;
        }

        return true;
    }

    private bool CheckInstrumentChanged(DataChangedEventArgs e, OnDataChagedRefreshState state)
    {
        // Any instrument change refreshes the combo list. A modified instrument used by a shown
        // position also refreshes the grid, and pending positions whose instrument was removed are
        // discarded along with their pending transactions.
        if (e.IsEntityTypeChanged<InstrumentEntity>())
        {
            state.InstrumentNeedRefresh = true;
            ScreenUtils.UpdateEntityListAfterDataChange(_instruments, e);
            SortInstrumentsByName(_instruments);

            var modifiedInstruments = e.GetChangedEntities<InstrumentEntity>(DataChangeType.MODIFICATION);
            if (modifiedInstruments.Any())
            {
                var modifiedInstrumentsSet = new HashSet<InstrumentEntity>(modifiedInstruments);
                var affectedPositions = _positionFiller.Entities.Where(p => modifiedInstrumentsSet.Contains(p.Instrument));
                if (affectedPositions.Any())
                {
                    state.PositionNeedRefresh = true;
                }
            }

            var removedInstruments = e.GetChangedEntities<InstrumentEntity>(DataChangeType.REMOVAL);
            if (removedInstruments.Any())
            {
                var removedInstrumentsSet = new HashSet<InstrumentEntity>(removedInstruments);
                var affectedPositions = _modifiedPositions.Where(p => removedInstrumentsSet.Contains(p.Instrument)).ToList();
                if (affectedPositions.Any())
                {
                    state.PositionNeedRefresh = true;
                    MessageBox.Show(
                        "There are new or modified transactions with instrument that was deleted by other control. Conflicting transactions will be removed to prevent data corruption.",
                        "Data correction", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    foreach (var position in affectedPositions)
                    {
                        _positionFiller.Remove(position);
                        _modifiedPositions.Remove(position);
                        _modifiedTransactions.Remove(position);
                    }
                }
            }
        }

        return true;
    }

    private bool CheckInstrumentHistoryChanged(DataChangedEventArgs e, OnDataChagedRefreshState state)
    {
        // Collects each instrument that received history changes once.
        var instrumentWithChangedPrice = e.GetChangedEntities<InstrumentHistoryEntity>().Select(h => h.Instrument).Distinct().ToList();
        if (instrumentWithChangedPrice.Any())
        {
            var instrumentWithChangedPriceSet = new HashSet<InstrumentEntity>(instrumentWithChangedPrice);
            var affectedPositions = _positionFiller.Entities.Where(p => instrumentWithChangedPriceSet.Contains(p.Instrument));
            // Concat and Where stay lazy, so the filler's entities are filtered only when
            // RefreshAfterDataChangeAsync enumerates the list, after the later checks have changed
            // the filler.
            state.PositionsForRecalculation = state.PositionsForRecalculation.Concat(affectedPositions);
        }

        return true;
    }

    private bool CheckCurrencyChanged(DataChangedEventArgs e, OnDataChagedRefreshState state)
    {
        // Like CheckInstrumentChanged: the currency list is updated and re-sorted, and a modified
        // currency used by a shown position's instrument refreshes the grid.
        if (e.IsEntityTypeChanged<CurrencyEntity>())
        {
            state.CurrencyNeedRefresh = true;
            ScreenUtils.UpdateEntityListAfterDataChange(_currencies, e);
            SortCurrenciesByShortName(_currencies);

            var modifiedCurrency = e.GetChangedEntities<CurrencyEntity>(DataChangeType.MODIFICATION);
            if (modifiedCurrency.Any())
            {
                var modifiedCurrencySet = new HashSet<CurrencyEntity>(modifiedCurrency);
                var affectedPositions = _positionFiller.Entities.Where(p => modifiedCurrencySet.Contains(p.Instrument.Currency));
                if (affectedPositions.Any())
                {
                    state.PositionNeedRefresh = true;
                }
            }
        }

        return true;
    }

    private bool CheckCurrencyHistoryChanged(DataChangedEventArgs e, OnDataChagedRefreshState state)
    {
        // Positions whose instrument currency got new history values are recalculated. Their
        // pending portfolio-currency totals are recomputed, for every pending position if the
        // portfolio's own currency changed, otherwise only for the affected ones.
        var affectedCurrencies = e.GetChangedEntities<CurrencyHistoryEntity>().Select(h => h.Currency).Distinct().ToList();
        if (affectedCurrencies.Any())
        {
            var affectedCurrenciesSet = new HashSet<CurrencyEntity>(affectedCurrencies);
            var affectedPositions = _positionFiller.Entities.Where(p => affectedCurrenciesSet.Contains(p.Instrument.Currency));
            if (!affectedPositions.Any()) return true;
            state.PositionsForRecalculation = state.PositionsForRecalculation.Concat(affectedPositions);

            IEnumerable<EditablePositionEntity> affectedModifiedPositions;
            if (!affectedCurrencies.Contains(DisplayedEntity.Currency))
            {
                affectedModifiedPositions = _modifiedPositions.Intersect(affectedPositions).Cast<EditablePositionEntity>();
            }
            else
            {
                affectedModifiedPositions = _modifiedPositions;
            }

            if (affectedModifiedPositions.Any())
            {
                state.PositionNeedRefresh = true;
                foreach (var position in affectedModifiedPositions)
                {
                    var transactionFiller = _positionFiller.GetSubDataGridFillerByEntityWithoutLoading(position);
                    // Sums PricePortfolio times Amount over the position's shown transactions.
                    // Example: 10 at 5 and -4 at 6 give 50 - 24 = 26.
                    position.SetPriceInPortfolio(transactionFiller.Entities.Sum(t => t.PricePortfolio * t.Amount));
                }
            }
        }

        return true;
    }

    private bool CheckPositionAndTransactionChanged(DataChangedEventArgs e, OnDataChagedRefreshState state)
    {
        if (!e.IsEntityTypeChanged<TransactionEntity>()
            || e.IsEntityTypeChanged<CurrencyHistoryEntity>()) return true; // If only price of instrument has changed in portfolio's currency, there is no need to check for new positions or recalculate instrument, price and earning

        // From here on the grid is refreshed; positions added or modified elsewhere in this
        // portfolio are collected for recalculation.
        state.PositionNeedRefresh = true;

        HashSet<EditablePositionEntity> positionsForVerification = new();
        var addedPositions = e.GetChangedEntities<PositionEntity>(DataChangeType.ADDITION).Where(p => p.Portfolio == _displayedEntity);
        var modifiedPositions = e.GetChangedEntities<PositionEntity>(DataChangeType.MODIFICATION).Where(p => p.Portfolio == _displayedEntity);
        HashSet<PositionEntity> positionsForRecalculation = new(addedPositions.Concat(modifiedPositions));

        // If new position with same instrument as existing one was added, it will be merged
        // Existing editable position will also be moved to _modifiedPositions.
        // If this positions was in _modifiedTransactions as plain, it will then become editable.
        CheckDataUpdateAddedPositions(e);
        // Added transactions are merged after added positions, so a transaction of a newly added
        // position finds that position's row.
        CheckDataUpdateAddedTransactions(e);
        CheckDataUpdateDeletedTransactions(e);
        CheckDataUpdateModifiedTransactions(e);
        CheckDataUpdateDeletedPositions(e, positionsForVerification, positionsForRecalculation);

        // Pending positions that were also added or modified elsewhere are checked for valid
        // amounts together with those that CheckDataUpdateDeletedPositions rebuilt.
        positionsForVerification.UnionWith(_modifiedPositions.Intersect(addedPositions.Concat(modifiedPositions)).Cast<EditablePositionEntity>());

        VerifyAndUpdatePositionsAfterDataUpdate(positionsForVerification);

        state.PositionsForRecalculation = state.PositionsForRecalculation.Concat(positionsForRecalculation);

        return true;
    }

    /// <summary>
    /// For each position of this portfolio added elsewhere: if a pending position for the same
    /// instrument exists here, it is moved onto the added entity, carrying its row, its pending
    /// transactions and its collection entries; otherwise the added position just gets a new row.
    /// </summary>
    private void CheckDataUpdateAddedPositions(DataChangedEventArgs e)
    {
        var addedPositions = e.GetChangedEntities<PositionEntity>(DataChangeType.ADDITION).Where(p => p.Portfolio == _displayedEntity);

        foreach (var newPosition in addedPositions)
        {
            var positionEditable = _modifiedPositions.FirstOrDefault(p => p.Instrument == newPosition.Instrument);
            if (positionEditable != null)
            {
                var newEditablePosition = positionEditable.CopyWithDifferentBaseEntity(newPosition);
                _positionFiller.Remove(positionEditable);
                _positionFiller.Add(newEditablePosition);
                var transactions = _modifiedTransactions[positionEditable];
                foreach (var transaction in transactions)
                {
                    // Each pending transaction is pointed at the rebased position, so saving
                    // writes it under the added entity.
                    transaction.SetPosition(newEditablePosition);
                }
                _modifiedPositions.Remove(positionEditable);
                _modifiedPositions.Add(newEditablePosition);
                _modifiedTransactions.Remove(positionEditable);
                _modifiedTransactions.Add(newEditablePosition, transactions);
                // Add transactions from modified position after _deletedPositions check.
                // if position was deleted, but then added, data had probably to be recalculated (IE. position was also modified), thus the only possibility is that this position had no transactions and will be deleted.
                _positionFiller.GetSubDataGridFillerByEntityWithoutLoading(newEditablePosition).AddRange(transactions);
            }
            else
            {
                _positionFiller.Add(newPosition);
            }
        }
    }

    /// <summary>
    /// Adds transactions saved elsewhere to their positions' sub-fillers, grouped by position. A
    /// position queued for deletion here is revived as a pending editable position first, because
    /// it now has transactions again.
    /// </summary>
    private void CheckDataUpdateAddedTransactions(DataChangedEventArgs e)
    {
        var addedTransactions = e.GetChangedEntities<TransactionEntity>(DataChangeType.ADDITION).Where(t => t.Position.Portfolio == _displayedEntity);

        var addedTransactionsFiltered = addedTransactions.GroupBy(t => t.Position);

        foreach (var addedGroup in addedTransactionsFiltered)
        {
            var positionKey = addedGroup.Key;
            TransactionDataGridFiller transactionFiller;

            if (_deletedPositions.Contains(positionKey))
            {
                _deletedPositions.Remove(positionKey);
                var editablePosition = GetEditablePositionOrCreate(positionKey);
                _positionFiller.Add(editablePosition);
                _modifiedPositions.Add(editablePosition);
                positionKey = editablePosition;
            }

            transactionFiller = _positionFiller.GetSubDataGridFillerByEntityWithoutLoading(positionKey);

            transactionFiller.AddRange(addedGroup);
        }
    }

    private void CheckDataUpdateDeletedTransactions(DataChangedEventArgs e)
    {
        // Transactions of this portfolio removed elsewhere fall into two groups: those with
        // pending local modifications, where the user is asked, and the rest, which are simply
        // removed here.
        var removedTransactions = e.GetChangedEntities<TransactionEntity>(DataChangeType.REMOVAL).Where(t => t.Position.Portfolio == _displayedEntity);

        if (removedTransactions.Any())
        {
            var conflictingTransactions = removedTransactions.Where(t => _modifiedTransactions.ContainsKey(t.Position) && _modifiedTransactions[t.Position].Contains(t));
            if (conflictingTransactions.Any())
            {
                // Materialized before the dialog and the loops, because the lazy query reads
                // _modifiedTransactions, which the loop below changes.
                conflictingTransactions = conflictingTransactions.ToList();
                // MODIFICATION CONFLICT 
                var result = MessageBox.Show(
                    "Transaction modified in this screen was already removed in another control. Do you want to preserve your current changes?",
                    "Modification conflict",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                var removedTransactionsGrouped = conflictingTransactions.GroupBy(t => t.Position);
                foreach (var group in removedTransactionsGrouped)
                {
                    var position = GetEditablePositionOrCreate(group.Key);
                    var transactionFiller = _positionFiller.GetSubDataGridFillerByEntityWithoutLoading(position);
                    // Sorting is suspended while rows are removed and added in a batch and
                    // restored afterwards.
                    var sortingSuspended = transactionFiller.Sorter.SuspendSorting();
                    foreach (var transaction in group)
                    {
                        if (result == DialogResult.Yes)
                        {
                            _modifiedTransactions[position].TryGetValue(transaction, out var originalTransaction);
                            // Keeping the edit turns it into a new transaction, so saving inserts
                            // it instead of updating a row that no longer exists.
                            var newModifiedTransaction = originalTransaction.CopyEditableAsNew();
                            _modifiedTransactions[position].Remove(transaction);
                            _modifiedTransactions[position].Add(newModifiedTransaction);
                            transactionFiller.Remove(transaction);
                            transactionFiller.Add(newModifiedTransaction);
                        }
                        else
                        {
                            _modifiedTransactions[position].Remove(transaction);
                            transactionFiller.Remove(transaction);
                        }
                    }

                    transactionFiller.Sorter.RestoreSorting(sortingSuspended);
                    // Removing pending transactions may leave the position with no pending
                    // changes, so its membership in _modifiedPositions is recomputed.
                    CheckAndRestorePositionModificationState(position);
                }
            }

            var removedTransactionsWithoutModified = removedTransactions.Except(conflictingTransactions);
            var removedTransactionsWithoutModifiedFiltered = removedTransactionsWithoutModified.GroupBy(t => t.Position);
            foreach (var group in removedTransactionsWithoutModifiedFiltered)
            {
                // REMOVED AND NOT MODIFIED
                var transactionFiller = _positionFiller.GetSubDataGridFillerByEntityWithoutLoading(group.Key);
                bool deletedContainingPosition = false;
                foreach (var transaction in group)
                {
                    // Tracks whether any removed transaction had also been queued for deletion
                    // here, which changes the position's pending state.
                    deletedContainingPosition |= _deletedTransactions.Remove(transaction);
                    transactionFiller?.Remove(transaction);
                }

                if (transactionFiller != null && transactionFiller.RowCount > 0)
                {
                    // Contains remaining transactions
                    if (deletedContainingPosition)
                    {
                        CheckAndRestorePositionModificationState(group.Key);
                    }
                }
                else
                {
                    // When no transactions remain, the position is queued for deletion and its row
                    // is removed.
                    _modifiedPositions.Remove(group.Key);
                    _deletedPositions.Add(group.Key);
                    _positionFiller.Remove(group.Key);
                }
            }
        }
    }

    private void CheckDataUpdateModifiedTransactions(DataChangedEventArgs e)
    {
        var modifiedTransactions = e.GetChangedEntities<TransactionEntity>(DataChangeType.MODIFICATION).Where(t => t.Position.Portfolio == _displayedEntity);

        // Modifications elsewhere can conflict with local modifications or with local deletions;
        // each kind is handled separately.
        CheckDataUpdateModifiedTransactionsModificationConflict(modifiedTransactions);
        CheckDataUpdateModifiedTransactionsDeletionConflict(modifiedTransactions);
    }

    private void CheckDataUpdateModifiedTransactionsModificationConflict(IEnumerable<TransactionEntity> modifiedTransactions)
    {
        //MODIFIED AND MODIFICATION CONFLICT
        var conflictingTransactions = modifiedTransactions.Where(t => _modifiedTransactions.ContainsKey(t.Position) && _modifiedTransactions[t.Position].Contains(t));

        if (!conflictingTransactions.Any()) return;

        var result = MessageBox.Show(
            "Transactions modified in this screen were already modified and saved in another control. Do you want to preserve your current changes?",
            "Modification conflict",
            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        // Yes keeps the local versions, which then overwrite the other changes on save. No drops
        // them and shows the saved versions below.
        if (result == DialogResult.Yes) return;

        var groupedTransactions = conflictingTransactions.GroupBy(t => t.Position);
        foreach (var group in groupedTransactions)
        {
            var transactionFiller = _positionFiller.GetSubDataGridFillerByEntityWithoutLoading(group.Key);
            var sortingSuspended = transactionFiller.Sorter.SuspendSorting();
            foreach (var transaction in group)
            {
                _modifiedTransactions[group.Key].Remove(transaction);
                transactionFiller.Update(transaction);
            }

            transactionFiller.Sorter.RestoreSorting(sortingSuspended);
            CheckAndRestorePositionModificationState(group.Key);
            // A position left with no pending changes gets its row refreshed from the saved
            // entity.
            if (!_modifiedPositions.Contains(group.Key))
            {
                _positionFiller.Update(group.Key);
            }
        }
    }

    private void CheckDataUpdateModifiedTransactionsDeletionConflict(IEnumerable<TransactionEntity> modifiedTransactions)
    {
        // Finds transactions deleted here that were modified elsewhere, within positions that are
        // pending or queued for deletion.
        var transactionsInDeletedPositionsOrDeletedTransactionsOfPosition = modifiedTransactions.Where(t => (_modifiedPositions.Contains(t.Position) || _deletedPositions.Contains(t.Position)) && _deletedTransactions.Contains(t));

        if (transactionsInDeletedPositionsOrDeletedTransactionsOfPosition.Any())
        {
            var groupedTransactions = transactionsInDeletedPositionsOrDeletedTransactionsOfPosition.ToList().GroupBy(t => t.Position);
            foreach (var group in groupedTransactions)
            {
                var position = group.Key;
                var result = MessageBox.Show(
                    $"Some deleted transactions for position '{position.Instrument}' were modified by another control. Do you want to delete them anyway?",
                    "Modification conflict",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                // Yes keeps the local deletion; No restores the transactions, reviving their
                // position first if it was queued for deletion.
                if (result == DialogResult.Yes) continue;

                if (_deletedPositions.Contains(position))
                {
                    _deletedPositions.Remove(position);
                    _positionFiller.Add(position);
                }

                var transactionFiller = _positionFiller.GetSubDataGridFillerByEntityWithoutLoading(position);
                var sortingSuspended = transactionFiller.Sorter.SuspendSorting();
                foreach (var transaction in group)
                {
                    _deletedTransactions.Remove(transaction);
                    transactionFiller.Add(transaction);
                }
                transactionFiller.Sorter.RestoreSorting(sortingSuspended);

                // A revived position that still has pending changes is turned into a tracked
                // editable row, so CheckAndRestorePositionModificationState finds it editable.
                if (!_modifiedPositions.Contains(position) && IsPositionActuallyModified(position))
                {
                    var editablePosition = position.AsEditable();
                    _positionFiller.Update(editablePosition);
                    _modifiedPositions.Add(editablePosition);
                }

                CheckAndRestorePositionModificationState(position);
            }
        }
    }

    private void CheckDataUpdateDeletedPositions(DataChangedEventArgs e, ICollection<EditablePositionEntity> positionsForVerification, ICollection<PositionEntity> positionsForRecalculation)
    {
        // For each position of this portfolio removed elsewhere: a pending position is rebuilt on
        // a new base entity with its pending transactions and marked for verification and
        // recalculation. A position queued for deletion here is dropped from the deletion sets,
        // and any other position just loses its row.
        var removedPositions = e.GetChangedEntities<PositionEntity>(DataChangeType.REMOVAL).Where(p => p.Portfolio == _displayedEntity);

        foreach (var removedPosition in removedPositions)
        {
            var positionEditable = _modifiedPositions.FirstOrDefault(p => p == removedPosition);
            if (positionEditable != null)
            {
                // CopyAsNew gives the base a fresh identity, so saving inserts the position again
                // instead of updating the removed row.
                var newEditablePosition = positionEditable.CopyWithDifferentBaseEntity(positionEditable.BaseEntity.CopyAsNew());
                var transactions = _modifiedTransactions[positionEditable];
                foreach (var transaction in transactions)
                {
                    transaction.SetPosition(newEditablePosition);
                }
                _positionFiller.Remove(positionEditable);
                var positionIndex = _positionFiller.Add(newEditablePosition);
                var transactionFiller = _positionFiller.GetSubDataGridFillerWithoutLoading(positionIndex);
                transactionFiller.AddRange(transactions);
                _modifiedPositions.Remove(positionEditable);
                _modifiedPositions.Add(newEditablePosition);
                _modifiedTransactions.Remove(positionEditable);
                _modifiedTransactions.Add(newEditablePosition, transactions);
                positionsForVerification.Add(newEditablePosition);
                positionsForRecalculation.Add(newEditablePosition);
            }
            else
            {
                if (_deletedPositions.Contains(removedPosition))
                {
                    _deletedPositions.Remove(removedPosition);
                    _deletedTransactions.RemoveWhere(t => t.Position == removedPosition);
                }
                else
                {
                    _positionFiller.Remove(removedPosition);
                }
            }
        }
    }

    /// <summary>
    /// For each position, checks the date-ordered running amount. If it went negative, the local
    /// changes are discarded: new transactions are removed, modified ones are reverted to their
    /// base, and deleted ones are put back. An empty position is then dropped; otherwise its totals
    /// are rebuilt from every remaining transaction.
    /// </summary>
    private void VerifyAndUpdatePositionsAfterDataUpdate(IEnumerable<EditablePositionEntity> positions)
    {
        foreach (var positionEntity in positions)
        {
            var transactionFiller = _positionFiller.GetSubDataGridFillerByEntityWithoutLoading(positionEntity);
            IEnumerable<TransactionEntity> transactions = transactionFiller.Entities.OrderBy(e => e.Date);

            if (!CheckAmountValid(transactions))
            {
                ScreenUtils.ShowErrorMessageBox($"Amount of instrument in the position '{positionEntity.Instrument.Name}' became invalid during refresh. Unsaved changes of this position will be discarded to prevent data corruption.");
                var sortingSuspended = transactionFiller.Sorter.SuspendSorting();
                if (_modifiedTransactions.ContainsKey(positionEntity))
                {
                    foreach (var transaction in _modifiedTransactions[positionEntity])
                    {
                        if (transaction.IsNew)
                        {
                            transactionFiller.Remove(transaction);
                        }
                        else
                        {
                            transactionFiller.Update(transaction.BaseEntity);
                        }
                    }
                    _modifiedTransactions.Remove(positionEntity);
                }
                if (_deletedTransactions.Any(t => t.Position == positionEntity))
                {
                    transactionFiller.AddRange(_deletedTransactions.Where(t => t.Position == positionEntity));
                    _deletedTransactions.RemoveWhere(t => t.Position == positionEntity);
                }
                transactionFiller.Sorter.RestoreSorting(sortingSuspended);
                _modifiedPositions.Remove(positionEntity);
                // After discarding, the row shows the unmodified base position.
                _positionFiller.Update(positionEntity.BaseEntity);
            }

            if (transactionFiller.RowCount == 0)
            {
                // If position is new, it means it is editable version of existing position and was only modified to point to another position belonging to updated portfolio, which is not affected by data change.
                if (!positionEntity.IsNew)
                {
                    _deletedPositions.Add(positionEntity);
                }
                _positionFiller.Remove(positionEntity);
            }
            else
            {
                // Update position
                decimal amount = 0, price = 0, pricePortfolio = 0;
                // Totals are rebuilt from scratch. Example: 10 at 5 and -4 at 6 give amount 6,
                // price 26 and NullEarning 26/6, about 4.33.
                foreach (var tr in transactionFiller.Entities)
                {
                    amount += tr.Amount;
                    price += tr.Price * tr.Amount;
                    pricePortfolio += tr.PricePortfolio * tr.Amount;
                }

                positionEntity.SetAmount(amount);
                positionEntity.SetPrice(price);
                positionEntity.SetPriceInPortfolio(pricePortfolio);
                positionEntity.SetNullEarning(amount > 0 ? price / amount : 0);
            }
        }
    }

    private async Task RefreshAfterDataChangeAsync(OnDataChagedRefreshState refreshState, EditorState editorState)
    {
        // Distinct removes positions collected by more than one check, so each is recalculated
        // once.
        var positionsForRecalculation = refreshState.PositionsForRecalculation.Distinct();

        if (positionsForRecalculation.Any())
        {
            refreshState.PositionNeedRefresh = true;

            // Update positions that were affected as whole, or due to modification of instrument and/or currency price
            // This is done in case displayed sub-dataGrids are not synchronized with cached positions/transactions
            await LoadingDialog.ShowLoading(() =>
            {
                foreach (var position in positionsForRecalculation)
                {
                    var positionIndex = _positionFiller.IndexOf(position);
                    // A position removed from the grid while merging has no row to recalculate.
                    if (positionIndex == -1)
                    {
                        continue;
                    }

                    _positionFiller.RecalculatePositionAsync(positionIndex).Wait();
                }
            }, "Refreshing data");
        }

        if (refreshState.BasicInfoNeedRefresh)
        {
            // The currency selected before the refresh is kept; if the reloaded portfolio has
            // another currency, the combo is set back to the earlier choice.
            var currencyId = ((CurrencyEntity)comboBoxCurrency.SelectedItem)?.Id;
            FillGuiBasicInfo();
            if (_displayedEntity.Currency?.Id != currencyId)
            {
                FillGuiCurrency(currencyId);
            }
        }
        else if (refreshState.CurrencyNeedRefresh)
        {
            FillGuiCurrency(((CurrencyEntity)comboBoxCurrency.SelectedItem)?.Id);
        }

        if (refreshState.InstrumentNeedRefresh)
        {
            // Refilling the instrument combo keeps the selected instrument by Id without loading a
            // new price into the editor.
            _updatePriceOnInstrumentSelection = false;
            try
            {
                var selectedInstrumentId = ((InstrumentEntity)comboBoxTransactionInstrument.SelectedItem)?.Id;
                FillGuiTransactionInstrument(selectedInstrumentId);
            }
            finally
            {
                _updatePriceOnInstrumentSelection = true;
            }
        }

        if (refreshState.PositionNeedRefresh)
        {
            await RefreshAndRestoreEditorStateAsync(editorState);
        }

        // The currency label is always set again, since the instrument list or selection may have
        // changed.
        SetEditorCurrencyFromSelectedInstrument();
    }

    private bool IsPositionActuallyModified(PositionEntity position)
    {
        // A position counts as modified when it has a non-empty pending transaction set or any
        // transaction queued for deletion.
        return (_modifiedTransactions.ContainsKey(position) && _modifiedTransactions[position].Count > 0) || _deletedTransactions.Any(t => t.Position == position);
    }

    /// <summary>
    /// Check if the position is in _modifiedTransaction or _deletedTransactions. If so, it is moved to _modifiedPositions. Otherwise, it is removed from _modifiedPositions!
    /// </summary>
    private void CheckAndRestorePositionModificationState(PositionEntity position)
    {
        bool isPositionModified = false;
        if (_modifiedTransactions.ContainsKey(position))
        {
            if (_modifiedTransactions[position].Count > 0)
            {
                isPositionModified = true;
            }
            else
            {
                _modifiedTransactions.Remove(position);
            }
        }

        if (!isPositionModified)
        {
            isPositionModified = _deletedTransactions.Any(t => t.Position == position);
        }

        if (isPositionModified)
        {
            if (!_modifiedPositions.Contains(position))
            {
                // The row's source entity must already be editable; if it is not, the screen's
                // state is inconsistent and it is closed instead of risking a save.
                if (_positionFiller.GetSourceEntity(_positionFiller.IndexOf(position)) is not EditablePositionEntity editablePosition)
                {
                    ScreenConstraintsFailed();
                    return;
                }
                _modifiedPositions.Add(editablePosition);
            }
        }
        else
        {
            _modifiedPositions.Remove(position);
        }
    }

    /// <summary>
    /// Captures the editor fields and the grid selection before merging, because refreshing the
    /// grid and refilling combos can overwrite them.
    /// </summary>
    private EditorState SnapshotEditorState()
    {
        EditorState state = new();
        state.DateTimeFieldValue = dateTimePickerTransactionDate.Value;
        state.AmountFieldValue = textBoxTransactionAmount.Text;
        state.PriceFieldValue = textBoxTransactionPrice.Text;
        state.NoteFieldValue = textBoxTransactionNote.Text;
        state.SelectedTransaction = _selectedTransaction;
        state.SelectionSnapshot = multiLevelDataGridViewPositions.MakeSelectionSnapshot();
        return state;
    }

    /// <summary>
    /// Use with _updatePriceOnInstrumentSelection = false for the method call duration!
    /// </summary>
    private async Task RefreshAndRestoreEditorStateAsync(EditorState state)
    {
        _updatePriceOnInstrumentSelection = false;
        try
        {
            await multiLevelDataGridViewPositions.RefreshDataAsync(state.SelectionSnapshot);

            if (state.SelectedTransaction != null)
            {
                // The transaction's position may have left the grid during the merge; then the
                // selection is not restored.
                int positionIndex = _positionFiller.IndexOf(state.SelectedTransaction.Position);
                if (positionIndex != -1)
                {
                    var transactionFiller = _positionFiller.GetSubDataGridFillerWithoutLoading(positionIndex);
                    int transactionIndex = transactionFiller.IndexOf(state.SelectedTransaction);
                    // The selected transaction is looked up again in the refreshed sub-filler, so
                    // _selectedTransaction refers to the instance the grid now holds.
                    _selectedTransaction = transactionFiller.GetSourceEntity(transactionIndex);
                }
            }

            // The date is set as a programmatic change, so restoring it triggers no price lookup.
            SetTransactionDatePickerValue(state.DateTimeFieldValue);
            textBoxTransactionAmount.Text = state.AmountFieldValue;
            textBoxTransactionPrice.Text = state.PriceFieldValue;
            textBoxTransactionNote.Text = state.NoteFieldValue;
        }
        finally
        {
            _updatePriceOnInstrumentSelection = true;
        }
    }

    private void ScreenConstraintsFailed()
    {
        MessageBox.Show("Data of the screen has been corrupted. The screen will be closed to prevent saving corrupted data.");
        // Switching screens must happen on the UI thread, so a call from another thread is
        // marshalled with Invoke.
        if (InvokeRequired)
        {
            Invoke(() => BaseForm.SwitchScreen(_previousScreen, disposePrevious: true, askForClose: false));
            return;
        }
        BaseForm.SwitchScreen(_previousScreen, disposePrevious: true, askForClose: false);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The application-wide event is unsubscribed so that later notifications no longer
            // reach a disposed screen.
            IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
            _dataUpdateQueue?.Dispose();
            components?.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Builds and lays out the controls and connects the button, combo, grid and date picker events
    /// to the handlers above.
    /// </summary>
    private void InitializeComponent()
    {
        ZaldeTia.UI.Component.MultiLevelDataGridView.TableConfig tableConfig1 = new ZaldeTia.UI.Component.MultiLevelDataGridView.TableConfig();
        panelButtons = new Panel();
        buttonSave = new Button();
        buttonCancel = new Button();
        tableLayoutPanelBasicInformation = new TableLayoutPanel();
        labelName = new Label();
        textBoxName = new TextBox();
        labelCurrency = new Label();
        labelNote = new Label();
        textBoxNote = new TextBox();
        comboBoxCurrency = new ComboBox();
        multiLevelDataGridViewPositions = new ZaldeTia.UI.Component.MultiLevelDataGridView.MultiLevelDataGridView();
        tableLayoutPanel1 = new TableLayoutPanel();
        labelTransactionInstrument = new Label();
        labelTransactionAmount = new Label();
        labelTransactionPrice = new Label();
        comboBoxTransactionInstrument = new ComboBox();
        textBoxTransactionAmount = new TextBox();
        textBoxTransactionPrice = new TextBox();
        labelTransactionCurrency = new Label();
        labelTransactionNote = new Label();
        textBoxTransactionNote = new TextBox();
        tableLayoutPanel2 = new TableLayoutPanel();
        buttonTransactionAdd = new Button();
        buttonTransactionModify = new Button();
        buttonTransactionDelete = new Button();
        label1 = new Label();
        dateTimePickerTransactionDate = new DateTimePicker();
        groupBoxBasicInfo = new GroupBox();
        groupBoxPositions = new GroupBox();
        panelWrapper = new Panel();
        panelButtons.SuspendLayout();
        tableLayoutPanelBasicInformation.SuspendLayout();
        tableLayoutPanel1.SuspendLayout();
        tableLayoutPanel2.SuspendLayout();
        groupBoxBasicInfo.SuspendLayout();
        groupBoxPositions.SuspendLayout();
        panelWrapper.SuspendLayout();
        SuspendLayout();
        // 
        // panelButtons
        // 
        panelButtons.Controls.Add(buttonSave);
        panelButtons.Controls.Add(buttonCancel);
        panelButtons.Dock = DockStyle.Bottom;
        panelButtons.Location = new System.Drawing.Point(0, 608);
        panelButtons.Name = "panelButtons";
        panelButtons.Size = new System.Drawing.Size(650, 42);
        panelButtons.TabIndex = 2;
        // 
        // buttonSave
        // 
        buttonSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        buttonSave.Location = new System.Drawing.Point(485, 10);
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
        buttonCancel.Location = new System.Drawing.Point(566, 10);
        buttonCancel.Name = "buttonCancel";
        buttonCancel.Size = new System.Drawing.Size(75, 23);
        buttonCancel.TabIndex = 1;
        buttonCancel.Text = "Cancel";
        buttonCancel.UseVisualStyleBackColor = true;
        buttonCancel.Click += buttonCancel_Click;
        // 
        // tableLayoutPanelBasicInformation
        // 
        tableLayoutPanelBasicInformation.AutoSize = true;
        tableLayoutPanelBasicInformation.ColumnCount = 3;
        tableLayoutPanelBasicInformation.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelBasicInformation.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelBasicInformation.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelBasicInformation.Controls.Add(labelName, 0, 0);
        tableLayoutPanelBasicInformation.Controls.Add(textBoxName, 1, 0);
        tableLayoutPanelBasicInformation.Controls.Add(labelCurrency, 0, 1);
        tableLayoutPanelBasicInformation.Controls.Add(labelNote, 0, 2);
        tableLayoutPanelBasicInformation.Controls.Add(textBoxNote, 1, 2);
        tableLayoutPanelBasicInformation.Controls.Add(comboBoxCurrency, 1, 1);
        tableLayoutPanelBasicInformation.Dock = DockStyle.Fill;
        tableLayoutPanelBasicInformation.Location = new System.Drawing.Point(3, 19);
        tableLayoutPanelBasicInformation.Name = "tableLayoutPanelBasicInformation";
        tableLayoutPanelBasicInformation.RowCount = 3;
        tableLayoutPanelBasicInformation.RowStyles.Add(new RowStyle());
        tableLayoutPanelBasicInformation.RowStyles.Add(new RowStyle());
        tableLayoutPanelBasicInformation.RowStyles.Add(new RowStyle());
        tableLayoutPanelBasicInformation.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        tableLayoutPanelBasicInformation.Size = new System.Drawing.Size(644, 114);
        tableLayoutPanelBasicInformation.TabIndex = 1;
        // 
        // labelName
        // 
        labelName.AutoSize = true;
        labelName.Dock = DockStyle.Fill;
        labelName.Location = new System.Drawing.Point(3, 0);
        labelName.Name = "labelName";
        labelName.Size = new System.Drawing.Size(58, 29);
        labelName.TabIndex = 0;
        labelName.Text = "Name:";
        labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // textBoxName
        // 
        textBoxName.Dock = DockStyle.Fill;
        textBoxName.Location = new System.Drawing.Point(67, 3);
        textBoxName.Name = "textBoxName";
        textBoxName.Size = new System.Drawing.Size(200, 23);
        textBoxName.TabIndex = 1;
        // 
        // labelCurrency
        // 
        labelCurrency.AutoSize = true;
        labelCurrency.Dock = DockStyle.Fill;
        labelCurrency.Location = new System.Drawing.Point(3, 29);
        labelCurrency.Name = "labelCurrency";
        labelCurrency.Size = new System.Drawing.Size(58, 29);
        labelCurrency.TabIndex = 2;
        labelCurrency.Text = "Currency:";
        labelCurrency.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelNote
        // 
        labelNote.AutoSize = true;
        labelNote.Dock = DockStyle.Fill;
        labelNote.Location = new System.Drawing.Point(3, 58);
        labelNote.Name = "labelNote";
        labelNote.Size = new System.Drawing.Size(58, 56);
        labelNote.TabIndex = 4;
        labelNote.Text = "Note:";
        labelNote.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // textBoxNote
        // 
        textBoxNote.Location = new System.Drawing.Point(67, 61);
        textBoxNote.Multiline = true;
        textBoxNote.Name = "textBoxNote";
        textBoxNote.Size = new System.Drawing.Size(200, 50);
        textBoxNote.TabIndex = 5;
        // 
        // comboBoxCurrency
        // 
        comboBoxCurrency.Dock = DockStyle.Fill;
        comboBoxCurrency.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxCurrency.FormattingEnabled = true;
        comboBoxCurrency.Location = new System.Drawing.Point(67, 32);
        comboBoxCurrency.Name = "comboBoxCurrency";
        comboBoxCurrency.Size = new System.Drawing.Size(200, 23);
        comboBoxCurrency.TabIndex = 3;
        // 
        // multiLevelDataGridViewPositions
        // 
        multiLevelDataGridViewPositions.Config = tableConfig1;
        multiLevelDataGridViewPositions.DataGridFiller = null;
        multiLevelDataGridViewPositions.Dock = DockStyle.Fill;
        multiLevelDataGridViewPositions.Location = new System.Drawing.Point(3, 143);
        multiLevelDataGridViewPositions.Name = "multiLevelDataGridViewPositions";
        multiLevelDataGridViewPositions.Size = new System.Drawing.Size(644, 326);
        multiLevelDataGridViewPositions.TabIndex = 1;
        multiLevelDataGridViewPositions.SelectionChanged += multiLevelDataGridViewPositions_SelectionChanged;
        multiLevelDataGridViewPositions.SubGridCreated += multiLevelDataGridViewPositions_SubGridCreated;
        multiLevelDataGridViewPositions.ColumnWidthChanged += multiLevelDataGridViewPositions_ColumnWidthChanged;
        // 
        // tableLayoutPanel1
        // 
        tableLayoutPanel1.AutoSize = true;
        tableLayoutPanel1.ColumnCount = 6;
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanel1.Controls.Add(labelTransactionInstrument, 0, 0);
        tableLayoutPanel1.Controls.Add(labelTransactionAmount, 2, 0);
        tableLayoutPanel1.Controls.Add(labelTransactionPrice, 3, 0);
        tableLayoutPanel1.Controls.Add(comboBoxTransactionInstrument, 0, 1);
        tableLayoutPanel1.Controls.Add(textBoxTransactionAmount, 2, 1);
        tableLayoutPanel1.Controls.Add(textBoxTransactionPrice, 3, 1);
        tableLayoutPanel1.Controls.Add(labelTransactionCurrency, 4, 1);
        tableLayoutPanel1.Controls.Add(labelTransactionNote, 0, 2);
        tableLayoutPanel1.Controls.Add(textBoxTransactionNote, 0, 3);
        tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 4);
        tableLayoutPanel1.Controls.Add(label1, 1, 0);
        tableLayoutPanel1.Controls.Add(dateTimePickerTransactionDate, 1, 1);
        tableLayoutPanel1.Dock = DockStyle.Top;
        tableLayoutPanel1.Location = new System.Drawing.Point(3, 19);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        tableLayoutPanel1.RowCount = 5;
        tableLayoutPanel1.RowStyles.Add(new RowStyle());
        tableLayoutPanel1.RowStyles.Add(new RowStyle());
        tableLayoutPanel1.RowStyles.Add(new RowStyle());
        tableLayoutPanel1.RowStyles.Add(new RowStyle());
        tableLayoutPanel1.RowStyles.Add(new RowStyle());
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        tableLayoutPanel1.Size = new System.Drawing.Size(644, 124);
        tableLayoutPanel1.TabIndex = 0;
        // 
        // labelTransactionInstrument
        // 
        labelTransactionInstrument.AutoSize = true;
        labelTransactionInstrument.Dock = DockStyle.Fill;
        labelTransactionInstrument.Location = new System.Drawing.Point(3, 0);
        labelTransactionInstrument.Name = "labelTransactionInstrument";
        labelTransactionInstrument.Size = new System.Drawing.Size(150, 15);
        labelTransactionInstrument.TabIndex = 0;
        labelTransactionInstrument.Text = "Instrument:";
        labelTransactionInstrument.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelTransactionAmount
        // 
        labelTransactionAmount.AutoSize = true;
        labelTransactionAmount.Dock = DockStyle.Fill;
        labelTransactionAmount.Location = new System.Drawing.Point(324, 0);
        labelTransactionAmount.Name = "labelTransactionAmount";
        labelTransactionAmount.Size = new System.Drawing.Size(100, 15);
        labelTransactionAmount.TabIndex = 4;
        labelTransactionAmount.Text = "Amount:";
        labelTransactionAmount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelTransactionPrice
        // 
        labelTransactionPrice.AutoSize = true;
        labelTransactionPrice.Dock = DockStyle.Fill;
        labelTransactionPrice.Location = new System.Drawing.Point(430, 0);
        labelTransactionPrice.Name = "labelTransactionPrice";
        labelTransactionPrice.Size = new System.Drawing.Size(100, 15);
        labelTransactionPrice.TabIndex = 6;
        labelTransactionPrice.Text = "Price:";
        labelTransactionPrice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // comboBoxTransactionInstrument
        // 
        comboBoxTransactionInstrument.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
        comboBoxTransactionInstrument.AutoCompleteSource = AutoCompleteSource.ListItems;
        comboBoxTransactionInstrument.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBoxTransactionInstrument.DropDownWidth = 200;
        comboBoxTransactionInstrument.FormattingEnabled = true;
        comboBoxTransactionInstrument.Location = new System.Drawing.Point(3, 18);
        comboBoxTransactionInstrument.Name = "comboBoxTransactionInstrument";
        comboBoxTransactionInstrument.Size = new System.Drawing.Size(150, 23);
        comboBoxTransactionInstrument.TabIndex = 1;
        comboBoxTransactionInstrument.SelectedIndexChanged += comboBoxTransactionInstrument_SelectedIndexChanged;
        // 
        // textBoxTransactionAmount
        // 
        textBoxTransactionAmount.Location = new System.Drawing.Point(324, 18);
        textBoxTransactionAmount.Name = "textBoxTransactionAmount";
        textBoxTransactionAmount.Size = new System.Drawing.Size(100, 23);
        textBoxTransactionAmount.TabIndex = 5;
        // 
        // textBoxTransactionPrice
        // 
        textBoxTransactionPrice.Location = new System.Drawing.Point(430, 18);
        textBoxTransactionPrice.Name = "textBoxTransactionPrice";
        textBoxTransactionPrice.Size = new System.Drawing.Size(100, 23);
        textBoxTransactionPrice.TabIndex = 7;
        // 
        // labelTransactionCurrency
        // 
        labelTransactionCurrency.AutoSize = true;
        labelTransactionCurrency.Dock = DockStyle.Fill;
        labelTransactionCurrency.Location = new System.Drawing.Point(536, 15);
        labelTransactionCurrency.Name = "labelTransactionCurrency";
        labelTransactionCurrency.Size = new System.Drawing.Size(130, 29);
        labelTransactionCurrency.TabIndex = 8;
        labelTransactionCurrency.Text = "USD";
        labelTransactionCurrency.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelTransactionNote
        // 
        labelTransactionNote.AutoSize = true;
        labelTransactionNote.Dock = DockStyle.Fill;
        labelTransactionNote.Location = new System.Drawing.Point(3, 44);
        labelTransactionNote.MinimumSize = new System.Drawing.Size(46, 15);
        labelTransactionNote.Name = "labelTransactionNote";
        labelTransactionNote.Size = new System.Drawing.Size(150, 15);
        labelTransactionNote.TabIndex = 9;
        labelTransactionNote.Text = "Note:";
        labelTransactionNote.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // textBoxTransactionNote
        // 
        tableLayoutPanel1.SetColumnSpan(textBoxTransactionNote, 6);
        textBoxTransactionNote.Dock = DockStyle.Fill;
        textBoxTransactionNote.Location = new System.Drawing.Point(3, 62);
        textBoxTransactionNote.Name = "textBoxTransactionNote";
        textBoxTransactionNote.Size = new System.Drawing.Size(638, 23);
        textBoxTransactionNote.TabIndex = 10;
        // 
        // tableLayoutPanel2
        // 
        tableLayoutPanel2.ColumnCount = 4;
        tableLayoutPanel1.SetColumnSpan(tableLayoutPanel2, 5);
        tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanel2.Controls.Add(buttonTransactionAdd, 0, 0);
        tableLayoutPanel2.Controls.Add(buttonTransactionModify, 1, 0);
        tableLayoutPanel2.Controls.Add(buttonTransactionDelete, 2, 0);
        tableLayoutPanel2.Dock = DockStyle.Top;
        tableLayoutPanel2.Location = new System.Drawing.Point(3, 91);
        tableLayoutPanel2.Name = "tableLayoutPanel2";
        tableLayoutPanel2.RowCount = 1;
        tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanel2.Size = new System.Drawing.Size(663, 30);
        tableLayoutPanel2.TabIndex = 12;
        // 
        // buttonTransactionAdd
        // 
        buttonTransactionAdd.Location = new System.Drawing.Point(3, 3);
        buttonTransactionAdd.Name = "buttonTransactionAdd";
        buttonTransactionAdd.Size = new System.Drawing.Size(75, 23);
        buttonTransactionAdd.TabIndex = 11;
        buttonTransactionAdd.Text = "Add new";
        buttonTransactionAdd.UseVisualStyleBackColor = true;
        buttonTransactionAdd.Click += buttonTransactionAdd_Click;
        // 
        // buttonTransactionModify
        // 
        buttonTransactionModify.Location = new System.Drawing.Point(84, 3);
        buttonTransactionModify.Name = "buttonTransactionModify";
        buttonTransactionModify.Size = new System.Drawing.Size(75, 23);
        buttonTransactionModify.TabIndex = 12;
        buttonTransactionModify.Text = "Modify";
        buttonTransactionModify.UseVisualStyleBackColor = true;
        buttonTransactionModify.Click += buttonTransactionModify_Click;
        // 
        // buttonTransactionDelete
        // 
        buttonTransactionDelete.Location = new System.Drawing.Point(165, 3);
        buttonTransactionDelete.Name = "buttonTransactionDelete";
        buttonTransactionDelete.Size = new System.Drawing.Size(75, 23);
        buttonTransactionDelete.TabIndex = 13;
        buttonTransactionDelete.Text = "Delete";
        buttonTransactionDelete.UseVisualStyleBackColor = true;
        buttonTransactionDelete.Click += buttonTransactionDelete_Click;
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Dock = DockStyle.Fill;
        label1.Location = new System.Drawing.Point(159, 0);
        label1.Name = "label1";
        label1.Size = new System.Drawing.Size(159, 15);
        label1.TabIndex = 2;
        label1.Text = "Date:";
        // 
        // dateTimePickerTransactionDate
        // 
        dateTimePickerTransactionDate.Format = DateTimePickerFormat.Custom;
        dateTimePickerTransactionDate.Location = new System.Drawing.Point(159, 18);
        dateTimePickerTransactionDate.Name = "dateTimePickerTransactionDate";
        dateTimePickerTransactionDate.Size = new System.Drawing.Size(159, 23);
        dateTimePickerTransactionDate.TabIndex = 3;
        dateTimePickerTransactionDate.CloseUp += dateTimePickerTransactionDate_CloseUp;
        dateTimePickerTransactionDate.ValueChanged += dateTimePickerTransactionDate_ValueChanged;
        dateTimePickerTransactionDate.DropDown += dateTimePickerTransactionDate_DropDown;
        // 
        // groupBoxBasicInfo
        // 
        groupBoxBasicInfo.Controls.Add(tableLayoutPanelBasicInformation);
        groupBoxBasicInfo.Dock = DockStyle.Top;
        groupBoxBasicInfo.Location = new System.Drawing.Point(0, 0);
        groupBoxBasicInfo.Name = "groupBoxBasicInfo";
        groupBoxBasicInfo.Size = new System.Drawing.Size(650, 136);
        groupBoxBasicInfo.TabIndex = 0;
        groupBoxBasicInfo.TabStop = false;
        groupBoxBasicInfo.Text = "Portfolio's basic information";
        // 
        // groupBoxPositions
        // 
        groupBoxPositions.Controls.Add(multiLevelDataGridViewPositions);
        groupBoxPositions.Controls.Add(tableLayoutPanel1);
        groupBoxPositions.Dock = DockStyle.Fill;
        groupBoxPositions.Location = new System.Drawing.Point(0, 136);
        groupBoxPositions.Name = "groupBoxPositions";
        groupBoxPositions.Size = new System.Drawing.Size(650, 472);
        groupBoxPositions.TabIndex = 1;
        groupBoxPositions.TabStop = false;
        groupBoxPositions.Text = "Positions and transactions";
        // 
        // panelWrapper
        // 
        panelWrapper.AutoScroll = true;
        panelWrapper.AutoScrollMinSize = new System.Drawing.Size(600, 450);
        panelWrapper.Controls.Add(groupBoxPositions);
        panelWrapper.Controls.Add(groupBoxBasicInfo);
        panelWrapper.Dock = DockStyle.Fill;
        panelWrapper.Location = new System.Drawing.Point(0, 0);
        panelWrapper.Name = "panelWrapper";
        panelWrapper.Size = new System.Drawing.Size(650, 608);
        panelWrapper.TabIndex = 2;
        // 
        // PortfolioDetailScreen
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(panelWrapper);
        Controls.Add(panelButtons);
        Name = "PortfolioDetailScreen";
        Size = new System.Drawing.Size(650, 650);
        panelButtons.ResumeLayout(false);
        tableLayoutPanelBasicInformation.ResumeLayout(false);
        tableLayoutPanelBasicInformation.PerformLayout();
        tableLayoutPanel1.ResumeLayout(false);
        tableLayoutPanel1.PerformLayout();
        tableLayoutPanel2.ResumeLayout(false);
        groupBoxBasicInfo.ResumeLayout(false);
        groupBoxBasicInfo.PerformLayout();
        groupBoxPositions.ResumeLayout(false);
        groupBoxPositions.PerformLayout();
        panelWrapper.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion

    /// <summary>
    /// Collects what UpdateData's checks found, so RefreshAfterDataChangeAsync refreshes each part
    /// of the screen only once.
    /// </summary>
    private class OnDataChagedRefreshState
    {
        public bool PositionNeedRefresh = false;
        public bool BasicInfoNeedRefresh = false;
        public bool CurrencyNeedRefresh = false;
        public bool InstrumentNeedRefresh = false;
        /// <summary>
        /// Starts empty and grows lazily through Concat in several checks; duplicates are removed
        /// with Distinct before use.
        /// </summary>
        public IEnumerable<PositionEntity> PositionsForRecalculation = Array.Empty<PositionEntity>();
    }

    /// <summary>
    /// Editor contents and grid selection captured by SnapshotEditorState and put back by
    /// RefreshAndRestoreEditorStateAsync.
    /// </summary>
    private struct EditorState
    {
        public TransactionEntity SelectedTransaction;
        public ISelectionSnapshot SelectionSnapshot;
        public DateTime DateTimeFieldValue;
        public string AmountFieldValue;
        public string PriceFieldValue;
        public string NoteFieldValue;
    }
}
