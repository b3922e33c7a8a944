/*
 * Shows one currency for editing: its name and short name, optional custom market times (open and
 * close time, working days, holiday group) and its value history in a grid. History edits stay in
 * memory in _modifiedHistory and _deletedHistory, and _oldestEditDate/_newestEditDate track the
 * time span they touch. SaveAsync writes everything inside a write lock and one transaction,
 * recalculates converted prices over that span, then raises a change notification. LoadDataAsync
 * must run first: it loads the entity, the reference currency and the holiday groups, creates
 * _historyFiller, and subscribes to the app's DataChanged event, which Dispose unsubscribes.
 * Changes made elsewhere reach UpdateData through _dataUpdateQueue, which runs fixed checks and
 * either refreshes parts of the screen or closes it.
 */
namespace ZaldeTia.UI.Screen;

using System.ComponentModel;
using System.Globalization;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Component;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;

[ToolboxItem(false)]
public partial class CurrencyDetailScreen : UserControl, IEntityScreen<CurrencyEntity>, ICloseableScreen
{
    #region Constants

    /// <summary>
    /// Key used to read the grid's column layout in FillGuiHistory and to write it back whenever a
    /// column width changes.
    /// </summary>
    private static readonly string HISTORY_TABLE_ID = "currency-detail-history";

    #endregion

    /// <summary>
    /// Screen that CloseScreen switches back to; it may be null.
    /// </summary>
    private IScreen? _previousScreen;

    public IScreen? PreviousScreen
    {
        get => _previousScreen;
        set => _previousScreen = value;
    }

    public UserControl UserControl => this;

    /// <summary>
    /// Must be assigned by the hosting form before LoadDataAsync or CloseScreen runs, since both
    /// use it.
    /// </summary>
    public IFormBase BaseForm { get; set; } = null!;

    /// <summary>
    /// Working copy edited by the screen; its BaseEntity holds the stored state. Both public
    /// constructors set it, and it is replaced in LoadDataAsync and CheckCurrencyChangedAsync.
    /// </summary>
    private EditableCurrencyEntity? _displayedEntity;

    public CurrencyEntity? DisplayedEntity => _displayedEntity!.BaseEntity;

    /// <summary>
    /// Stays null when no reference currency is configured; adding history is then refused and its
    /// Id comparisons in UpdateControlsStates yield null.
    /// </summary>
    private CurrencyEntity? _referenceCurrency = null;
    private CurrencyHistoryDataGridFiller? _historyFiller;
    /// <summary>
    /// Bound to this control with UpdateData as its handler, and disposed together with the
    /// control.
    /// </summary>
    private readonly DataUpdateQueue _dataUpdateQueue;

    /// <summary>
    /// False makes LoadDataAsync fetch the currency by id before anything else.
    /// </summary>
    private bool _isEntityLoaded = false;
    /// <summary>
    /// True when the stored currency has no OpenTime and the market fields were filled from default
    /// settings; the checkbox then starts unchecked and later changes to those settings are applied
    /// live.
    /// </summary>
    private bool _isDefaultTimeInfoUsed;

    /// <summary>
    /// New and edited history records waiting for SaveAsync; an entry is removed again if the
    /// record is deleted before saving.
    /// </summary>
    private readonly List<EditableCurrencyHistoryEntity> _modifiedHistory = new List<EditableCurrencyHistoryEntity>();
    /// <summary>
    /// Deleted records that already exist in storage; unsaved new records are dropped without being
    /// listed here.
    /// </summary>
    private readonly List<CurrencyHistoryEntity> _deletedHistory = new List<CurrencyHistoryEntity>();
    /// <summary>
    /// Starts at MinValue/MaxValue so the first UpdateModificationPeriod call sets both bounds;
    /// edits dated 3 May and then 1 May leave oldest at 1 May and newest at 3 May.
    /// </summary>
    private DateTime _newestEditDate = DateTime.MinValue;
    private DateTime _oldestEditDate = DateTime.MaxValue;

    /// <summary>
    /// Choices for the holiday combo box; LoadDataAsync puts an unsaved group at index 0, whose
    /// NEW_ENTITY_ID id is read as "no holiday group".
    /// </summary>
    private List<HolidayGroupEntity> _holidays = new List<HolidayGroupEntity>();

    #region Constructors

    /// <summary>
    /// Shared setup for both public constructors; it leaves the entity unset, and each public
    /// constructor then assigns it.
    /// </summary>
    private CurrencyDetailScreen()
    {
        InitializeComponent();

        // Date and time in the current culture's short patterns, so the user picks minutes but no
        // seconds.
        dateTimePickerHistoryDate.CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
        // Drops the seconds part of the current time, so 10:15:42 becomes 10:15:00.
        dateTimePickerHistoryDate.Value = dateTimePickerHistoryDate.Value.AddSeconds(-dateTimePickerHistoryDate.Value.Second); // reset seconds
        dateTimePickerOpenTime.CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
        dateTimePickerCloseTime.CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;

        // Items are added in Utils.DaysOfWeek order; FillGuiMarket reads the first item to map
        // each DayOfWeek to a list position.
        foreach (DayOfWeek day in Utils.DaysOfWeek)
            horizontalCheckedListBoxWorkingDays.Items.Add(day);

        _displayedEntity = null;
        _historyFiller = null;

        _dataUpdateQueue = new DataUpdateQueue(this, UpdateData);
    }

