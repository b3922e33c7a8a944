/*
 * Edits one holiday group and its holidays, keeping every holiday change in memory until Save.
 * LoadDataAsync may first fetch the group by id under a read lock, then builds a
 * HolidayDataGridFiller that backs the grid, and only after that subscribes to the app-wide
 * DataChanged event. The Add, Modify, Delete and clone buttons change the filler directly and
 * record pending work in _modifiedRecords and _deletedRecords. SaveAsync writes the group, the
 * removals and then the additions and modifications in one ExecuteInTransaction call under a write
 * lock, and publishes a data-change notice. Notices from other senders pass through the
 * DataUpdateQueue to UpdateData, which reloads the basic info, merges holiday changes or closes
 * the screen.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.DataGridFiller;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Component.MultiLevelDataGridView;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZaldeTia.UI.Screen
{
    /// <summary>
    /// <para>
    /// Displays a detail screen of a holiday group, allowing editing holiday entities.
    /// </para>
    ///
    /// Please use a constructor with the <see cref="bool"/> parameter <c>needLoad</c> set to <c>false</c> where possible,
    /// pointing that there is no need to load the holiday group from the database.
    /// </summary>
    [ToolboxItem(false)]
    public partial class HolidayGroupDetailScreen : UserControl, IEntityScreen<HolidayGroupEntity>, ICloseableScreen
    {
        /// <summary>
        /// Key under which the grid's table configuration is read in FillGuiHolidays and written
        /// back whenever a column width changes.
        /// </summary>
        private static readonly string HOLIDAY_TABLE_ID = "holiday-group-detail-holidays";

        /// <summary>
        /// Screen that CloseScreen switches back to; it may be null.
        /// </summary>
        private IScreen _previousScreen;

        private HolidayGroupEntity _displayedEntity;
        private HolidayDataGridFiller _holidayFiller;

        /// <summary>
        /// Holidays added or edited since the last load, saved in list order by SaveHolidays; each
        /// wrapper's BaseEntity holds the values it was created from.
        /// </summary>
        private readonly List<EditableHolidayEntity> _modifiedRecords = new();
        /// <summary>
        /// Stored holidays the user removed; holidays that were never saved are not put here,
        /// because Delete only drops them from _modifiedRecords and the filler.
        /// </summary>
        private readonly List<HolidayEntity> _deletedRecords = new();

        /// <summary>
        /// False only when the id constructor got needLoad true; LoadDataAsync then queries the
        /// group before building the filler.
        /// </summary>
        private bool _isEntityLoaded = false;

        /// <summary>
        /// Hands data-change notices to UpdateData; Dispose detaches the DataChanged handler before
        /// disposing this queue.
        /// </summary>
        private readonly DataUpdateQueue _dataUpdateQueue;

        #region Properties

        public UserControl UserControl => this;
        public IScreen? PreviousScreen { get => _previousScreen; set => _previousScreen = value; }

        /// <summary>
        /// The private constructor sets the field to null, and each public constructor assigns it
        /// before the screen is used.
        /// </summary>
        public HolidayGroupEntity DisplayedEntity => _displayedEntity!;
        public IFormBase BaseForm { get; set; } = null!;

        #endregion Properties

        /// <summary>
        /// Shared setup for both public constructors; fields set to null here are assigned by the
        /// calling constructor or by LoadDataAsync.
        /// </summary>
        private HolidayGroupDetailScreen()
        {
            InitializeComponent();

            // Starts the picker on today's date, so Add proposes the current day until a row is
            // selected.
            dateTimePickerHolidayDate.Value = DateTime.Today;

            _displayedEntity = null!;
            _holidayFiller = null!;

            _dataUpdateQueue = new DataUpdateQueue(this, UpdateData);
        }

        /// <summary>
        /// Creates a new instance of the screen for displaying/modifying an existing entity.
        /// </summary>
        /// <param name="entity">The containing <see cref="HolidayGroupEntity"/> displayed in the screen.</param>
        /// <param name="previousScreen">The screen which should be displayed when this screen is closed.</param>
        public HolidayGroupDetailScreen(HolidayGroupEntity entity, IScreen? previousScreen = null) : this()
        {
            _previousScreen = previousScreen;

            // The entity is already in memory, so LoadDataAsync skips the database read.
            _displayedEntity = entity;
            _isEntityLoaded = true;
        }

        /// <summary>
        /// Creates a new instance of the screen for displaying/modifying an existing entity.
        /// </summary>
        /// <param name="id">The <see cref="EntityId"/> of the <see cref="HolidayGroupEntity"/> displayed in the screen.</param>
        /// <param name="needLoad">Whether to load the holiday group entity from the database when it is displayed; defaults to <c>true</c>.</param>
        /// <param name="previousScreen">The screen which should be displayed when this screen is closed.</param>
        public HolidayGroupDetailScreen(long id, bool needLoad = true, IScreen? previousScreen = null) : this()
        {
            _previousScreen = previousScreen;

            // The entity built here carries only the id; with needLoad true LoadDataAsync replaces
            // it with the database record, with needLoad false it is used as it is.
            _displayedEntity = HolidayGroupEntity.Create(id);
            _isEntityLoaded = !needLoad;
        }

        /// <summary>
        /// Runs each time the screen is shown. Clearing the pending lists first means a repeated
        /// load starts with no unsaved holiday changes.
        /// </summary>
        public async Task LoadDataAsync()
        {
            BaseForm.ScreenTitle = "Holidays";

            _modifiedRecords.Clear();
            _deletedRecords.Clear();

            Exception? exception = null;
            // Any exception thrown inside the loading delegate is stored and reported after the
            // dialog returns, then the screen closes instead of showing partial data.
            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    if (!_isEntityLoaded)
                    {
                        Utils.ExecuteInLock(LockType.READ, () =>
                        {
                            IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
                            HolidayGroupEntity.Filters filters = new()
                            {
                                Id = _displayedEntity.Id
                            };
                            IList<HolidayGroupEntity> entities = dataManager.GetHolidayGroupList(filters);
                            // The filter asks for one id, so an empty result means the group no
                            // longer exists; the exception is caught below and ends the load.
                            if (entities.Count == 0)
                            {
                                throw new InvalidOperationException($"Holiday group with id {_displayedEntity.Id} was not found in database.");
                            }
                            _displayedEntity = entities[0];
                        });
                    }

                    _holidayFiller = new HolidayDataGridFiller(_displayedEntity);
                    // Wait blocks inside the loading delegate until the holidays are loaded, so
                    // the grid only ever receives a filled filler.
                    _holidayFiller.LoadAsync().Wait();
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }, "Loading the holiday group");

            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred while loading the data: " + exception.Message);
                CloseScreen();
                return;
            }

            // Subscribing only after a successful load means no notice is processed while the
            // filler is still being built.
            IZaldeTiaApp.Instance.DataChanged += App_DataChanged;

            FillGuiBasicInfo();
            FillGuiHolidays();
        }

        #region Control content management

        private void FillGuiBasicInfo()
        {
            // A blank name shows as "new", for example the title "Holidays - new".
            BaseForm.ScreenTitle = "Holidays" + " - " + (_displayedEntity.Name == "" ? "new" : _displayedEntity.Name);

            textBoxName.Text = _displayedEntity.Name;
            textBoxNote.Text = _displayedEntity.Note;
        }

        private void FillGuiHolidays()
        {
            // The stored configuration replaces the designer's default TableConfig before the
            // filler is attached.
            multiLevelDataGridViewHolidays.Config = IZaldeTiaApp.Instance.Configuration.GetTableConfig(HOLIDAY_TABLE_ID);
            multiLevelDataGridViewHolidays.DataGridFiller = _holidayFiller;

            UpdateControlsStates();
        }

        /// <summary>
        /// Checks if any data fields were changed, so no unnecessary db queries are run.
        /// </summary>
        /// <returns>True if any data was changed.</returns>
        private bool IsDataChanged()
        {
            // True when either text field differs from the entity or any holiday addition,
            // modification or removal is pending.
            return IsBasicDataChanged() || _modifiedRecords.Count != 0 || _deletedRecords.Count != 0;
        }

        /// <summary>
        /// Checks if any data fields were changed, so no unnecessary db queries are run.
        /// </summary>
        /// <returns>True if any basic data were changed.</returns>
        private bool IsBasicDataChanged()
        {
            // Exact string comparison, so adding a trailing space to the name already counts as a
            // change.
            return _displayedEntity.Name != textBoxName.Text ||
                   _displayedEntity.Note != textBoxNote.Text;
        }

        /// <summary>
        /// Validates all required changes.
        /// </summary>
        /// <returns>True if data is valid.</returns>
        private bool ValidateData()
        {
            // A name of only spaces is rejected, but the text that gets saved is the untrimmed
            // value.
            if (textBoxName.Text.Trim().Length == 0)
            {
                ScreenUtils.ShowInvalidInputMessageBox("Holiday group's name can not be empty!");
                return false;
            }

            return true;
        }

        private bool ValidateHolidayData()
        {
            // Same rule for the holiday name box used by Add and Modify.
            if (textBoxHolidayName.Text.Trim().Length == 0)
            {
                ScreenUtils.ShowInvalidInputMessageBox("Holiday's name can not be empty!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates and saves changes to a database.
        /// </summary>
        /// <returns>True if data was saved; false otherwise.</returns>
        private async Task<bool> SaveAsync()
        {
            // Validation runs before the change check, so a blank name blocks saving even when
            // nothing else changed.
            if (!ValidateData()) return false;

            // Nothing changed: report success without touching the database, so Save still closes
            // the screen.
            if (!IsDataChanged()) return true;

            // The text box values are copied into an editable wrapper of the displayed group.
            EditableHolidayGroupEntity groupEntity = _displayedEntity.AsEditable()
                    .SetName(textBoxName.Text)
                    .SetNote(textBoxNote.Text);

            // IsNew is read before saving, because saving is expected to change it. The flag
            // chooses ADDITION or MODIFICATION for the notice.
            bool isNew = groupEntity.IsNew;

            DataChangedEventArgs dataChangedArgs = new();

            Exception? exception = null;
            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    Utils.ExecuteInLock(LockType.WRITE, () =>
                    {
                        IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
                        // The group row is saved first, then the removals, then the additions and
                        // modifications, all in a single ExecuteInTransaction call.
                        dataManager.ExecuteInTransaction(() =>
                        {
                            groupEntity.Save(dataManager);
                            SaveDeletedHolidays(dataChangedArgs);
                            SaveHolidays(dataChangedArgs);
                        });

                        // The notice is sent after the transaction finishes and with this screen
                        // as sender, so this screen's own App_DataChanged ignores it.
                        dataChangedArgs.AddChangedEntity(groupEntity.BaseEntity, isNew ? DataChangeType.ADDITION : DataChangeType.MODIFICATION);
                        EntityUtils.NotifyDataChange(this, dataChangedArgs);
                    });
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }, "Saving");

            // On failure the pending lists stay filled, so the user can correct the problem and
            // save again.
            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred while saving the data: " + exception.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// IsNew is read before each Save for the same reason as in SaveAsync, to pick ADDITION or
        /// MODIFICATION.
        /// </summary>
        private void SaveHolidays(DataChangedEventArgs dataChangedEventArgs)
        {
            IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
            foreach (EditableHolidayEntity holidayEntity in _modifiedRecords)
            {
                bool isNew = holidayEntity.IsNew;
                holidayEntity.Save(dataManager);
                dataChangedEventArgs.AddChangedEntity(holidayEntity.BaseEntity, isNew ? DataChangeType.ADDITION : DataChangeType.MODIFICATION);
            }
        }

        /// <summary>
        /// Deletes each removed holiday, then reports all of them as one REMOVAL batch in the
        /// shared notice.
        /// </summary>
        private void SaveDeletedHolidays(DataChangedEventArgs dataChangedEventArgs)
        {
            IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
            foreach (HolidayEntity holidayEntity in _deletedRecords)
            {
                holidayEntity.Delete(dataManager);
            }

            dataChangedEventArgs.AddChangedEntities(_deletedRecords, DataChangeType.REMOVAL);
        }

        #endregion Control content management

        /// <summary>
        /// No changes counts as No. Yes saves and allows closing only if saving succeeded, No
        /// allows closing and discards changes, any other answer keeps the screen open.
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

        /// <summary>
        /// askForClose is false because callers have already decided to close, through
        /// PrepareCloseAsync or a successful save.
        /// </summary>
        public void CloseScreen() => BaseForm.SwitchScreen(_previousScreen, disposePrevious: true, askForClose: false);

        #region Event handlers

        /// <summary>
        /// Closes only when SaveAsync returns true, which includes the case of valid, unchanged
        /// data.
        /// </summary>
        private async void buttonSave_Click(object sender, EventArgs e)
        {
            if (await SaveAsync())
                CloseScreen();
        }

        private async void buttonCancel_Click(object sender, EventArgs e)
        {
            if (await PrepareCloseAsync())
                CloseScreen();
        }

        private void textBoxHolidayName_Enter(object sender, EventArgs e)
        {
            // Selecting the whole name lets the user type over the previously shown holiday name.
            textBoxHolidayName.SelectAll();
        }

        private void buttonHolidayAdd_Click(object sender, EventArgs e)
        {
            if (!ValidateHolidayData()) return;

            // The date is compared against every row of the filler, including holidays that are
            // not yet saved.
            if (IsHolidayDateDuplicit(dateTimePickerHolidayDate.Value))
            {
                ScreenUtils.ShowInvalidInputMessageBox("A holiday with this date already exists!");
                return;
            }

            EditableHolidayEntity newEntity = HolidayEntity.CreateNew().AsEditable()
                .SetDate(dateTimePickerHolidayDate.Value)
                .SetName(textBoxHolidayName.Text)
                .SetGroup(_displayedEntity);
            // Add returns the row index of the new holiday, used below to select it after the
            // refresh.
            int row = _holidayFiller.Add(newEntity);
            _modifiedRecords.Add(newEntity);
            multiLevelDataGridViewHolidays.RefreshData();
            multiLevelDataGridViewHolidays.SelectedIndices = new int[1] { row };
            UpdateControlsStates();

            textBoxHolidayName.Focus();
        }

        private void buttonHolidayUpdate_Click(object sender, EventArgs e)
        {
            HolidayEntity? holidayEntity = ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewHolidays, _holidayFiller);
            // Nothing happens when the name is invalid or no single selected holiday is returned.
            if (!ValidateHolidayData() || holidayEntity == null) return;

            EditableHolidayEntity modifiedEntity = holidayEntity.AsEditable()
                .SetDate(dateTimePickerHolidayDate.Value)
                .SetName(textBoxHolidayName.Text)
                .SetGroup(_displayedEntity);

            // The duplicate check runs only when the date changed, so renaming a holiday without
            // moving it is not rejected against its own row.
            if (holidayEntity.Date != modifiedEntity.Date)
            {
                if (IsHolidayDateDuplicit(modifiedEntity.Date))
                {
                    ScreenUtils.ShowInvalidInputMessageBox("A holiday with this date already exists!");
                    return;
                }
            }

            int row = _holidayFiller.Update(modifiedEntity);
            // Removing before adding keeps one entry for this holiday when an equal entry is
            // already pending, so SaveHolidays does not save it twice.
            _modifiedRecords.Remove(modifiedEntity);
            _modifiedRecords.Add(modifiedEntity);
            multiLevelDataGridViewHolidays.RefreshData();
            multiLevelDataGridViewHolidays.SelectedIndices = new int[1] { row };

            textBoxHolidayName.Focus();
        }

        private void buttonHolidayDelete_Click(object sender, EventArgs e)
        {
            // Stored holidays go to _deletedRecords; every selected holiday leaves the pending
            // modifications and the filler.
            ICollection<HolidayEntity> holidayEntities = ScreenUtils.GetSelectedItems(multiLevelDataGridViewHolidays, _holidayFiller);
            if (holidayEntities.Count == 0) return;
            DialogResult result = MessageBox.Show("Do you really want to remove " + (holidayEntities.Count == 1 ? "the holiday" : $"{holidayEntities.Count} holidays") + "?",
                       "Confirmation",
                       MessageBoxButtons.YesNo,
                       MessageBoxIcon.Question);
            if (result != DialogResult.Yes) return;

            foreach (HolidayEntity holidayEntity in holidayEntities)
            {
                // A new holiday has no stored row to delete, so it is only dropped from the
                // pending list and the grid.
                if (!holidayEntity.IsNew)
                    _deletedRecords.Add(holidayEntity);
                if (holidayEntity is EditableHolidayEntity editableHolidayEntity)
                {
                    _modifiedRecords.Remove(editableHolidayEntity);
                }

                _holidayFiller.Remove(holidayEntity);
            }

            multiLevelDataGridViewHolidays.RefreshData();
            UpdateControlsStates();
        }

        /// <summary>
        /// Copies holidays dated in the calendar year before today's year to the same day one year
        /// later, skipping days that already hold a holiday. AddYears maps 29 February to 28
        /// February when the next year is not a leap year.
        /// </summary>
        private void buttonClonePrevious_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("Do you really want to clone all holidays from the previous year?",
                       "Confirmation",
                       MessageBoxButtons.YesNo,
                       MessageBoxIcon.Question);
            if (result != DialogResult.Yes) return;

            List<EditableHolidayEntity> holidayEntities = new();

            int previousYear = DateTime.Today.Year - 1;

            for (int i = 0; i < _holidayFiller.RowCount; i++)
            {
                HolidayEntity holidayEntity = _holidayFiller.GetSourceEntity(i);
                // The year is taken from today's date, not from the dates shown in the grid.
                if (holidayEntity.Date.Year != previousYear)
                {
                    continue;
                }

                DateTime newDate = holidayEntity.Date.AddYears(1);
                if (IsHolidayDateDuplicit(newDate))
                    continue;

                EditableHolidayEntity newEntity = HolidayEntity.CreateNew().AsEditable()
                    .SetName(holidayEntity.Name)
                    .SetDate(newDate)
                    .SetGroup(_displayedEntity);
                holidayEntities.Add(newEntity);
            }

            // An empty list adds nothing; the warning below then reports that nothing could be
            // cloned.
            _holidayFiller.AddRange(holidayEntities);
            _modifiedRecords.AddRange(holidayEntities);

            if (!holidayEntities.Any())
            {
                MessageBox.Show($"Year {previousYear} has no holidays that can be cloned.", "Nothing to clone", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            multiLevelDataGridViewHolidays.RefreshData();
            UpdateControlsStates();
        }

        private void multiLevelDataGridViewHolidays_SelectionChanged(object? sender, MultiLevelDataGridViewMultipleRowEventArgs e)
        {
            // Button states are updated for every selection; the edit fields are filled only when
            // exactly one row is selected.
            UpdateControlsStates();

            if (multiLevelDataGridViewHolidays.SelectedIndices.Count != 1)
            {
                return;
            }
            HolidayEntity? entity = ScreenUtils.GetSingleSelectedItem(multiLevelDataGridViewHolidays, _holidayFiller);
            if (entity == null)
            {
                return;
            }
            // Copying the selected values in lets Modify start from the holiday's current date and
            // name.
            dateTimePickerHolidayDate.Value = entity.Date;
            textBoxHolidayName.Text = entity.Name;
        }

        private void multiLevelDataGridViewHolidays_ColumnWidthChanged(object? sender, DataGridViewColumnEventArgs e)
        {
            // The whole table configuration is stored on every column width change.
            IZaldeTiaApp.Instance.Configuration.SaveTableConfig(HOLIDAY_TABLE_ID, multiLevelDataGridViewHolidays.Config);
        }

        private void App_DataChanged(object? sender, DataChangedEventArgs e)
        {
            if (sender == this) return; // screen's own changes can cause no conflict
            // Notices that arrive before the control has a window handle are dropped.
            if (!IsHandleCreated) return;

            _dataUpdateQueue.Process(e);
        }

        /// <summary>
        /// Closes the screen when the group was deleted elsewhere or when merging the change
        /// throws, so no stale edits can be saved.
        /// </summary>
        private async Task UpdateData(DataChangedEventArgs e)
        {
            try
            {
                if (!CheckHolidayGroupChanged(e))
                {
                    CloseScreen();
                    return;
                }

                await CheckHolidayChangedAsync(e);
            }
            catch (Exception ex)
            {
                ScreenUtils.ShowErrorMessageBox("An error occured during refresh. Screen will be closed to prevent data corruption.\n" + ex.Message);
                CloseScreen();
                return;
            }
        }

        /// <summary>
        /// Returns false only when the displayed group was removed. On a modification with local
        /// edits to the name or note, answering No keeps those edits; otherwise FillGuiBasicInfo
        /// shows the entity's name and note again.
        /// </summary>
        private bool CheckHolidayGroupChanged(DataChangedEventArgs e)
        {
            if (e.GetChangedEntities<HolidayGroupEntity>(DataChangeType.MODIFICATION).Contains(_displayedEntity))
            {
                if (IsBasicDataChanged())
                {
                    DialogResult res = MessageBox.Show("Holiday group was modified in another window! Do you want to reload data and lose changes you made here?",
                                                       "Holiday group changed",
                                                        MessageBoxButtons.YesNo,
                                                        MessageBoxIcon.Question);
                    if (res != DialogResult.Yes)
                        return true;
                }

                FillGuiBasicInfo();
            }
            else if (e.GetChangedEntities<HolidayGroupEntity>(DataChangeType.REMOVAL).Contains(_displayedEntity))
            {
                ScreenUtils.ShowErrorMessageBox("Holiday group was deleted in another window! The screen will be closed.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing unless some holiday changed. The selection is captured before merging and
        /// restored by the refresh below.
        /// </summary>
        private async Task CheckHolidayChangedAsync(DataChangedEventArgs e)
        {
            if (e.IsEntityTypeChanged<HolidayEntity>())
            {
                ISelectionSnapshot selectionSnapshot = multiLevelDataGridViewHolidays.MakeSelectionSnapshot();

                // Merges the notice into the filler, keeping only holidays of the displayed group
                // and passing the pending lists along.
                ScreenUtils.UpdateDataGridFillerAfterDataChange(_holidayFiller,
                        e,
                        entity => entity.Group == _displayedEntity,
                        _modifiedRecords,
                        _deletedRecords,
                        "Holiday");

                // A conflict is a pending holiday whose date was changed here and now equals the
                // date of another row, for example a holiday moved locally to a day on which
                // another window just saved a holiday.
                IEnumerable<EditableHolidayEntity> modificationConflicts
                    = _modifiedRecords
                    .Where(h => h.Date != h.BaseEntity.Date
                             && _holidayFiller.Entities
                                .Where(hf => hf != h && hf.Date == h.Date)
                                .Any());
                if (modificationConflicts.Any())
                {
                    // query ToList has to be enumerated here because it's modified in within its own foreach
                    modificationConflicts = modificationConflicts.ToList();
                    ScreenUtils.ShowErrorMessageBox("One of the holiday records modified in this screen is in conflict with holiday record saved in another control. Local change will be discarded.");
                    foreach (EditableHolidayEntity entity in modificationConflicts)
                    {
                        // A new holiday is dropped; a stored one gets its row back from
                        // BaseEntity. Either way its local change is discarded.
                        if (entity.IsNew)
                        {
                            _holidayFiller.Remove(entity);
                            _modifiedRecords.Remove(entity);
                        }
                        else
                        {
                            _holidayFiller.Update(entity.BaseEntity);
                            _modifiedRecords.Remove(entity);
                        }
                    }
                }

                await multiLevelDataGridViewHolidays.RefreshDataAsync(selectionSnapshot);
                UpdateControlsStates();
            }
        }

        #endregion Event handlers

        /// <summary>
        /// Modify needs exactly one selected row and Delete at least one; both are disabled when
        /// the filler is empty, whatever indices the grid reports.
        /// </summary>
        private void UpdateControlsStates()
        {
            bool anyRows = _holidayFiller.RowCount != 0;
            bool oneSelected = anyRows && multiLevelDataGridViewHolidays.SelectedIndices.Count == 1;
            bool anySelected = anyRows && multiLevelDataGridViewHolidays.SelectedIndices.Count > 0;
            buttonHolidayUpdate.Enabled = oneSelected;
            buttonHolidayDelete.Enabled = anySelected;
        }

        /// <summary>
        /// Linear scan over all filler rows with exact DateTime equality.
        /// </summary>
        private bool IsHolidayDateDuplicit(DateTime date)
        {
            for (int i = 0; i < _holidayFiller.RowCount; i++)
            {
                if (_holidayFiller.GetSourceEntity(i).Date == date)
                    return true;
            }

            return false;
        }
    }
}
