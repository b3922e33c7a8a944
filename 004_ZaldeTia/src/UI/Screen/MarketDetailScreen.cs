/*
 * Edits one market's name, time zone, open and close times, holiday group and working days, and
 * saves them through an editable copy of the entity. A host sets BaseForm and then calls
 * LoadDataAsync, which reads the market (if needed) and the holiday groups under a read lock,
 * fills the controls and subscribes to the app-wide DataChanged event. Save and Cancel run through
 * SaveAsync and PrepareCloseAsync, which compare the controls with the entity before writing under
 * a write lock and notifying other screens. Changes made in other windows arrive through a
 * DataUpdateQueue that calls UpdateData, which may reload the controls or close the screen.
 * Dispose removes the event subscription.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Dialog;
using ZaldeTia.UI.Updater;
using System.ComponentModel;
using System.Globalization;

namespace ZaldeTia.UI.Screen
{
    [ToolboxItem(false)]
    public class MarketDetailScreen : UserControl, IEntityScreen<MarketEntity>, ICloseableScreen
    {
        public UserControl UserControl { get => this; }

        /// <summary>
        /// Set by the hosting form before LoadDataAsync runs; LoadDataAsync, FillGui and
        /// CloseScreen all dereference it.
        /// </summary>
        public IFormBase? BaseForm { get; set; } = null;

        /// <summary>
        /// The screen handed to SwitchScreen when this one closes; null is passed through
        /// unchanged.
        /// </summary>
        private IScreen? _previousScreen;
        public IScreen? PreviousScreen
        {
            get => _previousScreen; 
            set => _previousScreen = value;
        }

        private MarketEntity? _displayedEntity;
        /// <summary>
        /// Entity displayed by this screen.
        /// </summary>
        public MarketEntity? DisplayedEntity { get => _displayedEntity; }
        /// <summary>
        /// Holiday groups for the combo box, with a placeholder from HolidayGroupEntity.CreateNew
        /// at index 0 that stands for "no group"; null until LoadDataAsync fills it.
        /// </summary>
        private List<HolidayGroupEntity>? _holidays;
        /// <summary>
        /// False means LoadDataAsync must replace the id-only entity with the stored market before
        /// the controls can be filled.
        /// </summary>
        private bool _isEntityLoaded = false;
        /// <summary>
        /// Passes DataChanged notifications to UpdateData; disposed together with the screen.
        /// </summary>
        private readonly DataUpdateQueue _dataUpdateQueue;

        /// <summary>
        /// Every conversion between stored times and picker values goes through this selection, so
        /// changing the combo changes how the pickers are read.
        /// </summary>
        private TimeZoneInfo SelectedTimeZone { get => (TimeZoneInfo)comboBoxTimeZone.SelectedItem; }

        /// <summary>
        /// Builds the controls and lists shared by both public constructors; the entity is set
        /// afterwards by whichever constructor chained here.
        /// </summary>
        private MarketDetailScreen()
        {
            InitializeComponent();

            // The pickers show time only, in the current culture's short time pattern.
            dateTimePickerOpenTime.CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            dateTimePickerCloseTime.CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;

            // FillGui and the Utils day helpers address the list by index, so the order added here
            // is the order they rely on.
            foreach (DayOfWeek day in Utils.DaysOfWeek)
                checkedListBoxWorkingDays.Items.Add(day);
            comboBoxTimeZone.Items.AddRange(TimeZoneInfo.GetSystemTimeZones().ToArray());
            // Mono leaves Etc/* zones such as Etc/UTC out of the list; a new market starts in the local one.
            if (!comboBoxTimeZone.Items.Contains(TimeZoneInfo.Local)) comboBoxTimeZone.Items.Add(TimeZoneInfo.Local);

            // Nothing is loaded yet; LoadDataAsync fills these.
            _displayedEntity = null;
            _holidays = null;
            _dataUpdateQueue = new DataUpdateQueue(this, UpdateData);
        }
        /// <summary>
        /// Initialized MarketDetailScreen that displays the given market.
        /// </summary>
        /// <param name="entity">Entity that will be displayed by the created object.</param>
        /// <param name="previousScreen">Screen that will be showed when this screen is closed.</param>
        public MarketDetailScreen(MarketEntity entity, IScreen? previousScreen = null)
            : this()
        {
            // The entity is taken as already loaded, so LoadDataAsync only reads the holiday
            // groups.
            _previousScreen = previousScreen;
            _displayedEntity = entity;
            _isEntityLoaded = true;
        }

        /// <summary>
        /// Initializes a new instance of MarketDetailScreen that displays the market with the given ID.
        /// New instance of MarketEntity would be created and given id is assigned to it.
        /// </summary>
        /// <param name="id">ID of market that will be displayed by the created object.</param>
        /// <param name="needLoad">If true, the entity will be loaded from database during LoadDataAsync(), else it only assumes it exits in database.</param>
        /// <param name="previousScreen">Screen that will be showed when this screen is closed.</param>
        public MarketDetailScreen(long id, bool needLoad = true, IScreen? previousScreen = null)
            : this()
        {
            _previousScreen = previousScreen;
            // Only the id is known here; with needLoad true the rest is read from the database in
            // LoadDataAsync.
            _displayedEntity = MarketEntity.Create(id);
            _isEntityLoaded = !needLoad;
        }

        /// <summary>
        /// Reads required screen data from database.
        /// </summary>
        public async Task LoadDataAsync()
        {
            System.Diagnostics.Debug.Assert(BaseForm != null);
            BaseForm.ScreenTitle = "Market";
            Exception? exception = null;
            // Exceptions are caught inside the loading callback and stored, and the message box is
            // shown only after ShowLoading returns.
            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    Utils.ExecuteInLock(LockType.READ, () =>
                    {
                        IDataManager dm = IZaldeTiaApp.Instance.DataManager;
                        if (!_isEntityLoaded)
                        {
                            // A filter by id yields at most the one market; when none matches, the
                            // exception lands in the catch below and the screen shows the error
                            // and closes.
                            _displayedEntity = dm.GetMarketList(new MarketEntity.Filters() { Id = _displayedEntity!.Id }).FirstOrDefault()
                            ?? throw new InvalidOperationException($"Market with id {_displayedEntity.Id} was not found in database.");
                            _isEntityLoaded = true;
                        }
                        _holidays = dm.GetHolidayGroupList();
                        // The placeholder at index 0 is what the combo shows when the market has
                        // no holiday group.
                        _holidays.Insert(0, HolidayGroupEntity.CreateNew());
                    });
                }
                catch (Exception e) { exception = e; }
            }, "Loading the market");
            // On failure the screen closes before subscribing to DataChanged, so it never receives
            // notifications.
            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox($"An error occurred while loading the data: {exception.Message}");
                CloseScreen();
                return;
            }

            // Subscribed only after a successful load; Dispose removes it, because the app
            // instance would otherwise keep this screen referenced.
            IZaldeTiaApp.Instance.DataChanged += App_DataChanged;
            FillGui();
        }

        private void FillGui()
        {
            System.Diagnostics.Debug.Assert(BaseForm != null);
            System.Diagnostics.Debug.Assert(_displayedEntity != null);
            // An empty name appears in the title as "new".
            BaseForm.ScreenTitle = $"Market - {(_displayedEntity.Name == "" ? "new" : _displayedEntity.Name)}";

            // The time zone must be selected before the times are converted, because the
            // conversions read SelectedTimeZone.
            comboBoxTimeZone.SelectedItem = _displayedEntity.TimeZone;
            textBoxName.Text = _displayedEntity.Name;
            dateTimePickerOpenTime.Value = Utils.ConvertFromLocalTimeZone(_displayedEntity.OpenTime, SelectedTimeZone);
            dateTimePickerCloseTime.Value = Utils.ConvertFromLocalTimeZone(_displayedEntity.CloseTime, SelectedTimeZone);
            // The index formula assumes the list holds the seven days in week order starting with
            // its first item. Example: if the list starts on Monday (1), Sunday (0) maps to (0 + 7
            // - 1) % 7 = 6, the last row, and Monday maps to 0.
            DayOfWeek firstListDay = (DayOfWeek)checkedListBoxWorkingDays.Items[0]!;
            foreach (DayOfWeek day in (DayOfWeek[])Enum.GetValues(typeof(DayOfWeek)))
            {
                checkedListBoxWorkingDays.SetItemChecked((int)(day + 7 - firstListDay) % 7, _displayedEntity.WorkingDays.IsSelected(day));
            }
            
            FillGuiHolidays(_displayedEntity.HolidayGroup);
        }
        private void FillGuiHolidays(HolidayGroupEntity? selectedGroup)
        {
            // Clearing DataSource first makes the combo rebind to the same list object after it
            // was changed in place by a data update.
            comboBoxHolidays.DataSource = null;
            comboBoxHolidays.DataSource = _holidays;
            comboBoxHolidays.SelectedItem = selectedGroup.GetNewEntityAsNull();
        }

        /// <summary>
        /// True when any control differs from the entity; times are converted back to local time
        /// before comparing, and holiday groups are compared by id after GetNewEntityAsNull on both
        /// sides.
        /// </summary>
        private bool IsDataChanged()
        {
            System.Diagnostics.Debug.Assert(_displayedEntity != null);
            if (
                _displayedEntity.Name != textBoxName.Text ||
                !_displayedEntity.TimeZone.Equals(comboBoxTimeZone.SelectedItem) ||
                _displayedEntity.OpenTime != Utils.ConvertToLocalTimeZone(dateTimePickerOpenTime.Value, SelectedTimeZone) ||
                _displayedEntity.CloseTime != Utils.ConvertToLocalTimeZone(dateTimePickerCloseTime.Value, SelectedTimeZone) ||
                (long?)_displayedEntity.HolidayGroup.GetNewEntityAsNull()?.Id != (long?)((HolidayGroupEntity?)comboBoxHolidays.SelectedItem).GetNewEntityAsNull()?.Id ||
                !Utils.DaysSelectorSelectedEquals(_displayedEntity.WorkingDays, i => checkedListBoxWorkingDays.GetItemChecked(i))
            )
            {
                return true;
            }
            return false;
        }

        private bool ValidateData()
        {
            // A name of only whitespace is also rejected; valid names are saved as typed, without
            // trimming.
            if (textBoxName.Text.Trim().Length == 0)
            {
                ScreenUtils.ShowInvalidInputMessageBox("Market's name can not be empty!");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Tries to save the data.
        /// </summary>
        /// <returns>true if successfuly saved, otherwise false (invalid input).</returns>
        private async Task<bool> SaveAsync()
        {
            if (!ValidateData()) return false;
            // Nothing unchanged is written, and that still counts as success so the caller closes
            // the screen.
            if (!IsDataChanged()) return true;

            // save the data
            HolidayGroupEntity? selectedHolidays = (HolidayGroupEntity?)comboBoxHolidays.SelectedItem;
            DaysSelector workingDays = Utils.CheckedListToDaysSelector(i => checkedListBoxWorkingDays.GetItemChecked(i));
            EditableMarketEntity editable = _displayedEntity!.AsEditable()
                .SetName(textBoxName.Text)
                .SetOpenTime(Utils.ConvertToLocalTimeZone(dateTimePickerOpenTime.Value, SelectedTimeZone))
                .SetCloseTime(Utils.ConvertToLocalTimeZone(dateTimePickerCloseTime.Value, SelectedTimeZone))
                .SetTimeZone(SelectedTimeZone)
                .SetHolidayGroup(selectedHolidays?.Id != Entity.NEW_ENTITY_ID ? selectedHolidays : null)
                .SetWorkingDays(workingDays);
            
            // Read before Save so the notification type reflects whether the market existed before
            // this save.
            bool isNew = editable.IsNew;
            Exception? exception = null;
            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    Utils.ExecuteInLock(LockType.WRITE, () =>
                    {
                        editable.Save(IZaldeTiaApp.Instance.DataManager);
                        // Passing this as sender lets App_DataChanged skip this screen's own
                        // notification.
                        EntityUtils.NotifyDataChange(this, _displayedEntity, isNew ? DataChangeType.ADDITION : DataChangeType.MODIFICATION);
                    });
                }
                catch (Exception e) { exception = e; }
            }, "Saving");
            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox($"An error occurred while saving the data: {exception.Message}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// If nothing changed, the screen closes without asking. Yes saves and closes only if
        /// saving succeeds, No discards the edits, and any other answer keeps the screen open.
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

        public void CloseScreen() => BaseForm!.SwitchScreen(_previousScreen, true, false);
        
        /// <summary>
        /// Shows the picker value converted from the selected zone to local time, in short time
        /// format ("t").
        /// </summary>
        public void UpdateLocalTime(DateTime value, Label label) =>
            label.Text = $"{Utils.ConvertToLocalTimeZone(value, SelectedTimeZone):t} local time";

        /// <summary>
        /// Sorts the list in place by name, ignoring case under the current culture.
        /// </summary>
        private static void SortHolidayGroupsByName(List<HolidayGroupEntity> holidayGroups) =>
            holidayGroups.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));

        private async void buttonSave_Click(object sender, EventArgs e)
        {
            if (await SaveAsync()) CloseScreen();
        }

        private async void buttonCancel_Click(object sender, EventArgs e)
        {
            if (await PrepareCloseAsync()) CloseScreen();
        }

        private void dateTimePickerOpenTime_ValueChanged(object sender, EventArgs e)
        {
            UpdateLocalTime(dateTimePickerOpenTime.Value, labelOpenTimeLocal);
        }

        private void dateTimePickerCloseTime_ValueChanged(object sender, EventArgs e)
        {
            UpdateLocalTime(dateTimePickerCloseTime.Value, labelCloseTimeLocal);
        }

        /// <summary>
        /// A new zone changes how both picker values map to local time, so both labels are
        /// recomputed.
        /// </summary>
        private void comboBoxTimeZone_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateLocalTime(dateTimePickerOpenTime.Value, labelOpenTimeLocal);
            UpdateLocalTime(dateTimePickerCloseTime.Value, labelCloseTimeLocal);
        }

        private void App_DataChanged(object? sender, DataChangedEventArgs e)
        {
            // Ignores this screen's own saves and events arriving before the control has a window
            // handle.
            if (sender == this) return;
            if (!this.IsHandleCreated) return;
            _dataUpdateQueue.Process(e);
        }

        /// <summary>
        /// Collects what a single notification requires to be redrawn, so RefreshAfterDataChange
        /// redraws at most once.
        /// </summary>
        private struct OnDataChagedRefreshState
        {
            public bool BasicInfoNeedRefresh;
            public bool HolidayNeedRefresh;

            public OnDataChagedRefreshState()
            {
                BasicInfoNeedRefresh = false;
                HolidayNeedRefresh = false;
            }
        }
        /// <summary>
        /// The market check runs first; when it asks to close, the holiday check is skipped. Any
        /// exception also closes the screen, so its state is not left partly refreshed.
        /// </summary>
        private void UpdateData(DataChangedEventArgs e)
        {
            try
            {
                OnDataChagedRefreshState state = new OnDataChagedRefreshState();
                if (!CheckMarketChanged(e, ref state) || !CheckHolidayGroupChanged(e, ref state))
                {
                    CloseScreen();
                    return;
                }

                RefreshAfterDataChange(state);
            }
            catch (Exception ex)
            {
                ScreenUtils.ShowErrorMessageBox("An error occured during refresh. Screen will be closed to prevent data corruption.\n" + ex.Message);
                CloseScreen();
                return;
            }
        }

        /// <summary>
        /// Returns false only when the market was deleted. If it was modified while this screen has
        /// unsaved edits and the user declines to reload, the edits stay and the basic info is not
        /// refreshed.
        /// </summary>
        private bool CheckMarketChanged(DataChangedEventArgs e, ref OnDataChagedRefreshState state)
        {
            if (e.GetChangedEntities<MarketEntity>(DataChangeType.MODIFICATION).Contains(_displayedEntity))
            {
                if (IsDataChanged())
                {
                    DialogResult result =
                        MessageBox.Show("Market was modified in another window! Do you want to reload data and lose changes you made here?",
                        "Market changed", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (result != DialogResult.Yes)
                        return true;
                }
                state.BasicInfoNeedRefresh = true;
            }
            else if (e.GetChangedEntities<MarketEntity>(DataChangeType.REMOVAL).Contains(_displayedEntity))
            {
                ScreenUtils.ShowErrorMessageBox("Market was deleted in another window! The screen will be closed.");
                return false;
            }
            return true;
        }

        private bool CheckHolidayGroupChanged(DataChangedEventArgs e, ref OnDataChagedRefreshState state)
        {
            // Updates the cached list in place and re-sorts it by name; this check never asks to
            // close the screen.
            if (e.IsEntityTypeChanged<HolidayGroupEntity>())
            {
                state.HolidayNeedRefresh = true;
                ScreenUtils.UpdateEntityListAfterDataChange(_holidays!, e);
                SortHolidayGroupsByName(_holidays!);
            }
            return true;
        }

        private void RefreshAfterDataChange(OnDataChagedRefreshState state)
        {
            // FillGui also refills the holiday combo, so the holiday-only refresh is skipped.
            if (state.BasicInfoNeedRefresh)
            {
                FillGui();
                return;
            }
            if (state.HolidayNeedRefresh)
            {
                FillGuiHolidays(_displayedEntity!.HolidayGroup);
            }
        }

        /// <summary>
        /// Runs only for explicit disposal: removes the app event handler, then disposes the update
        /// queue and the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IZaldeTiaApp.Instance.DataChanged -= App_DataChanged;
                _dataUpdateQueue.Dispose();
                if (components != null) { components.Dispose(); }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer? components = null;

        /// <summary>
        /// Lays out a three-column, six-row table: labels in column 0, editors in column 1, the
        /// local-time labels beside the two pickers in column 2, and the Save and Cancel buttons
        /// docked in a bottom panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelBasicInfo = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelWorkingDays = new System.Windows.Forms.Label();
            this.labelCloseTime = new System.Windows.Forms.Label();
            this.labelOpenTime = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.checkedListBoxWorkingDays = new System.Windows.Forms.CheckedListBox();
            this.dateTimePickerOpenTime = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerCloseTime = new System.Windows.Forms.DateTimePicker();
            this.labelTimeZone = new System.Windows.Forms.Label();
            this.comboBoxTimeZone = new System.Windows.Forms.ComboBox();
            this.labelHolidays = new System.Windows.Forms.Label();
            this.comboBoxHolidays = new System.Windows.Forms.ComboBox();
            this.labelOpenTimeLocal = new System.Windows.Forms.Label();
            this.labelCloseTimeLocal = new System.Windows.Forms.Label();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.panelBasicInfo.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBasicInfo
            // 
            this.panelBasicInfo.Controls.Add(this.tableLayoutPanel1);
            this.panelBasicInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBasicInfo.Location = new System.Drawing.Point(0, 0);
            this.panelBasicInfo.Name = "panelBasicInfo";
            this.panelBasicInfo.Size = new System.Drawing.Size(545, 329);
            this.panelBasicInfo.TabIndex = 0;
            this.panelBasicInfo.TabStop = false;
            this.panelBasicInfo.Text = "Market\'s basic information";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelWorkingDays, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.labelCloseTime, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelOpenTime, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelName, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxName, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.checkedListBoxWorkingDays, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.dateTimePickerOpenTime, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.dateTimePickerCloseTime, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelTimeZone, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxTimeZone, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelHolidays, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxHolidays, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.labelOpenTimeLocal, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelCloseTimeLocal, 2, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 19);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(539, 307);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // labelWorkingDays
            // 
            this.labelWorkingDays.AutoSize = true;
            this.labelWorkingDays.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelWorkingDays.Location = new System.Drawing.Point(3, 145);
            this.labelWorkingDays.Name = "labelWorkingDays";
            this.labelWorkingDays.Size = new System.Drawing.Size(82, 162);
            this.labelWorkingDays.TabIndex = 6;
            this.labelWorkingDays.Text = "Working days:";
            // 
            // labelCloseTime
            // 
            this.labelCloseTime.AutoSize = true;
            this.labelCloseTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelCloseTime.Location = new System.Drawing.Point(3, 87);
            this.labelCloseTime.Name = "labelCloseTime";
            this.labelCloseTime.Size = new System.Drawing.Size(82, 29);
            this.labelCloseTime.TabIndex = 5;
            this.labelCloseTime.Text = "Close time:";
            this.labelCloseTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelOpenTime
            // 
            this.labelOpenTime.AutoSize = true;
            this.labelOpenTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelOpenTime.Location = new System.Drawing.Point(3, 58);
            this.labelOpenTime.Name = "labelOpenTime";
            this.labelOpenTime.Size = new System.Drawing.Size(82, 29);
            this.labelOpenTime.TabIndex = 4;
            this.labelOpenTime.Text = "Open time:";
            this.labelOpenTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelName.Location = new System.Drawing.Point(3, 0);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(82, 29);
            this.labelName.TabIndex = 2;
            this.labelName.Text = "Name:";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxName
            // 
            this.textBoxName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxName.Location = new System.Drawing.Point(91, 3);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(200, 23);
            this.textBoxName.TabIndex = 3;
            // 
            // checkedListBoxWorkingDays
            // 
            this.checkedListBoxWorkingDays.BackColor = System.Drawing.SystemColors.Control;
            this.checkedListBoxWorkingDays.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.checkedListBoxWorkingDays.CheckOnClick = true;
            this.checkedListBoxWorkingDays.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkedListBoxWorkingDays.FormattingEnabled = true;
            this.checkedListBoxWorkingDays.Location = new System.Drawing.Point(91, 148);
            this.checkedListBoxWorkingDays.Name = "checkedListBoxWorkingDays";
            this.checkedListBoxWorkingDays.Size = new System.Drawing.Size(200, 156);
            this.checkedListBoxWorkingDays.TabIndex = 7;
            // 
            // dateTimePickerOpenTime
            // 
            this.dateTimePickerOpenTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dateTimePickerOpenTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePickerOpenTime.Location = new System.Drawing.Point(91, 61);
            this.dateTimePickerOpenTime.Name = "dateTimePickerOpenTime";
            this.dateTimePickerOpenTime.ShowUpDown = true;
            this.dateTimePickerOpenTime.Size = new System.Drawing.Size(200, 23);
            this.dateTimePickerOpenTime.TabIndex = 8;
            this.dateTimePickerOpenTime.Value = new System.DateTime(2021, 12, 8, 8, 0, 0, 0);
            this.dateTimePickerOpenTime.ValueChanged += new System.EventHandler(this.dateTimePickerOpenTime_ValueChanged);
            // 
            // dateTimePickerCloseTime
            // 
            this.dateTimePickerCloseTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dateTimePickerCloseTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePickerCloseTime.Location = new System.Drawing.Point(91, 90);
            this.dateTimePickerCloseTime.Name = "dateTimePickerCloseTime";
            this.dateTimePickerCloseTime.ShowUpDown = true;
            this.dateTimePickerCloseTime.Size = new System.Drawing.Size(200, 23);
            this.dateTimePickerCloseTime.TabIndex = 9;
            this.dateTimePickerCloseTime.Value = new System.DateTime(2021, 12, 8, 16, 0, 0, 0);
            this.dateTimePickerCloseTime.ValueChanged += new System.EventHandler(this.dateTimePickerCloseTime_ValueChanged);
            // 
            // labelTimeZone
            // 
            this.labelTimeZone.AutoSize = true;
            this.labelTimeZone.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelTimeZone.Location = new System.Drawing.Point(3, 29);
            this.labelTimeZone.Name = "labelTimeZone";
            this.labelTimeZone.Size = new System.Drawing.Size(82, 29);
            this.labelTimeZone.TabIndex = 10;
            this.labelTimeZone.Text = "Time zone:";
            this.labelTimeZone.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxTimeZone
            // 
            this.comboBoxTimeZone.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxTimeZone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTimeZone.FormattingEnabled = true;
            this.comboBoxTimeZone.Location = new System.Drawing.Point(91, 32);
            this.comboBoxTimeZone.Name = "comboBoxTimeZone";
            this.comboBoxTimeZone.Size = new System.Drawing.Size(200, 23);
            this.comboBoxTimeZone.TabIndex = 11;
            this.comboBoxTimeZone.SelectedIndexChanged += new System.EventHandler(this.comboBoxTimeZone_SelectedIndexChanged);
            // 
            // labelHolidays
            // 
            this.labelHolidays.AutoSize = true;
            this.labelHolidays.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelHolidays.Location = new System.Drawing.Point(3, 116);
            this.labelHolidays.Name = "labelHolidays";
            this.labelHolidays.Size = new System.Drawing.Size(82, 29);
            this.labelHolidays.TabIndex = 12;
            this.labelHolidays.Text = "Holidays list:";
            this.labelHolidays.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxHolidays
            // 
            this.comboBoxHolidays.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxHolidays.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxHolidays.FormattingEnabled = true;
            this.comboBoxHolidays.Location = new System.Drawing.Point(91, 119);
            this.comboBoxHolidays.Name = "comboBoxHolidays";
            this.comboBoxHolidays.Size = new System.Drawing.Size(200, 23);
            this.comboBoxHolidays.TabIndex = 13;
            // 
            // labelOpenTimeLocal
            // 
            this.labelOpenTimeLocal.AutoSize = true;
            this.labelOpenTimeLocal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelOpenTimeLocal.Location = new System.Drawing.Point(297, 58);
            this.labelOpenTimeLocal.Name = "labelOpenTimeLocal";
            this.labelOpenTimeLocal.Size = new System.Drawing.Size(239, 29);
            this.labelOpenTimeLocal.TabIndex = 14;
            this.labelOpenTimeLocal.Text = "local time";
            this.labelOpenTimeLocal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelCloseTimeLocal
            // 
            this.labelCloseTimeLocal.AutoSize = true;
            this.labelCloseTimeLocal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelCloseTimeLocal.Location = new System.Drawing.Point(297, 87);
            this.labelCloseTimeLocal.Name = "labelCloseTimeLocal";
            this.labelCloseTimeLocal.Size = new System.Drawing.Size(239, 29);
            this.labelCloseTimeLocal.TabIndex = 15;
            this.labelCloseTimeLocal.Text = "local time";
            this.labelCloseTimeLocal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.buttonSave);
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 329);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(545, 42);
            this.panelButtons.TabIndex = 2;
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSave.Location = new System.Drawing.Point(380, 10);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 0;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(461, 10);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // MarketDetailScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelBasicInfo);
            this.Controls.Add(this.panelButtons);
            this.Name = "MarketDetailScreen";
            this.Size = new System.Drawing.Size(545, 371);
            this.panelBasicInfo.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Controls created in InitializeComponent; the code above reads and writes only the
        /// editors, the local-time labels and the buttons.
        /// </summary>
        private System.Windows.Forms.GroupBox panelBasicInfo;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Label labelWorkingDays;
        private System.Windows.Forms.Label labelCloseTime;
        private System.Windows.Forms.Label labelOpenTime;
        private System.Windows.Forms.CheckedListBox checkedListBoxWorkingDays;
        private System.Windows.Forms.DateTimePicker dateTimePickerOpenTime;
        private System.Windows.Forms.DateTimePicker dateTimePickerCloseTime;
        private System.Windows.Forms.Label labelTimeZone;
        private System.Windows.Forms.ComboBox comboBoxTimeZone;
        private System.Windows.Forms.Label labelHolidays;
        private System.Windows.Forms.ComboBox comboBoxHolidays;
        private System.Windows.Forms.Label labelOpenTimeLocal;
        private System.Windows.Forms.Label labelCloseTimeLocal;
    }
}
