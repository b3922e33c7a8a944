/*
 * Lets the user choose which database plugin the application uses and edit that plugin's own
 * settings. LoadDataAsync builds a map of database plugins keyed by ID, fills the combo box from
 * it, preselects the ID stored in the application configuration, and hosts the chosen plugin's
 * settings control in the group box. Choosing another type swaps the hosted control, asking first
 * when the old one has unsaved edits. Save validates, writes the selected ID into the
 * configuration, lets the plugin control save, then persists the configuration.
 */
using ZaldeTia.API;
using System.ComponentModel;

namespace ZaldeTia.UI.Dialog
{
    [ToolboxItem(false)]
    public class DatabaseSettingsDialog : UserControl, IScreen, ICloseableScreen
    {
        private Button buttonSave;
        private Button buttonCancel;
        private Panel panelButtons;

        public UserControl UserControl => this;
        public IFormBase? BaseForm { get; set; } = null;

        /// <summary>
        /// Keyed by plugin ID; the combo box holds these same DatabaseType instances, so a lookup
        /// here can be assigned straight to SelectedItem.
        /// </summary>
        private readonly Dictionary<string, DatabaseType> _databasePlugins = new();
        /// <summary>
        /// Settings control currently shown in the group box; null until a type has been selected.
        /// </summary>
        private IPluginSettingsControl? _pluginSettings = null;

        private TableLayoutPanel panelSettings;
        private Label labelDatabaseType;
        private ComboBox comboBoxDatabaseType;
        /// <summary>
        /// ID of the plugin whose control is shown; used to restore the combo box when a switch is
        /// declined and to skip reloading on re-selection.
        /// </summary>
        private string? _selectedPluginID = null;
        private GroupBox panelPluginSettings;
        private IContainer? components = null;

        public DatabaseSettingsDialog()
        {
            InitializeComponent();
        }

        public Task LoadDataAsync()
        {
            // BaseForm must be assigned before this runs, as it is dereferenced directly.
            BaseForm.Size = new Size(450, 550);

            LoadDatabaseTypes();
            FillDatabaseTypesComboBox();

            // Filling the combo box may already raise SelectedIndexChanged; this call also handles
            // the case of no preselection, clearing the group box caption.
            ShowSelectedPluginSettingsControl();
            return Task.CompletedTask;
        }

        private void LoadDatabaseTypes()
        {
            // Cleared first so that a repeated load does not hit duplicate keys in Add.
            _databasePlugins.Clear();
            IReadOnlyDictionary<string, IPlugin> databasePlugins = PluginManager.Instance.GetPlugins(PluginType.DATABASE);
            foreach(var entry in databasePlugins)
            {
                _databasePlugins.Add(entry.Key, new DatabaseType(entry.Key, entry.Value));
            }
        }

        private void FillDatabaseTypesComboBox()
        {
            comboBoxDatabaseType.Items.Clear();

            foreach (var dbType in _databasePlugins.Values)
            {
                comboBoxDatabaseType.Items.Add(dbType);
            }

            string selectedDatabase = IZaldeTiaApp.Instance.Configuration.Data.SelectedDatabase;
            // The stored ID is only preselected if a matching plugin is installed; otherwise
            // nothing is selected and Save will demand a choice.
            if (_databasePlugins.ContainsKey(selectedDatabase))
            {
                comboBoxDatabaseType.SelectedItem = _databasePlugins.GetValueOrDefault(selectedDatabase);
            }
        }