    /// <summary>
    /// The entity's data is already present, so LoadDataAsync skips the database lookup.
    /// </summary>
    public CurrencyDetailScreen(CurrencyEntity entity, IScreen? previousScreen = null) : this()
    {
        _previousScreen = previousScreen;

        _displayedEntity = entity.AsEditable();
        _isEntityLoaded = true;
    }

    /// <summary>
    /// With needLoad true only the id is known and LoadDataAsync loads the currency; with false the
    /// placeholder built from the id is used as is.
    /// </summary>
    public CurrencyDetailScreen(long id, bool needLoad = true, IScreen? previousScreen = null) : this()
    {
        _previousScreen = previousScreen;

        _displayedEntity = CurrencyEntity.Create(id).AsEditable();
        _isEntityLoaded = !needLoad;
    }

    #endregion

    #region GUI Actions

    /// <summary>
    /// Button states follow every selection change, but the edit fields are filled only for a
    /// single selection, so Modify starts from that record's values.
    /// </summary>
    private void multiLevelDataGridViewHistory_SelectionChanged(object? sender, MultiLevelDataGridViewMultipleRowEventArgs e)
    {
        UpdateControlsStates();

        if (multiLevelDataGridViewHistory.SelectedIndices.Count != 1)
            return;

        // Null when the selected row does not map to a history entity; the edit fields are then
        // left unchanged.
        CurrencyHistoryEntity? entity = ScreenUtils.GetSingleSelectedItem<CurrencyHistoryEntity>(multiLevelDataGridViewHistory, _historyFiller!);
        if (entity == null)
        {
            return;
        }

        dateTimePickerHistoryDate.Value = entity.Date;
        textBoxHistoryPrice.Text = entity.Value.ToString();
    }

    private void textBoxHistoryPrice_Enter(object? sender, EventArgs e)
    {
        textBoxHistoryPrice.SelectAll();
    }

