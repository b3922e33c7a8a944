/*
 * Lists every downloader plugin and lets the user edit each one's global settings. LoadDataAsync
 * runs LoadPluginsList behind a loading dialog, which creates one settings control per plugin up
 * front, all bound to a single DownloaderPluginSettingsConfig, and stores them by plugin ID.
 * Selecting a plugin only moves its existing control into the group box, so edits survive
 * switching between plugins. Saving validates every control, then saves all of them inside a write
 * lock and a data-manager transaction; Cancel offers to save when any control reports changes.
 */
using ZaldeTia.API;
using System.ComponentModel;
using System.Text;

namespace ZaldeTia.UI.Dialog
{
    [ToolboxItem(false)]
    public class DownloaderGlobalSettingsDialog : UserControl, IScreen, ICloseableScreen
    {
        private ListBox listBoxPlugins;
        private Panel panelButtons;
        private Button buttonSave;
        private Button buttonCancel;
        private Panel panelPluginList;
        private Label labelInstalledPlugins;
        private GroupBox groupBoxPluginSettings;
        /// <summary>
        /// Filled once by LoadPluginsList; Add throws on a duplicate ID, so loading twice on the
        /// same instance fails.
        /// </summary>
        private readonly Dictionary<string, DownloaderPluginWithSettings> _pluginControls = new();
        private Panel panelEmptySettings;
        private Label labelEmptySettings;
        private IContainer? components = null;

        public UserControl UserControl => this;
        public IFormBase? BaseForm { get; set; } = null;

        public DownloaderGlobalSettingsDialog()
        {
            InitializeComponent();
            // Items are IDownloaderPlugin objects, so the list shows each one's Name property.
            listBoxPlugins.DisplayMember = nameof(IPlugin.Name);
        }