        /// <summary>
        /// If the current control has unsaved edits and the user answers No, the combo box is reset
        /// to the previous plugin and the old control stays.
        /// </summary>
        private void ShowSelectedPluginSettingsControl()
        {
            if (_pluginSettings != null)
            {
                if (_pluginSettings.IsDataChanged())
                {
                    DialogResult res = MessageBox.Show("Any unsaved changes to database settings will be lost. Do you want to proceed?", "Unsaved changes", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (res != DialogResult.Yes)
                    {
                        // Resetting the selection raises SelectedIndexChanged again, but the
                        // handler returns early because the ID equals _selectedPluginID.
                        comboBoxDatabaseType.SelectedItem = _databasePlugins.GetValueOrDefault(_selectedPluginID);
                        return;
                    }
                }

                panelPluginSettings.Controls.Clear();
                // A new control is created on every switch, so the removed one is disposed.
                _pluginSettings.UserControl.Dispose();
            }

            if (comboBoxDatabaseType.SelectedItem != null)
            {
                DatabaseType type = (DatabaseType)comboBoxDatabaseType.SelectedItem;
                // Assumes every DATABASE plugin implements IDatabasePlugin; any other type throws
                // InvalidCastException here.
                IDatabasePlugin plugin = (IDatabasePlugin)type.Plugin;

                _selectedPluginID = plugin.Id;

                // The control is bound to the shared configuration, so its Save writes into the
                // data that SaveConfig later persists.
                _pluginSettings = plugin.GetPluginSettingsControl(IZaldeTiaApp.Instance.Configuration);
                UserControl settingsControl = _pluginSettings.UserControl;
                settingsControl.Dock = DockStyle.Fill;

                panelPluginSettings.Controls.Add(settingsControl);

                panelPluginSettings.Text = plugin.Name + " Settings";
            }
            else
            {
                panelPluginSettings.Text = "";
            }
        }

        private bool IsDataChanged()
        {
            ApplicationConfigNode cfg = IZaldeTiaApp.Instance.Configuration.Data;
            // Example: configured ID "A" with "B" selected reports a change even if the plugin
            // control has no edits.
            return ((DatabaseType)comboBoxDatabaseType.SelectedItem)?.ID != cfg.SelectedDatabase || _pluginSettings?.IsDataChanged() == true;
        }

        private bool ValidateData()
        {
            // A selection is required first; plugin validation errors of type
            // InvalidInputException are shown as input errors, any other exception as a general
            // error, and both return false.
            if(comboBoxDatabaseType.SelectedItem == null)
            {
                ScreenUtils.ShowInvalidInputMessageBox("Database type must be selected.");
                return false;
            }

            try
            {
                _pluginSettings?.ValidateData();
            }
            catch(InvalidInputException e)
            {
                ScreenUtils.ShowInvalidInputMessageBox(e.Message);
                return false;
            }
            catch (Exception e)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred while validating the data:" + e.Message);
                return false;
            }

            return true;
        }

        private bool Save()
        {
            if (!ValidateData()) { return false; }

            LocalConfig cfgHolder = IZaldeTiaApp.Instance.Configuration;
            ApplicationConfigNode cfg = cfgHolder.Data;

            // Order matters: the ID and the plugin's settings are both written into the
            // configuration before SaveConfig persists it.
            cfg.SelectedDatabase = ((DatabaseType)comboBoxDatabaseType.SelectedItem).ID;
            
            _pluginSettings?.Save();
            cfgHolder.SaveConfig();

            return true;
        }

        public Task<bool> PrepareCloseAsync()
        {
            // Unchanged data counts as No and closes without a prompt; Yes closes only if Save
            // succeeds, Cancel or any other answer keeps the dialog open.
            DialogResult result = IsDataChanged() ? ScreenUtils.ShowUnsavedChangesMessageBox() : DialogResult.No;

            bool close = result switch
            {
                DialogResult.Yes => Save(),
                DialogResult.No => true,
                DialogResult.Cancel => false,
                _ => false
            };

            return Task.FromResult(close);
        }

        public void CloseScreen() => BaseForm.CloseForm();

        private void buttonSave_Click(object sender, EventArgs e)
        {
            if(Save())
            {
                CloseScreen();
            }
        }

        private async void buttonCancel_Click(object sender, EventArgs e)
        {
            if(await PrepareCloseAsync())
            {
                CloseScreen();
            }
        }

        private void comboBoxDatabaseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips reloading when the same plugin is selected again, as after the reset in
            // ShowSelectedPluginSettingsControl.
            if(_selectedPluginID == ((DatabaseType)comboBoxDatabaseType.SelectedItem).ID) { return; }

