/*
 * Provides a screen for viewing, editing and saving one downloader task. A constructor decides
 * whether the task is already in memory or must be fetched by id. LoadDataAsync then fetches it
 * under a read lock if needed and calls FillGui to populate the controls. Picking a downloader in
 * the combo box swaps in that plugin's settings control, which is tracked in _selectedPlugin.
 * SaveAsync validates the input, writes the edited entity under a write lock, sends a change
 * notification and starts the downloader, while the cancel path asks about unsaved changes before
 * CloseScreen returns to PreviousScreen.
 */
using System.ComponentModel;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.Data;
using ZaldeTia.Data.EditableEntity;
using ZaldeTia.UI.Dialog;


namespace ZaldeTia.UI.Screen
{
    [ToolboxItem(false)]
    public class DownloaderTaskDetailScreen : UserControl, IEntityScreen<DownloaderTaskEntity>, ICloseableScreen
    {
        private IScreen? _previousScreen;
        /// <summary>
        /// False means only the id (and entity id and type) are known, so LoadDataAsync must fetch
        /// the full row before FillGui runs.
        /// </summary>
        private bool _isEntityLoaded = false;
        private DownloaderTaskEntity? _displayedEntity;
        /// <summary>
        /// Holds the plugin whose settings control is shown, that control, and the config JSON it
        /// reports back through the callback; Json stays "{}" until a callback sets it.
        /// </summary>
        private readonly DownloaderPluginSettings _selectedPlugin = new();

        private IContainer? components = null;
        private GroupBox panelBasicInfo;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelPriority;
        private Label labelEnabled;
        private Label labelName;
        private TextBox textBoxName;
        private Panel panelButtons;
        private Button buttonSave;
        private Button buttonCancel;
        private CheckBox checkBoxEnabled;
        private NumericUpDown numericUpDownPriority;
        private Label labelDownloader;
        private ComboBox comboBoxDownloader;
        private Label labelInterval;
        private MaskedTextBox maskedTextBoxInterval;
        private Label labelResolution;
        private ComboBox comboBoxResolution;
        private GroupBox groupBoxPluginSettings;

        public UserControl UserControl => this;
        public IScreen? PreviousScreen
        {
            get => _previousScreen;
            set => _previousScreen = value;
        }
        public DownloaderTaskEntity? DisplayedEntity => _displayedEntity;
        /// <summary>
        /// Must be set before LoadDataAsync, FillGui or CloseScreen run, because each of them
        /// dereferences it with the null-forgiving operator.
        /// </summary>
        public IFormBase? BaseForm { get; set; } = null;

        /// <summary>
        /// Builds the controls but leaves no entity; the other constructors chain here and then
        /// supply one.
        /// </summary>
        public DownloaderTaskDetailScreen()
        {
            InitializeComponent();
            _displayedEntity = null;
        }

        /// <summary>
        /// The entity is already complete, so LoadDataAsync skips the database query and goes
        /// straight to FillGui.
        /// </summary>
        public DownloaderTaskDetailScreen(DownloaderTaskEntity entity, IScreen? previousScreen = null) : this()
        {
            _previousScreen = previousScreen;
            _displayedEntity = entity;
            _isEntityLoaded = true;
        }

        /// <summary>
        /// Builds a placeholder entity carrying only the ids and type; with needLoad true,
        /// LoadDataAsync replaces it with the stored row found by id, and with false the
        /// placeholder itself is edited.
        /// </summary>
        public DownloaderTaskDetailScreen(long id, long entityId, EntityType entityType, bool needLoad = true, IScreen? previousScreen = null) : this()
        {
            _previousScreen = previousScreen;
            _displayedEntity = DownloaderTaskEntity.Create(id).AsEditable().SetEntityId(entityId).SetEntityType(entityType);
            _isEntityLoaded = !needLoad;
        }