    /// <summary>
    /// A new record needs a configured reference currency and valid input. It is created as MANUAL,
    /// inserted into the filler, queued for saving and used to widen the edit span; its row is then
    /// selected.
    /// </summary>
    private void buttonHistoryAdd_Click(object? sender, EventArgs e)
    {
        if (_referenceCurrency == null)
        {
            MessageBox.Show("You have to set the reference currency in settings first.", "Reference currency not set", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        if (!ValidateHistoryData())
            return;

        // ValidateHistoryData has already checked that the same trimmed text parses as a
        // non-negative decimal.
        EditableCurrencyHistoryEntity newEntity = CurrencyHistoryEntity.CreateNew()
            .AsEditable()
            .SetDate(dateTimePickerHistoryDate.Value)
            .SetValue(decimal.Parse(textBoxHistoryPrice.Text.Trim()))
            .SetCurrency(_displayedEntity!)
            .SetSourceType(HistorySource.MANUAL);

        // The filler returns the row index of the inserted record, which is selected after the
        // refresh.
        int index = _historyFiller!.Add(newEntity);
        _modifiedHistory.Add(newEntity);
        UpdateModificationPeriod(newEntity.Date);

        multiLevelDataGridViewHistory.RefreshData();
        multiLevelDataGridViewHistory.SelectedIndices = new[] { index };
        UpdateControlsStates();
        dateTimePickerHistoryDate.Focus();
    }

    /// <summary>
    /// Only enabled when exactly one MANUAL record is selected. The selected record is rewritten
    /// with the edit fields' date and value.
    /// </summary>
    private void buttonHistoryUpdate_Click(object? sender, EventArgs e)
    {
        if (!ValidateHistoryData())
            return;

        CurrencyHistoryEntity? entity = ScreenUtils.GetSingleSelectedItem<CurrencyHistoryEntity>(multiLevelDataGridViewHistory, _historyFiller!);
        if (entity == null)
            return;

        EditableCurrencyHistoryEntity editableEntity = entity.AsEditable()
            .SetDate(dateTimePickerHistoryDate.Value)
            .SetValue(decimal.Parse(textBoxHistoryPrice.Text.Trim()))
            .SetCurrency(_displayedEntity!)
            .SetSourceType(HistorySource.MANUAL);

        // Returns the record's row index after the update, which is selected again after the
        // refresh.
        int newIndex = _historyFiller!.Update(editableEntity);

        // Remove followed by Add keeps one entry per record and moves it to the end of the list.
        _modifiedHistory.Remove(editableEntity);
        _modifiedHistory.Add(editableEntity);
        // Both dates are passed so the recalculation span covers entity's date as well as the
        // edited date.
        UpdateModificationPeriod(entity.Date);
        UpdateModificationPeriod(editableEntity.Date);

        multiLevelDataGridViewHistory.RefreshData();
        multiLevelDataGridViewHistory.SelectedIndices = new[] { newIndex };
        dateTimePickerHistoryDate.Focus();
    }

    /// <summary>
    /// After confirmation each selected record is queued for deletion if it is stored, dropped from
    /// the pending list, used to widen the edit span and removed from the grid.
    /// </summary>
    private void buttonHistoryDelete_Click(object? sender, EventArgs e)
    {
        var entities = ScreenUtils.GetSelectedItems<CurrencyHistoryEntity>(multiLevelDataGridViewHistory, _historyFiller!);
        if (entities.Count == 0)
            return;

        // One record gives "the record"; three give "3 records".
        DialogResult result = MessageBox.Show("Do you really want to remove " + (entities.Count == 1 ? "the record" : $"{entities.Count} records") + "?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        if (result != DialogResult.Yes)
            return;

        foreach (CurrencyHistoryEntity entity in entities)
        {
            if (!entity.IsNew)
                _deletedHistory.Add(entity);

            // Only editable wrappers can be in _modifiedHistory, so other records need no removal.
            if (entity is EditableCurrencyHistoryEntity)
            {
                _modifiedHistory.Remove((EditableCurrencyHistoryEntity)entity);
            }

            UpdateModificationPeriod(entity.Date);
            _historyFiller!.Remove(entity);
        }

        multiLevelDataGridViewHistory.RefreshData();
        UpdateControlsStates();
    }

    /// <summary>
    /// The screen closes only after a successful save; on failure it stays open with the user's
    /// edits.
    /// </summary>
    private async void buttonSave_Click(object? sender, EventArgs e)
    {
        if (await SaveAsync())
            CloseScreen();
    }
    /// <summary>
    /// Unsaved changes trigger a prompt; the screen closes only when PrepareCloseAsync allows it.
    /// </summary>
    private async void buttonCancel_Click(object? sender, EventArgs e)
    {
        if (await PrepareCloseAsync())
            CloseScreen();
    }

    private void multiLevelDataGridViewHistory_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
    {
        IZaldeTiaApp.Instance.Configuration.SaveTableConfig(HISTORY_TABLE_ID, multiLevelDataGridViewHistory.Config);
    }

    private void buttonDownloaderSettings_Click(object? sender, EventArgs e)
    {
        // The button is disabled in UpdateControlsStates for unsaved currencies and for the
        // reference currency.
        WindowManager.Instance.ShowAsDialog(new DownloaderTaskListDialog(_displayedEntity!.Id, EntityType.CURRENCY));
    }

    #endregion

    #region Loading data

    /// <summary>
    /// Database work runs inside a loading dialog under a read lock. Any exception is captured
    /// there and shown after the dialog, and the screen then closes. DataChanged is subscribed only
    /// after a successful load.
    /// </summary>
    public async Task LoadDataAsync()
    {
        BaseForm.ScreenTitle = "Currency";

        // Reset on each load; set again below if defaults are needed.
        _isDefaultTimeInfoUsed = false;

        Exception? exception = null;
        await LoadingDialog.ShowLoading(() =>
        {
            try
            {
                Utils.ExecuteInLock(LockType.READ, () =>
                {
                    IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;

                    if (!_isEntityLoaded)
                    {
                        IList<CurrencyEntity> entities = dataManager.GetCurrencyList(new CurrencyEntity.Filters() { Id = _displayedEntity!.Id });
                        // An id with no stored currency raises an exception, which leads to the
                        // error message and closing of the screen.
                        if (entities.Count == 0)
                        {
                            throw new InvalidOperationException($"Currency with id {_displayedEntity.Id} was not found in database.");
                        }
                        else
                        {
                            _displayedEntity = entities[0].AsEditable();
                            _isEntityLoaded = true;
                        }
                    }

                    _referenceCurrency = EntityUtils.GetReferenceCurrency();
                    _holidays = dataManager.GetHolidayGroupList();
                    // The unsaved group at index 0 stands for "no holiday group";
                    // IsBaseDataChanged and SaveAsync map it to null.
                    _holidays.Insert(0, HolidayGroupEntity.CreateNew());
                });
                // The filler is created outside the read lock, and its loading is awaited
                // synchronously inside the dialog callback.
                _historyFiller = new CurrencyHistoryDataGridFiller(_displayedEntity!);
                _historyFiller.LoadAsync().Wait();

                // A currency without stored times is given default ones, because FillGuiMarket
                // reads OpenTime, CloseTime and WorkingDays as non-null.
                if (!_displayedEntity!.OpenTime.HasValue)
                {
                    _isDefaultTimeInfoUsed = true;
                    LoadAndSetDefaultTimeInfoAsync().Wait();
                }
            }
            catch (Exception e)
            {
                exception = e;
            }
        }, "Loading the currency");

        if (exception != null)
        {
            ScreenUtils.ShowErrorMessageBox("Loading of data failed: " + exception.Message);
            CloseScreen();
            return;
        }

        IZaldeTiaApp.Instance.DataChanged += App_DataChanged;

        FillGuiBasicInfo();
        FillGuiHistory();
    }

    private void FillGuiBasicInfo()
    {
        // An empty name shows as "Currency - new".
        BaseForm.ScreenTitle = "Currency - " + (_displayedEntity!.Name == "" ? "new" : _displayedEntity.Name);
        textBoxShortName.Text = _displayedEntity.ShortName;
        textBoxName.Text = _displayedEntity.Name;

        FillGuiMarket();
        
        UpdateControlsStates();
    }

    private void FillGuiMarket()
    {
        // Checked only when the currency has its own times rather than defaults.
        checkedGroupBoxTimes.Checked = !_isDefaultTimeInfoUsed;
        dateTimePickerOpenTime.Value = _displayedEntity!.OpenTime!.Value;
        dateTimePickerCloseTime.Value = _displayedEntity!.CloseTime!.Value;

        // Position = (day + 7 - first) % 7. With Monday (1) first, Monday goes to 0 and Sunday (0)
        // to (0 + 7 - 1) % 7 = 6.
        int firstDayOfWeek = (int)horizontalCheckedListBoxWorkingDays.Items[0]!;
        foreach (DayOfWeek day in (DayOfWeek[])Enum.GetValues(typeof(DayOfWeek)))
        {
            horizontalCheckedListBoxWorkingDays.SetItemChecked((int)(day + 7 - firstDayOfWeek) % 7, _displayedEntity!.WorkingDays!.Value.IsSelected(day));
        }

        FillGuiHolidays();
    }

    private void FillGuiHolidays()
    {
        FillGuiHolidays(_displayedEntity!.HolidayGroup?.Id);
    }

    /// <summary>
    /// Resetting DataSource to null first makes the combo box rebind even when _holidays is the
    /// same list instance. When no group matches the id, SelectedItem becomes null.
    /// </summary>
    private void FillGuiHolidays(long? selectedHolidayGroupId)
    {
        comboBoxHolidays.DataSource = null;
        comboBoxHolidays.DataSource = _holidays;
        comboBoxHolidays.SelectedItem = _holidays.FirstOrDefault(holiday => holiday?.Id == selectedHolidayGroupId);
    }

    private void FillGuiHistory()
    {
        // The stored column layout is applied before the filler is attached.
        multiLevelDataGridViewHistory.Config = IZaldeTiaApp.Instance.Configuration.GetTableConfig(HISTORY_TABLE_ID);
        multiLevelDataGridViewHistory.DataGridFiller = _historyFiller;

        UpdateControlsStates();
    }

    #endregion

    #region Save

    private bool IsDataChanged()
    {
        // Any pending history change counts as a change even when the base fields are untouched.
        return IsBaseDataChanged(_displayedEntity!) || IsHistoryDataChanged();
    }

    /// <summary>
    /// Names are compared as raw text. The checkbox is compared with whether the stored entity
    /// (BaseEntity for an editable) has an OpenTime, so default times never count as custom. Time
    /// fields, holiday group and working days are compared only while the checkbox is checked. This
    /// method is also called with the new BaseEntity in CheckCurrencyChangedAsync.
    /// </summary>
    private bool IsBaseDataChanged(CurrencyEntity currencyEntity)
    {
        // No selection and the index-0 placeholder both give NEW_ENTITY_ID, which is then compared
        // as null.
        long newHolidayGroupId = ((HolidayGroupEntity?)comboBoxHolidays.SelectedItem!)?.Id ?? Entity.NEW_ENTITY_ID;
        return (currencyEntity.ShortName != textBoxShortName.Text
                || currencyEntity.Name != textBoxName.Text
                || checkedGroupBoxTimes.Checked != (currencyEntity is EditableCurrencyEntity ? ((EditableCurrencyEntity)currencyEntity).BaseEntity.OpenTime : currencyEntity.OpenTime).HasValue)
            || (checkedGroupBoxTimes.Checked
                && (dateTimePickerOpenTime.Value != currencyEntity.OpenTime
                    || dateTimePickerCloseTime.Value != currencyEntity.CloseTime
                    || currencyEntity.HolidayGroup?.Id != (newHolidayGroupId != Entity.NEW_ENTITY_ID ? (long?)newHolidayGroupId : null)
                    || !Utils.DaysSelectorSelectedEquals(currencyEntity.WorkingDays!.Value, i => horizontalCheckedListBoxWorkingDays.GetItemChecked(i))));
    }

    private bool IsHistoryDataChanged()
    {
        return _modifiedHistory.Count > 0 || _deletedHistory.Count > 0;
    }

    /// <summary>
    /// The name is checked before the short name and only the first failure is shown;
    /// whitespace-only text is rejected.
    /// </summary>
    private bool ValidateData()
    {
        if (textBoxName.Text.Trim().Length == 0)
        {
            ScreenUtils.ShowInvalidInputMessageBox("Currency's name can not be empty!");
            return false;
        }
        if (textBoxShortName.Text.Trim().Length == 0)
        {
            ScreenUtils.ShowInvalidInputMessageBox("Currency's short name can not be empty!");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Uses a current-culture decimal parse of the trimmed text. Zero is accepted, negatives are
    /// rejected, and so is any date later than now.
    /// </summary>
    private bool ValidateHistoryData()
    {
        string inputValue = textBoxHistoryPrice.Text.Trim();
        if (inputValue.Length == 0 || !decimal.TryParse(inputValue, out var value))
        {
            ScreenUtils.ShowInvalidInputMessageBox("Entered price is not a valid decimal number!");
            return false;
        }
        else if (value < 0)
        {
            ScreenUtils.ShowInvalidInputMessageBox("Entered price can not be negative!");
            return false;
        }

        if (dateTimePickerHistoryDate.Value > DateTime.Now)
        {
            ScreenUtils.ShowInvalidInputMessageBox("You can not enter a future record!");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns true when there is nothing to save and false on invalid input or failure. An
    /// unchecked times box saves null market fields, which removes any custom times.
    /// </summary>
    private async Task<bool> SaveAsync()
    {
        if (!ValidateData())
            return false;

        if (!IsDataChanged())
            return true;

        DateTime? openTime = null;
        DateTime? closeTime = null;
        DaysSelector? workingDays = null;
        HolidayGroupEntity? selectedHolidays = null;
        if (checkedGroupBoxTimes.Checked)
        {
            openTime = dateTimePickerOpenTime.Value;
            closeTime = dateTimePickerCloseTime.Value;
            workingDays = Utils.CheckedListToDaysSelector(i => horizontalCheckedListBoxWorkingDays.GetItemChecked(i));
            selectedHolidays = (HolidayGroupEntity)comboBoxHolidays.SelectedItem!;
        }

        // The currency's value comes from the newest in-memory history record, or 1 when there is
        // none.
        CurrencyHistoryEntity? mostRecentHistoryRecord = _historyFiller!.Entities.OrderByDescending(e => e.Date).FirstOrDefault();

        EditableCurrencyEntity editableCurrencyEntity = _displayedEntity!.AsEditable()
                .SetName(textBoxName.Text)
                .SetShortName(textBoxShortName.Text)
                .SetValue(mostRecentHistoryRecord?.Value ?? 1)
                .SetOpenTime(openTime)
                .SetCloseTime(closeTime)
                .SetWorkingDays(workingDays)
                .SetHolidayGroup((long)(selectedHolidays?.Id ?? Entity.NEW_ENTITY_ID) != Entity.NEW_ENTITY_ID ? selectedHolidays! : null);
        // Read before Save, so the notification reports ADDITION or MODIFICATION based on the
        // state before saving.
        bool isNew = editableCurrencyEntity.IsNew;

        DataChangedEventArgs dataChangedArgs = new DataChangedEventArgs();

        Exception? exception = null;
        await LoadingDialog.ShowLoading(() =>
        {
            try
            {
                Utils.ExecuteInLock(LockType.WRITE, () =>
                {
                    IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
                    dataManager.ExecuteInTransaction(() =>
                    {
                        // A stored record newer than every record in the grid, and not being
                        // deleted here, wins over the in-memory value; new currencies have no
                        // stored history to check.
                        if (!isNew)
                        {
                            //check if user modified the most recent value will be overwritten
                            //in this case we want to keep the change
                            var newestStoredHistory = dataManager.GetCurrencyHistoryList(new CurrencyHistoryEntity.Filters() { CurrencyId = editableCurrencyEntity.Id }, CurrencyHistoryEntity.OrderBy.DATE, EntityOrder.DESC, 1);
                            if (newestStoredHistory.Count != 0)
                            {
                                CurrencyHistoryEntity entity = newestStoredHistory[0];
                                if (!_deletedHistory.Contains(entity) && entity.Date > (mostRecentHistoryRecord?.Date ?? DateTime.MinValue))
                                    editableCurrencyEntity.SetValue(entity.Value);
                            }
                        }

                        // The currency is saved first, then deletions, then new and edited
                        // records, and prices are recalculated last, all within the same
                        // transaction.
                        editableCurrencyEntity.Save(dataManager);

                        SaveDeletedHistory(dataChangedArgs);
                        SaveModifiedHistory(dataChangedArgs);

                        //add +1 from either side to include values outsize the editable range that will be used for defining the value between days
                        DateTime startDate = _historyFiller!.Entities.Where(value => value.Date <= _oldestEditDate).FirstOrDefault()?.Date ?? DateTime.MinValue;

                        // startDate is the first filler record, in filler order, dated at or
                        // before the oldest edit, or MinValue if none. endDate is the last record
                        // dated after the newest edit, or now if none. With no history edits the
                        // bounds stay at MaxValue/MinValue, so startDate is the first record and
                        // endDate is the last one after MinValue, or now when the grid is empty.
                        DateTime endDate = _historyFiller!.Entities.Where(value => value.Date > _newestEditDate).LastOrDefault()?.Date ?? DateTime.Now;

                        EntityUtils.RecalculateConvertedPrices(editableCurrencyEntity, startDate, endDate, dataChangedArgs);
                    });

                    // Sending the notification with this screen as sender makes App_DataChanged
                    // ignore it here.
                    dataChangedArgs.AddChangedEntity(editableCurrencyEntity.BaseEntity, isNew ? DataChangeType.ADDITION : DataChangeType.MODIFICATION);

                    EntityUtils.NotifyDataChange(this, dataChangedArgs);
                });
            }
            catch (Exception e)
            {
                exception = e;
            }
        }, "Saving");

        // Returns false so callers keep the screen open.
        if (exception != null)
        {
            ScreenUtils.ShowErrorMessageBox("An error occurred while saving the data: " + exception.Message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Each pending record is saved, and its BaseEntity is reported in the notification.
    /// </summary>
    private void SaveModifiedHistory(DataChangedEventArgs dataChangedEventArgs)
    {
        IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
        foreach (EditableCurrencyHistoryEntity entity in _modifiedHistory)
        {
            // Read before Save for the same reason: it decides between ADDITION and MODIFICATION.
            bool isNew = entity.IsNew;
            entity.Save(dataManager);
            CurrencyHistoryEntity entityBase = entity.BaseEntity;
            dataChangedEventArgs.AddChangedEntity(entityBase, isNew ? DataChangeType.ADDITION : DataChangeType.MODIFICATION);
        }
    }

    private void SaveDeletedHistory(DataChangedEventArgs dataChangedEventArgs)
    {
        IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
        // Each stored record is deleted one by one; the whole list is then reported as REMOVAL at
        // once.
        foreach (CurrencyHistoryEntity entity in _deletedHistory)
        {
            entity.Delete(dataManager);
        }
        dataChangedEventArgs.AddChangedEntities(_deletedHistory, DataChangeType.REMOVAL);
    }

    #endregion

    #region Close

    /// <summary>
    /// With no changes the answer is treated as No, so closing is allowed. Yes closes only if
    /// saving succeeds; any other answer cancels the close.
    /// </summary>
    public async Task<bool> PrepareCloseAsync()
    {
        DialogResult result = IsDataChanged() ? ScreenUtils.ShowUnsavedChangesMessageBox() : DialogResult.No;
        return result switch
        {
            DialogResult.Yes => await SaveAsync(),
            DialogResult.No => true,
            _ => false,
        };
    }

    public void CloseScreen()
    {
        BaseForm.SwitchScreen(_previousScreen, true, false);
    }

    #endregion

    #region Update GUI control states

    /// <summary>
    /// While the reference currency is displayed, every history button is disabled. Modify needs
    /// exactly one selected MANUAL record. Delete needs every selected record to be MANUAL or
    /// DOWNLOAD, so records from any other source cannot be deleted.
    /// </summary>
    private void UpdateControlsStates()
    {
        bool isDisplayedReference = _referenceCurrency?.Id == _displayedEntity!.Id;

        bool isSingleItemSelected = multiLevelDataGridViewHistory.SelectedIndices.Count == 1;
        bool isItemSelected = multiLevelDataGridViewHistory.SelectedIndices.Count > 0;
        bool isOnlyUserItemSelected = isItemSelected && IsAllSelectedItemFromSource(HistorySource.MANUAL);
        bool isOnlyNotComputedItemSelected = isItemSelected && IsAllSelectedItemFromSource(HistorySource.MANUAL, HistorySource.DOWNLOAD);
        buttonHistoryAdd.Enabled = !isDisplayedReference;
        buttonHistoryUpdate.Enabled = isSingleItemSelected && isOnlyUserItemSelected && !isDisplayedReference;
        buttonHistoryDelete.Enabled = isOnlyNotComputedItemSelected && !isDisplayedReference;

        buttonDownloaderSettings.Enabled = !_displayedEntity!.IsNew && _referenceCurrency?.Id != _displayedEntity!.Id;
    }

    private bool IsAllSelectedItemFromSource(params HistorySource[] source)
    {
        return ScreenUtils.IsAllSelectedHistoryItemFromSource(multiLevelDataGridViewHistory, _historyFiller!, source);
    }

    /// <summary>
    /// Extends the oldest/newest edit span to include modifiedDate; SaveAsync uses the span to pick
    /// the recalculation range.
    /// </summary>
    private void UpdateModificationPeriod(DateTime modifiedDate)
    {
        if (modifiedDate > _newestEditDate)
        {
            _newestEditDate = modifiedDate;
        }
        if (modifiedDate < _oldestEditDate)
        {
            _oldestEditDate = modifiedDate;
        }
    }
    #endregion

    #region Load and save helpers

    private HolidayGroupEntity? GetHolidayGroup(EntityId? value)
    {
        // Returns null when no group has that id, including when value is null.
        return _holidays.FirstOrDefault(h => h.Id == value);
    }

    /// <summary>
    /// Each default setting falls back to a Utils default when it is not stored; a missing holiday
    /// setting gives no group. Values are applied through the editable entity's setters.
    /// </summary>
    private async Task LoadAndSetDefaultTimeInfoAsync()
    {
        await LoadingDialog.ShowLoading(() =>
        {
            Utils.ExecuteInLock(LockType.READ, () =>
            {
                IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;

                SettingEntity? setting = dataManager.GetSetting(SettingEntity.CURRENCY_DEFAULT_OPEN);
                DateTime openTime = setting != null ? setting.GetValue<DateTime>() : Utils.DefaultCurrencyOpenTime;

                setting = dataManager.GetSetting(SettingEntity.CURRENCY_DEFAULT_CLOSE);
                DateTime closeTime = setting != null ? setting.GetValue<DateTime>() : Utils.DefaultCurrencyCloseTime;

                setting = dataManager.GetSetting(SettingEntity.CURRENCY_DEFAULT_WORKING_DAYS);
                DaysSelector workingDays = setting != null ? setting.GetValue<DaysSelector>() : Utils.DefaultCurrencyWorkingDays;

                setting = dataManager.GetSetting(SettingEntity.CURRENCY_DEFAULT_HOLIDAYS);
                EntityId? holidayId = setting != null ? setting.GetValue<EntityId?>() : null;

                _displayedEntity!.SetOpenTime(openTime)
                .SetCloseTime(closeTime)
                .SetWorkingDays(workingDays)
                .SetHolidayGroup(GetHolidayGroup(holidayId));
            });
        }, "Loading default time data");

    }

    /// <summary>
    /// Used when reloading a currency without stored times, to keep the default times already
    /// shown.
    /// </summary>
    private static void CopyTimeInfo(CurrencyEntity source, EditableCurrencyEntity target)
    {
        target.SetOpenTime(source.OpenTime)
            .SetCloseTime(source.CloseTime)
            .SetWorkingDays(source.WorkingDays)
            .SetHolidayGroup(source.HolidayGroup);
    }

    private static void SortHolidayGroupsByName(List<HolidayGroupEntity> holidayGroups)
    {
        // Case-insensitive current-culture sort by name, applied after each holiday-group update.
        holidayGroups.Sort(static (a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
    }

    private void App_DataChanged(object? sender, DataChangedEventArgs e)
    {
        // Skips notifications raised by this screen's own save, and any that arrive before the
        // control's handle exists.
        if (sender == this || !IsHandleCreated)
            return;

        _dataUpdateQueue.Process(e);
    }

    /// <summary>
    /// Settings are checked first, then the currency, its history and holiday groups. Any check
    /// returning false closes the screen; otherwise the flags collected in state drive one refresh.
    /// Any exception also closes the screen.
    /// </summary>
    private async Task UpdateData(DataChangedEventArgs e)
    {
        try
        {
            OnDataChagedRefreshState state = new OnDataChagedRefreshState() { SelectionSnapshot = multiLevelDataGridViewHistory.MakeSelectionSnapshot() }; // make snapshot before any modification of grid control happens to make sure we cant fetch it later

            if (await CheckSettingsChangedAsync(e, state))
                if (await CheckCurrencyChangedAsync(e, state))
                    if (CheckCurrencyHistoryChanged(e, state))
                        if (CheckHolidayGroupChanged(e, state))
                            await RefreshAfterDataChangeAsync(state);
                        else
                            CloseScreen();
                    else
                        CloseScreen();
                else
                    CloseScreen();
            else
                CloseScreen();
        }
        catch (Exception ex)
        {
            ScreenUtils.ShowErrorMessageBox("An error occured during refresh. Screen will be closed to prevent data corruption.\n" + ex.Message);

            CloseScreen();
        }
    }

    /// <summary>
    /// Returns false only when the displayed currency was removed elsewhere. If it was modified and
    /// the stored data now differs from the form, the user may keep local edits (No) or reload.
    /// Reloading rebuilds the editable copy, restores default times if the stored currency has
    /// none, and recomputes _isDefaultTimeInfoUsed.
    /// </summary>
    private async Task<bool> CheckCurrencyChangedAsync(DataChangedEventArgs e, OnDataChagedRefreshState state)
    {
        if (e.GetChangedEntities<CurrencyEntity>(DataChangeType.MODIFICATION).Contains(_displayedEntity!))
        {
            if (IsBaseDataChanged(_displayedEntity!.BaseEntity))
            {
                DialogResult result = MessageBox.Show("Currency was changed by other control! Do you want to reload data and lose changes you made here?", "Currency changed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result != DialogResult.Yes)
                    return true;

                EditableCurrencyEntity originalDisplayEntity = _displayedEntity!;
                _displayedEntity = _displayedEntity!.BaseEntity.AsEditable();
                if (_displayedEntity.BaseEntity.OpenTime == null)
                {
                    if (_isDefaultTimeInfoUsed)
                    {
                        CopyTimeInfo(originalDisplayEntity, _displayedEntity);
                    }
                    else
                    {
                        await LoadAndSetDefaultTimeInfoAsync();
                    }
                }

                _isDefaultTimeInfoUsed = _displayedEntity!.BaseEntity.OpenTime == null;

                state.BasicInfoNeedRefresh = true;
            }
        }
        else if (e.GetChangedEntities<CurrencyEntity>(DataChangeType.MODIFICATION).Contains(_referenceCurrency!))
        {
            state.HistoryNeedRefresh = true;
        }
        else if (e.GetChangedEntities<CurrencyEntity>(DataChangeType.REMOVAL).Contains(_displayedEntity!))
        {
            ScreenUtils.ShowErrorMessageBox("Currency was deleted by other control! The screen will be closed.");
            return false;
        }

        return true;
    }

    private bool CheckCurrencyHistoryChanged(DataChangedEventArgs e, OnDataChagedRefreshState state)
    {
        // Changed history is merged into the filler only for records of this currency, taking the
        // pending modified and deleted lists into account.
        if (e.IsEntityTypeChanged<CurrencyHistoryEntity>())
        {
            state.HistoryNeedRefresh = true;
            ScreenUtils.UpdateDataGridFillerAfterDataChange<CurrencyHistoryEntity, EditableCurrencyHistoryEntity>(_historyFiller!, e, h => h.Currency == _displayedEntity!, _modifiedHistory, _deletedHistory, "Currency history");
        }
        return true;
    }

    private bool CheckHolidayGroupChanged(DataChangedEventArgs e, OnDataChagedRefreshState state)
    {
        // The holiday list is updated in place and re-sorted; the combo box is re-filled during
        // the refresh.
        if (e.IsEntityTypeChanged<HolidayGroupEntity>())
        {
            state.HolidayNeedRefresh = true;
            ScreenUtils.UpdateEntityListAfterDataChange(_holidays, e);
            SortHolidayGroupsByName(_holidays);
        }
        return true;
    }

    /// <summary>
    /// Returns false only when a new reference currency cannot be loaded. Default time settings are
    /// applied only while defaults are shown; other keys skip the market refresh through continue.
    /// </summary>
    private async Task<bool> CheckSettingsChangedAsync(DataChangedEventArgs e, OnDataChagedRefreshState state)
    {
        if (e.IsEntityTypeChanged<SettingEntity>())
        {
            foreach (SettingEntity entity in e.GetChangedEntities<SettingEntity>())
            {
                if (entity.Key == SettingEntity.CURRENCY_REFERENCE_ID)
                {
                    state.HistoryNeedRefresh = true;

                    CurrencyEntity? referenceCurrencyEntity = null;
                    await LoadingDialog.ShowLoading(() =>
                    {
                        referenceCurrencyEntity = EntityUtils.GetReferenceCurrency();
                    }, "Loading reference entity");
                    if (referenceCurrencyEntity == null)
                    {
                        ScreenUtils.ShowErrorMessageBox("Loading of new reference currency failed. Screen will be closed to prevent data corruption.");
                        return false;
                    }
                    _referenceCurrency = referenceCurrencyEntity;
                    _historyFiller!.ReferenceCurrency = referenceCurrencyEntity;
                }
                //only use default setting for currency if non where used
                if (_isDefaultTimeInfoUsed)
                {

                    if (entity.Key == SettingEntity.CURRENCY_DEFAULT_OPEN)
                    {
                        _displayedEntity!.SetOpenTime(entity.GetValue<DateTime>());
                    }
                    else if (entity.Key == SettingEntity.CURRENCY_DEFAULT_CLOSE)
                    {
                        _displayedEntity!.SetCloseTime(entity.GetValue<DateTime>());
                    }
                    else if (entity.Key == SettingEntity.CURRENCY_DEFAULT_HOLIDAYS)
                    {
                        _displayedEntity!.SetHolidayGroup(GetHolidayGroup(entity.GetValue<EntityId?>()));
                    }
                    else if (entity.Key == SettingEntity.CURRENCY_DEFAULT_WORKING_DAYS)
                    {
                        _displayedEntity!.SetWorkingDays(entity.GetValue<DaysSelector>());
                    }

                    else
                    {
                        continue;
                    }

                    state.MarketNeedRefresh = true;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// FillGuiBasicInfo already refills market times and holidays, and a market refresh already
    /// refills holidays, so only the broadest needed refill runs. The history refresh restores the
    /// selection saved before any change.
    /// </summary>
    private async Task RefreshAfterDataChangeAsync(OnDataChagedRefreshState state)
    {
        if (state.BasicInfoNeedRefresh)
        {
            FillGuiBasicInfo();
        }
        else
        {
            if (state.MarketNeedRefresh)
            {
                FillGuiMarket();
            }
            else if (state.HolidayNeedRefresh)
            {
                FillGuiHolidays();
            }
        }

        if (state.HistoryNeedRefresh)
        {
            await multiLevelDataGridViewHistory.RefreshDataAsync(state.SelectionSnapshot);
        }
        UpdateControlsStates();
    }

    /// <summary>
    /// Flags set by the checks in UpdateData, together with the selection saved before any grid
    /// change.
    /// </summary>
    private class OnDataChagedRefreshState
    {
        public bool HistoryNeedRefresh = false;
        public bool BasicInfoNeedRefresh = false;
        public bool HolidayNeedRefresh = false;
        public bool MarketNeedRefresh = false;

        public ISelectionSnapshot? SelectionSnapshot = null;
    }

    #endregion
}