            ShowSelectedPluginSettingsControl();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            buttonSave = new Button();
            buttonCancel = new Button();
            panelButtons = new Panel();
            panelSettings = new TableLayoutPanel();
            labelDatabaseType = new Label();
            comboBoxDatabaseType = new ComboBox();
            panelPluginSettings = new GroupBox();
            panelButtons.SuspendLayout();
            panelSettings.SuspendLayout();
            SuspendLayout();
            // 
            // buttonSave
            // 
            buttonSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonSave.Location = new Point(291, 5);
            buttonSave.Name = "buttonSave";
            buttonSave.Size = new Size(75, 23);
            buttonSave.TabIndex = 0;
            buttonSave.Text = "Save";
            buttonSave.UseVisualStyleBackColor = true;
            buttonSave.Click += buttonSave_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Location = new Point(372, 5);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 1;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(buttonCancel);
            panelButtons.Controls.Add(buttonSave);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Location = new Point(0, 519);
            panelButtons.Name = "panelButtons";
            panelButtons.Size = new Size(450, 31);
            panelButtons.TabIndex = 2;
            // 
            // panelSettings
            // 
            panelSettings.ColumnCount = 2;
            panelSettings.ColumnStyles.Add(new ColumnStyle());
            panelSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            panelSettings.Controls.Add(labelDatabaseType, 0, 0);
            panelSettings.Controls.Add(comboBoxDatabaseType, 1, 0);
            panelSettings.Dock = DockStyle.Top;
            panelSettings.Location = new Point(0, 0);
            panelSettings.Name = "panelSettings";
            panelSettings.RowCount = 2;
            panelSettings.RowStyles.Add(new RowStyle());
            panelSettings.RowStyles.Add(new RowStyle());
            panelSettings.Size = new Size(450, 47);
            panelSettings.TabIndex = 0;
            // 
            // labelDatabaseType
            // 
            labelDatabaseType.AutoSize = true;
            labelDatabaseType.Dock = DockStyle.Fill;
            labelDatabaseType.Location = new Point(3, 0);
            labelDatabaseType.Name = "labelDatabaseType";
            labelDatabaseType.Size = new Size(84, 29);
            labelDatabaseType.TabIndex = 0;
            labelDatabaseType.Text = "Database type:";
            labelDatabaseType.TextAlign = ContentAlignment.MiddleRight;
            // 
            // comboBoxDatabaseType
            // 
            comboBoxDatabaseType.Dock = DockStyle.Fill;
            comboBoxDatabaseType.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxDatabaseType.FormattingEnabled = true;
            comboBoxDatabaseType.Location = new Point(93, 3);
            comboBoxDatabaseType.Name = "comboBoxDatabaseType";
            comboBoxDatabaseType.Size = new Size(354, 23);
            comboBoxDatabaseType.TabIndex = 1;
            comboBoxDatabaseType.SelectedIndexChanged += comboBoxDatabaseType_SelectedIndexChanged;
            // 
            // panelPluginSettings
            // 
            panelPluginSettings.Dock = DockStyle.Fill;
            panelPluginSettings.Location = new Point(0, 47);
            panelPluginSettings.Name = "panelPluginSettings";
            panelPluginSettings.Size = new Size(450, 472);
            panelPluginSettings.TabIndex = 1;
            panelPluginSettings.TabStop = false;
            // 
            // DatabaseSettingsDialog
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panelPluginSettings);
            Controls.Add(panelSettings);
            Controls.Add(panelButtons);
            Name = "DatabaseSettingsDialog";
            Size = new Size(450, 550);
            panelButtons.ResumeLayout(false);
            panelSettings.ResumeLayout(false);
            panelSettings.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// Pairs a plugin ID with its plugin; ToString supplies the plugin name that the combo box
        /// displays.
        /// </summary>
        private class DatabaseType
        {
            public string ID;
            public IPlugin Plugin;

            public DatabaseType(string id, IPlugin plugin)
            {
                ID = id;
                Plugin = plugin;
            }

            public override string? ToString()
            {
                return Plugin.Name;
            }
        }
    }
}