        public async Task LoadDataAsync()
        {
            BaseForm.Size = new Size(900, 500);
            // Starts empty, so when loading fails AddRange below adds nothing.
            IDownloaderPlugin[] plugins = Array.Empty<IDownloaderPlugin>();

            // The exception is captured inside the loading callback and reported only after the
            // loading dialog has finished.
            Exception? exception = null;
            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    plugins = LoadPluginsList();
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }, "Loading");

            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred during loading: " + exception.Message);
                // Execution continues after closing, adding the empty array to the list.
                CloseScreen();
            }

            listBoxPlugins.Items.AddRange(plugins);
        }

        public IDownloaderPlugin[] LoadPluginsList()
        {
            // Sorted by name so the list is alphabetical; Cast throws if a DOWNLOADER plugin is
            // not an IDownloaderPlugin.
            IDownloaderPlugin[] plugins = PluginManager.Instance.GetPlugins(PluginType.DOWNLOADER).Values
                .Cast<IDownloaderPlugin>()
                .OrderBy(p => p.Name)
                .ToArray();

            // One config object is shared by all plugin controls.
            IConfig globalSettingsConfig = new DownloaderPluginSettingsConfig();

            foreach (IDownloaderPlugin plugin in plugins)
            {
                IPluginSettingsControl settingsControl = plugin.GetPluginGlobalSettingsControl(globalSettingsConfig);
                // Docked to fill so the control takes the whole group box when it is added there.
                settingsControl.UserControl.Dock = DockStyle.Fill;

                _pluginControls.Add(plugin.Id, new DownloaderPluginWithSettings(plugin, settingsControl));
            }

            return plugins;
        }

        /// <summary>
        /// Returns true as soon as any single control reports a change.
        /// </summary>
        private bool IsDataChanged()
        {
            foreach (DownloaderPluginWithSettings plugin in _pluginControls.Values)
            {
                if (plugin.settingsControl.IsDataChanged())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// With reportSummary false, validation stops at the first invalid plugin and shows its
        /// message; with true, the names of all invalid plugins are collected and the user is asked
        /// once. Any unexpected exception always stops with an error.
        /// </summary>
        private bool ValidateData(bool reportSummary = false)
        {
            var invalidPlugins = new List<string>();

            foreach (DownloaderPluginWithSettings plugin in _pluginControls.Values)
            {
                try
                {
                    plugin.settingsControl.ValidateData();
                }
                catch (InvalidInputException e)
                {
                    if (reportSummary)
                        invalidPlugins.Add(plugin.plugin.Name);
                    else
                    {
                        ScreenUtils.ShowInvalidInputMessageBox(e.Message);
                        return false;
                    }
                }
                catch (Exception e)
                {
                    ScreenUtils.ShowErrorMessageBox("An error occurred while validating the data:" + e.Message);
                    return false;
                }
            }

            if (invalidPlugins.Count > 0)
            {
                // Example: invalid plugins "A" and "B" give the header followed by a blank line,
                // then "A" and "B" on separate lines.
                var message = new StringBuilder("Settings for following plugins are not valid:\n");
                foreach (string plugin in invalidPlugins)
                    message.Append($"\n{plugin}");
                message.Append("\n\nDo you want to correct them? Otherwise invalid settings will be reverted to previous or default values.");

                DialogResult result = MessageBox.Show(message.ToString(), "Invalid input", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                // Yes re-runs validation in stop-at-first mode, which shows the first error and
                // returns false so saving is aborted; No returns true and saving goes ahead for
                // all controls.
                if (result == DialogResult.Yes)
                    return ValidateData(false);
                else
                    return true;
            }
            else
                return true;
        }

        private async Task<bool> SaveAsync()
        {
            if (!ValidateData(true)) return false;

            Exception? exception = null;
            await LoadingDialog.ShowLoading(() =>
            {
                try
                {
                    // All controls are saved under one write lock and one transaction; an
                    // exception from any of them is captured and reported, and SaveAsync returns
                    // false.
                    Utils.ExecuteInLock(LockType.WRITE, () =>
                    {
                        IZaldeTiaApp.Instance.DataManager.ExecuteInTransaction(() =>
                        {
                            foreach (DownloaderPluginWithSettings plugin in _pluginControls.Values)
                            {
                                plugin.settingsControl.Save();
                            }
                        });
                    });
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }, "Saving");

            if (exception != null)
            {
                ScreenUtils.ShowErrorMessageBox("An error occurred during saving: " + exception.Message);
                return false;
            }
            else
                return true;
        }

        public async Task<bool> PrepareCloseAsync()
        {
            DialogResult result = IsDataChanged() ? ScreenUtils.ShowUnsavedChangesMessageBox() : DialogResult.No;

            // Unchanged data counts as No and allows closing; Yes allows closing only if saving
            // succeeded; Cancel or any other answer keeps the dialog open.
            return result switch
            {
                DialogResult.Yes => await SaveAsync(),
                DialogResult.No => true,
                DialogResult.Cancel => false,
                _ => false
            };
        }

        public void CloseScreen() => this.BaseForm.CloseForm();

        private async void buttonCancel_Click(object sender, EventArgs e)
        {
            if (await PrepareCloseAsync()) CloseScreen();
        }

        private async void buttonSave_Click(object sender, EventArgs e)
        {
            if (await SaveAsync()) CloseScreen();
        }

        private void listBoxPlugins_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem can be null when the selection is cleared; the shown control is then
            // left as it is.
            if (listBoxPlugins.SelectedItem == null) return;

            IDownloaderPlugin plugin = (IDownloaderPlugin)listBoxPlugins.SelectedItem;
            // Clearing removes the placeholder panel on the first selection and the previously
            // shown control afterwards; removed controls stay in _pluginControls undisposed, so
            // their edits are kept.
            groupBoxPluginSettings.Controls.Clear();
            groupBoxPluginSettings.Text = "Plugin " + plugin.Name + "'s settings:";

            if (_pluginControls.TryGetValue(plugin.Id, out DownloaderPluginWithSettings controlHolder))
                groupBoxPluginSettings.Controls.Add(controlHolder.settingsControl.UserControl);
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
            listBoxPlugins = new ListBox();
            panelButtons = new Panel();
            buttonSave = new Button();
            buttonCancel = new Button();
            panelPluginList = new Panel();
            labelInstalledPlugins = new Label();
            groupBoxPluginSettings = new GroupBox();
            panelEmptySettings = new Panel();
            labelEmptySettings = new Label();
            panelButtons.SuspendLayout();
            panelPluginList.SuspendLayout();
            groupBoxPluginSettings.SuspendLayout();
            panelEmptySettings.SuspendLayout();
            SuspendLayout();
            // 
            // listBoxPlugins
            // 
            listBoxPlugins.Dock = DockStyle.Fill;
            listBoxPlugins.FormattingEnabled = true;
            listBoxPlugins.ItemHeight = 15;
            listBoxPlugins.Location = new Point(0, 15);
            listBoxPlugins.Name = "listBoxPlugins";
            listBoxPlugins.Size = new Size(197, 443);
            listBoxPlugins.TabIndex = 0;
            listBoxPlugins.SelectedIndexChanged += listBoxPlugins_SelectedIndexChanged;
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(buttonSave);
            panelButtons.Controls.Add(buttonCancel);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Location = new Point(0, 458);
            panelButtons.Name = "panelButtons";
            panelButtons.Size = new Size(900, 42);
            panelButtons.TabIndex = 1;
            // 
            // buttonSave
            // 
            buttonSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonSave.Location = new Point(735, 10);
            buttonSave.Name = "buttonSave";
            buttonSave.Size = new Size(75, 23);
            buttonSave.TabIndex = 2;
            buttonSave.Text = "Save";
            buttonSave.UseVisualStyleBackColor = true;
            buttonSave.Click += buttonSave_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonCancel.Location = new Point(816, 10);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 3;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // panelPluginList
            // 
            panelPluginList.Controls.Add(listBoxPlugins);
            panelPluginList.Controls.Add(labelInstalledPlugins);
            panelPluginList.Dock = DockStyle.Left;
            panelPluginList.Location = new Point(0, 0);
            panelPluginList.Name = "panelPluginList";
            panelPluginList.Padding = new Padding(0, 0, 3, 0);
            panelPluginList.Size = new Size(200, 458);
            panelPluginList.TabIndex = 3;
            // 
            // labelInstalledPlugins
            // 
            labelInstalledPlugins.AutoSize = true;
            labelInstalledPlugins.Dock = DockStyle.Top;
            labelInstalledPlugins.Location = new Point(0, 0);
            labelInstalledPlugins.Name = "labelInstalledPlugins";
            labelInstalledPlugins.Size = new Size(96, 15);
            labelInstalledPlugins.TabIndex = 1;
            labelInstalledPlugins.Text = "Installed plugins:";
            // 
            // groupBoxPluginSettings
            // 
            groupBoxPluginSettings.Controls.Add(panelEmptySettings);
            groupBoxPluginSettings.Dock = DockStyle.Fill;
            groupBoxPluginSettings.Location = new Point(200, 0);
            groupBoxPluginSettings.Name = "groupBoxPluginSettings";
            groupBoxPluginSettings.Size = new Size(700, 458);
            groupBoxPluginSettings.TabIndex = 4;
            groupBoxPluginSettings.TabStop = false;
            groupBoxPluginSettings.Text = "Plugin settings:";
            // 
            // panelEmptySettings
            // 
            panelEmptySettings.Controls.Add(labelEmptySettings);
            panelEmptySettings.Dock = DockStyle.Fill;
            panelEmptySettings.Location = new Point(3, 19);
            panelEmptySettings.Name = "panelEmptySettings";
            panelEmptySettings.Size = new Size(694, 436);
            panelEmptySettings.TabIndex = 0;
            // 
            // labelEmptySettings
            // 
            labelEmptySettings.Dock = DockStyle.Fill;
            labelEmptySettings.Location = new Point(0, 0);
            labelEmptySettings.Name = "labelEmptySettings";
            labelEmptySettings.Size = new Size(694, 436);
            labelEmptySettings.TabIndex = 0;
            labelEmptySettings.Text = "Select plugin from list.";
            labelEmptySettings.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // DownloaderGlobalSettingsDialog
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(groupBoxPluginSettings);
            Controls.Add(panelPluginList);
            Controls.Add(panelButtons);
            Name = "DownloaderGlobalSettingsDialog";
            Size = new Size(900, 500);
            panelButtons.ResumeLayout(false);
            panelPluginList.ResumeLayout(false);
            panelPluginList.PerformLayout();
            groupBoxPluginSettings.ResumeLayout(false);
            panelEmptySettings.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Holds a plugin together with the settings control created for it, so validation errors
        /// can be reported by plugin name.
        /// </summary>
        private class DownloaderPluginWithSettings
        {
            public IDownloaderPlugin plugin;
            public IPluginSettingsControl settingsControl;

            public DownloaderPluginWithSettings(IDownloaderPlugin plugin, IPluginSettingsControl settingsControl)
            {
                this.plugin = plugin;
                this.settingsControl = settingsControl;
            }
        }
    }
}
