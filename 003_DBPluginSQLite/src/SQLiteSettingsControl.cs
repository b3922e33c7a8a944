/*
 * Edits the database path of the SQLite plugin. The control loads the configuration through
 * GetConfig, so it shows the default path when none is stored. IsDataChanged compares the text box
 * with that loaded value, ValidateData rejects a blank path, and Save trims the path and writes it
 * back as JSON under the plugin. The Browse button fills the text box from a file dialog.
 */
using Newtonsoft.Json.Linq;

using ZaldeTia.API;

namespace DBPlugin.SQLite
{
    /// <summary>
    /// Settings of the database file. Shown before login, so it never opens the database.
    /// </summary>
    public partial class SQLiteSettingsControl : UserControl, IPluginSettingsControl
    {
        private readonly IPlugin _plugin;
        private readonly IConfig _config;
        private readonly SQLiteConfig _pluginConfig;

        public SQLiteSettingsControl(SQLitePlugin plugin, IConfig config)
        {
            InitializeComponent();

            _plugin = plugin;
            _config = config;
            _pluginConfig = plugin.GetConfig(config);

            textBoxDBPath.Text = _pluginConfig.DBPath;
        }

        public UserControl UserControl => this;

        public bool IsDataChanged()
        {
            // The raw text is compared, so "a.db " against a loaded "a.db" counts as changed, even
            // though Save trims it.
            return _pluginConfig.DBPath != textBoxDBPath.Text;
        }

        public void ValidateData()
        {
            if (string.IsNullOrWhiteSpace(textBoxDBPath.Text))
                throw new InvalidInputException("Database file can not be empty");
        }

        public void Save()
        {
            // Updating _pluginConfig makes later IsDataChanged calls compare against the saved,
            // trimmed path.
            _pluginConfig.DBPath = textBoxDBPath.Text.Trim();
            _config.SavePluginConfig(_plugin, JObject.FromObject(_pluginConfig));
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            // A new file may be chosen: the plugin creates it at the next login.
            using SaveFileDialog dialog = new() { FileName = textBoxDBPath.Text, OverwritePrompt = false, Filter = "SQLite database|*.sqlite;*.db|All files|*.*" };
            if (dialog.ShowDialog(this) == DialogResult.OK)
                textBoxDBPath.Text = dialog.FileName;
        }
    }
}