        /// <summary>
        /// Any exception is captured inside the loading callback and handled only after the dialog
        /// returns, so the error box appears outside the loading dialog and the screen then closes
        /// back to PreviousScreen.
        /// </summary>
        public async Task LoadDataAsync()
        {
            // Set window title
            BaseForm!.ScreenTitle = "Downloader task";

            Exception? exception = null;

            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    Utils.ExecuteInLock(LockType.READ, () =>
                    {
                        IDataManager dataMgr = IZaldeTiaApp.Instance.DataManager;

                        // Load entity info
                        if (!_isEntityLoaded)
                        {
                            // Only the first matching row is used; an empty result throws, which
                            // ends in the error message and CloseScreen.
                            IList<DownloaderTaskEntity> taskList = dataMgr.GetDownloaderTaskList(new DownloaderTaskEntity.Filters { Id = _displayedEntity!.Id }, DownloaderTaskEntity.OrderBy.NAME, EntityOrder.ASC, -1);
                            if (taskList.Count == 0)
                                throw new InvalidOperationException($"Downloader task with id {_displayedEntity!.Id} was not found in database.");

                            _displayedEntity = taskList[0];
                            _isEntityLoaded = true;
                        }
                    });
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }, "Loading the task");

            // Handle error
            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred while loading the data: " + exception.Message);
                CloseScreen();
            }
            else
            {
                FillGui();
            }
        }

        /// <summary>
        /// Appends combo box items rather than replacing them, so it relies on running once per
        /// loaded screen.
        /// </summary>
        private void FillGui()
        {
            BaseForm!.ScreenTitle = "Downloader task - " + ((_displayedEntity!.Name != "") ? _displayedEntity.Name : "new");

            // resolution combo box
            foreach (DownloadResolution value in Enum.GetValues(typeof(DownloadResolution)))
            {
                // SaveAsync and FillGui convert between combo index and enum by casting, which
                // matches only while the enum values run 0, 1, 2… in the order Enum.GetValues
                // returns them.
                comboBoxResolution.Items.Add(EnumUtils.GetDisplayName(value));
            }

            // downloader combo box
            comboBoxDownloader.DisplayMember = "Name";
            var loadedPlugins = PluginManager.Instance.GetPlugins(PluginType.DOWNLOADER).Values.Cast<IPlugin>();

            // Only plugins that list the task's entity type are offered, sorted by name, so the
            // list index differs from the plugin manager's order.
            List<IDownloaderPlugin> plugins = loadedPlugins.Where((plugin) => ((IDownloaderPlugin)plugin).SupportedEntityTypes.Contains(_displayedEntity!.EntityType)).OrderBy(a => a.Name).Cast<IDownloaderPlugin>().ToList();
            comboBoxDownloader.Items.AddRange(plugins.ToArray());
            
            // -1 when the saved plugin is not among the offered ones; then no settings control is
            // shown and the combo box stays unselected, so ValidateData will demand a choice.
            int selectedPluginIndex = plugins.FindIndex(plugin => plugin.Id == _displayedEntity!.PluginId);
            if (selectedPluginIndex != -1)
                ShowDownloaderSettings(plugins[selectedPluginIndex]);

            // data filling
            textBoxName.Text = _displayedEntity!.Name;
            numericUpDownPriority.Value = _displayedEntity.Priority;
            checkBoxEnabled.Checked = _displayedEntity.Enabled;
            maskedTextBoxInterval.Text = _displayedEntity.Interval.ToString(Utils.DownloaderTimespanFormat);
            comboBoxResolution.SelectedIndex = (int)_displayedEntity.Resolution;
            comboBoxDownloader.SelectedIndex = selectedPluginIndex;
        }

        /// <summary>
        /// The interval is compared as text formatted with the same format FillGui used, so an
        /// untouched field never counts as a change; the plugin control is asked separately about
        /// its own fields.
        /// </summary>
        private bool IsDataChanged()
        {
            return (_displayedEntity!.Name != textBoxName.Text ||
                    checkBoxEnabled.Checked != _displayedEntity.Enabled ||
                    numericUpDownPriority.Value != _displayedEntity.Priority ||
                    maskedTextBoxInterval.Text != _displayedEntity.Interval.ToString(Utils.DownloaderTimespanFormat) ||
                    comboBoxResolution.SelectedIndex != (int)_displayedEntity.Resolution ||
                    (comboBoxDownloader.SelectedItem as IPlugin)?.Id != _displayedEntity.PluginId ||
                    _selectedPlugin.Control?.IsDataChanged() == true);
        }

        /// <summary>
        /// Checks run in order and stop at the first failure with a message; a plugin control
        /// signals bad input by throwing, where InvalidInputException is treated as user error and
        /// anything else as an unexpected error.
        /// </summary>
        private bool ValidateData()
        {
            if (textBoxName.Text.Trim().Length == 0)
            {
                ScreenUtils.ShowInvalidInputMessageBox("Task's name can not be empty!");
                return false;
            }

            if (!TimeSpan.TryParseExact(maskedTextBoxInterval.Text, Utils.DownloaderTimespanFormat, null, out TimeSpan parsedTime))
            {
                ScreenUtils.ShowInvalidInputMessageBox("Entered interval is not a valid timestamp");
                return false;
            }

            if (comboBoxResolution.SelectedIndex == -1)
            {
                ScreenUtils.ShowInvalidInputMessageBox("Task's resolution has to be selected.");
                return false;
            }

            if (comboBoxDownloader.SelectedIndex == -1)
            {
                ScreenUtils.ShowInvalidInputMessageBox("Downloader has to be selected.");
                return false;
            }

            try
            {
                _selectedPlugin.Control?.ValidateData();
            }
            catch (InvalidInputException ex)
            {
                ScreenUtils.ShowInvalidInputMessageBox(ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred while validating the data: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validation comes before the change check, so even unchanged invalid input blocks a save;
        /// unchanged valid input returns true without writing, letting callers close the screen.
        /// </summary>
        private async Task<bool> SaveAsync()
        {
            if (!ValidateData())
                return false;

            if (!IsDataChanged())
                return true;

            // Called before the entity is built so that any JSON the control reports through the
            // config callback is already in _selectedPlugin.Json when SetPluginConfig reads it.
            _selectedPlugin.Control?.Save();

            // ParseExact cannot fail here because ValidateData parsed the same text; LastRun is
            // reset to DateTime.MinValue on every save.
            var editableTask = _displayedEntity!.AsEditable()
                .SetName(textBoxName.Text)
                .SetEnabled(checkBoxEnabled.Checked)
                .SetPriority((int)numericUpDownPriority.Value)
                .SetInterval(TimeSpan.ParseExact(maskedTextBoxInterval.Text, Utils.DownloaderTimespanFormat, null))
                .SetResolution((DownloadResolution)comboBoxResolution.SelectedIndex)
                .SetPluginId(((IPlugin)comboBoxDownloader.SelectedItem!).Id)
                .SetPluginConfig(_selectedPlugin.Json)
                .SetLastRun(DateTime.MinValue);

            // Read before Save, so the notification reports ADDITION or MODIFICATION from the state
            // before saving.
            var isNew = editableTask.IsNew;

            Exception? exception = null;

            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    // Saving and notifying share one write lock, so listeners are told of the
                    // change before other lock holders can proceed.
                    Utils.ExecuteInLock(LockType.WRITE, () =>
                    {
                        editableTask.Save(IZaldeTiaApp.Instance.DataManager);
                        this.NotifyDataChange(editableTask.BaseEntity, isNew ? DataChangeType.ADDITION : DataChangeType.MODIFICATION);
                    });
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }, "Saving");

            // Handle error
            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred while saving the data: " + exception.Message);
                return false;
            }

            // Reached only after a successful write; a failed save returns false and leaves the
            // screen open.
            AsyncDataDownloader.Instance.Start();

            return true;
        }

        /// <summary>
        /// With no changes the result is treated as No and closing proceeds; Yes closes only if
        /// SaveAsync succeeds, and any other answer keeps the screen open.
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
            // askForClose: false bypasses the close checks, so callers must already have handled unsaved
            // changes.
            BaseForm!.SwitchScreen(PreviousScreen!, disposePrevious: true, askForClose: false);
        }

        /// <summary>
        /// Also fires when code sets SelectedIndex or SelectedItem, so ShowDownloaderSettings
        /// guards against rebuilding the same control.
        /// </summary>
        private void comboBoxDownloader_SelectedIndexChanged(object? sender, EventArgs e)
        {
            ShowDownloaderSettings((IDownloaderPlugin)comboBoxDownloader.SelectedItem!);
        }

        private async void buttonSave_Click(object? sender, EventArgs e)
        {
            if (await SaveAsync())
                CloseScreen();
        }

        private async void buttonCancel_Click(object? sender, EventArgs e)
        {
            if (await PrepareCloseAsync())
                CloseScreen();
        }

        /// <summary>
        /// The early return compares the stored plugin with the combo box's SelectedItem, not with
        /// the argument. When the user declines a switch, restoring SelectedItem raises
        /// SelectedIndexChanged again, and that nested call returns at this check.
        /// </summary>
        private void ShowDownloaderSettings(IDownloaderPlugin? plugin)
        {
            if (plugin == null || _selectedPlugin.Plugin == comboBoxDownloader.SelectedItem)
                return;

            if (_selectedPlugin.Plugin != null && _selectedPlugin.Control?.IsDataChanged() == true)
            {
                DialogResult result = MessageBox.Show("Do you really want to change the downloader? All current changes will be lost.", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result != DialogResult.Yes)
                {
                    comboBoxDownloader.SelectedItem = _selectedPlugin.Plugin;
                    return;
                }
            }

            // A new config is built per control, and its callback writes the plugin's JSON into
            // _selectedPlugin.Json.
            IConfig config = new DownloaderTaskConfig(_displayedEntity!, (string result) => _selectedPlugin.Json = result);
            IConfig settingsConfig = new DownloaderPluginSettingsConfig();

            IPluginSettingsControl control;
            try
            {
                // If creating the control throws, _selectedPlugin keeps the previous plugin and
                // control while the combo box shows the new choice.
                control = plugin.GetDownloadTaskSettingsControl(config, settingsConfig, _displayedEntity!.EntityType);
            }
            catch (Exception ex)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred: " + ex.Message);
                return;
            }

            _selectedPlugin.Plugin = plugin;
            _selectedPlugin.Control = control;

            _selectedPlugin.Control.UserControl.Dock = DockStyle.Fill;
            // Clearing first keeps exactly one settings control in the group box.
            groupBoxPluginSettings.Controls.Clear();
            groupBoxPluginSettings.Controls.Add(_selectedPlugin.Control.UserControl);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out six rows of label and editor in the table, with the plugin group filling the
        /// space between the basic info and the button panel; the interval mask uses 9 for an
        /// optional digit, 0 for a required digit and a literal comma.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelBasicInfo = new GroupBox();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.labelPriority = new Label();
            this.labelEnabled = new Label();
            this.labelName = new Label();
            this.textBoxName = new TextBox();
            this.checkBoxEnabled = new CheckBox();
            this.numericUpDownPriority = new NumericUpDown();
            this.labelDownloader = new Label();
            this.comboBoxDownloader = new ComboBox();
            this.labelInterval = new Label();
            this.maskedTextBoxInterval = new MaskedTextBox();
            this.labelResolution = new Label();
            this.comboBoxResolution = new ComboBox();
            this.panelButtons = new Panel();
            this.buttonSave = new Button();
            this.buttonCancel = new Button();
            this.groupBoxPluginSettings = new GroupBox();
            this.panelBasicInfo.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)this.numericUpDownPriority).BeginInit();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBasicInfo
            // 
            this.panelBasicInfo.AutoSize = true;
            this.panelBasicInfo.Controls.Add(this.tableLayoutPanel1);
            this.panelBasicInfo.Dock = DockStyle.Top;
            this.panelBasicInfo.Location = new Point(0, 0);
            this.panelBasicInfo.Name = "panelBasicInfo";
            this.panelBasicInfo.Size = new Size(545, 187);
            this.panelBasicInfo.TabIndex = 3;
            this.panelBasicInfo.TabStop = false;
            this.panelBasicInfo.Text = "Tasks's basic information";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelPriority, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelEnabled, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelName, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxName, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxEnabled, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.numericUpDownPriority, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelDownloader, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxDownloader, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.labelInterval, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.maskedTextBoxInterval, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelResolution, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxResolution, 1, 4);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(3, 19);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(539, 165);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // labelPriority
            // 
            this.labelPriority.AutoSize = true;
            this.labelPriority.Dock = DockStyle.Fill;
            this.labelPriority.Location = new Point(3, 49);
            this.labelPriority.Name = "labelPriority";
            this.labelPriority.Size = new Size(74, 29);
            this.labelPriority.TabIndex = 5;
            this.labelPriority.Text = "Priority:";
            this.labelPriority.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelEnabled
            // 
            this.labelEnabled.AutoSize = true;
            this.labelEnabled.Dock = DockStyle.Fill;
            this.labelEnabled.Location = new Point(3, 29);
            this.labelEnabled.Name = "labelEnabled";
            this.labelEnabled.Size = new Size(74, 20);
            this.labelEnabled.TabIndex = 4;
            this.labelEnabled.Text = "Is enabled:";
            this.labelEnabled.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Dock = DockStyle.Fill;
            this.labelName.Location = new Point(3, 0);
            this.labelName.Name = "labelName";
            this.labelName.Size = new Size(74, 29);
            this.labelName.TabIndex = 2;
            this.labelName.Text = "Name:";
            this.labelName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxName
            // 
            this.textBoxName.Dock = DockStyle.Fill;
            this.textBoxName.Location = new Point(83, 3);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new Size(150, 23);
            this.textBoxName.TabIndex = 3;
            // 
            // checkBoxEnabled
            // 
            this.checkBoxEnabled.AutoSize = true;
            this.checkBoxEnabled.Location = new Point(83, 32);
            this.checkBoxEnabled.Name = "checkBoxEnabled";
            this.checkBoxEnabled.Size = new Size(15, 14);
            this.checkBoxEnabled.TabIndex = 10;
            this.checkBoxEnabled.UseVisualStyleBackColor = true;
            // 
            // numericUpDownPriority
            // 
            this.numericUpDownPriority.Dock = DockStyle.Fill;
            this.numericUpDownPriority.Location = new Point(83, 52);
            this.numericUpDownPriority.Name = "numericUpDownPriority";
            this.numericUpDownPriority.Size = new Size(150, 23);
            this.numericUpDownPriority.TabIndex = 11;
            // 
            // labelDownloader
            // 
            this.labelDownloader.AutoSize = true;
            this.labelDownloader.Dock = DockStyle.Fill;
            this.labelDownloader.Location = new Point(3, 136);
            this.labelDownloader.Name = "labelDownloader";
            this.labelDownloader.Size = new Size(74, 29);
            this.labelDownloader.TabIndex = 12;
            this.labelDownloader.Text = "Downloader:";
            this.labelDownloader.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // comboBoxDownloader
            // 
            this.comboBoxDownloader.Dock = DockStyle.Fill;
            this.comboBoxDownloader.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxDownloader.FormattingEnabled = true;
            this.comboBoxDownloader.Location = new Point(83, 139);
            this.comboBoxDownloader.Name = "comboBoxDownloader";
            this.comboBoxDownloader.Size = new Size(150, 23);
            this.comboBoxDownloader.TabIndex = 13;
            this.comboBoxDownloader.SelectedIndexChanged += new EventHandler(this.comboBoxDownloader_SelectedIndexChanged);
            // 
            // labelInterval
            // 
            this.labelInterval.AutoSize = true;
            this.labelInterval.Dock = DockStyle.Fill;
            this.labelInterval.Location = new Point(3, 78);
            this.labelInterval.Name = "labelInterval";
            this.labelInterval.Size = new Size(74, 29);
            this.labelInterval.TabIndex = 14;
            this.labelInterval.Text = "Run interval:";
            this.labelInterval.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // maskedTextBoxInterval
            // 
            this.maskedTextBoxInterval.Dock = DockStyle.Fill;
            this.maskedTextBoxInterval.Location = new Point(83, 81);
            this.maskedTextBoxInterval.Mask = "90\\, 00:00";
            this.maskedTextBoxInterval.Name = "maskedTextBoxInterval";
            this.maskedTextBoxInterval.Size = new Size(150, 23);
            this.maskedTextBoxInterval.TabIndex = 15;
            this.maskedTextBoxInterval.Text = "000100";
            // 
            // labelResolution
            // 
            this.labelResolution.AutoSize = true;
            this.labelResolution.Dock = DockStyle.Fill;
            this.labelResolution.Location = new Point(3, 107);
            this.labelResolution.Name = "labelResolution";
            this.labelResolution.Size = new Size(74, 29);
            this.labelResolution.TabIndex = 16;
            this.labelResolution.Text = "Resolution:";
            this.labelResolution.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // comboBoxResolution
            // 
            this.comboBoxResolution.Dock = DockStyle.Fill;
            this.comboBoxResolution.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxResolution.FormattingEnabled = true;
            this.comboBoxResolution.Location = new Point(83, 110);
            this.comboBoxResolution.Name = "comboBoxResolution";
            this.comboBoxResolution.Size = new Size(150, 23);
            this.comboBoxResolution.TabIndex = 17;
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.buttonSave);
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Dock = DockStyle.Bottom;
            this.panelButtons.Location = new Point(0, 329);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new Size(545, 42);
            this.panelButtons.TabIndex = 4;
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonSave.Location = new Point(380, 10);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new Size(75, 23);
            this.buttonSave.TabIndex = 0;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new EventHandler(this.buttonSave_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonCancel.Location = new Point(461, 10);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // groupBoxPluginSettings
            // 
            this.groupBoxPluginSettings.Dock = DockStyle.Fill;
            this.groupBoxPluginSettings.Location = new Point(0, 187);
            this.groupBoxPluginSettings.Name = "groupBoxPluginSettings";
            this.groupBoxPluginSettings.Size = new Size(545, 142);
            this.groupBoxPluginSettings.TabIndex = 5;
            this.groupBoxPluginSettings.TabStop = false;
            this.groupBoxPluginSettings.Text = "Downloader's settings";
            // 
            // DownloaderTaskDetailScreen
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxPluginSettings);
            this.Controls.Add(this.panelBasicInfo);
            this.Controls.Add(this.panelButtons);
            this.Name = "DownloaderTaskDetailScreen";
            this.Size = new Size(545, 371);
            this.panelBasicInfo.ResumeLayout(false);
            this.panelBasicInfo.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)this.numericUpDownPriority).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Mutable holder shared between ShowDownloaderSettings, IsDataChanged, ValidateData,
        /// SaveAsync and the config callback.
        /// </summary>
        private class DownloaderPluginSettings
        {
            public IPluginSettingsControl? Control = null;
            public IDownloaderPlugin? Plugin = null;
            public string Json = "{}";
        }
    }
}
