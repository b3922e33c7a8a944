/*
 * Plugin-wide settings panel for the API key and reference currency symbol, read from and written
 * back to the plugin's stored config. The loaded config object is kept and changed in place by
 * Save, so after saving, IsDataChanged compares against the trimmed values just stored.
 */
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using System.Diagnostics;

namespace Downloader.StockDataOrg
{
    public partial class GlobalSettingsControl : UserControl, IPluginSettingsControl
    {
        private readonly IPlugin _plugin;
        private readonly IConfig _config;
        private StockDataConfig _pluginConfig;

        /// <summary>
        /// Only runs the designer setup; the plugin constructor chains here and then fills the
        /// fields.
        /// </summary>
        public GlobalSettingsControl()
        {
            InitializeComponent();

            _plugin = null!;
            _config = null!;
            _pluginConfig = null!;
        }

        public GlobalSettingsControl(IPlugin plugin, IConfig config) : this()
        {
            _plugin = plugin;
            _config = config;

            JObject? pluginConfig = config.GetPluginConfig(plugin);
            // With no stored config, a default StockDataConfig is used so the text boxes and later
            // comparisons have an object to work on.
            _pluginConfig = pluginConfig?.ToObject<StockDataConfig>() ?? new StockDataConfig();

            textBoxApiKey.Text = _pluginConfig.ApiKey;
            textBoxReferenceCurrency.Text = _pluginConfig.ReferenceCurrencySymbol;
        }

        public UserControl UserControl => this;

        public bool IsDataChanged()
        {
            return _pluginConfig.ApiKey != textBoxApiKey.Text || _pluginConfig.ReferenceCurrencySymbol != textBoxReferenceCurrency.Text;
        }

        public void ValidateData()
        {
            // Checks run in order, so when both fields are blank only the API key error is
            // reported.
            if (!IsApiKeyValueValid())
            {
                throw new InvalidInputException("API key can not be empty");
            }

            if (!IsReferenceCurrencySymbolValueValid())
            {
                throw new InvalidInputException("Reference currency's symbol can not be empty");
            }
        }

        private bool IsApiKeyValueValid() => !string.IsNullOrWhiteSpace(textBoxApiKey.Text);
        private bool IsReferenceCurrencySymbolValueValid() => !string.IsNullOrWhiteSpace(textBoxReferenceCurrency.Text);

        public void Save()
        {
            // Whitespace-only input is stored as an empty string rather than as the spaces
            // themselves. ValidateData rejects such input when it is called before Save.
            _pluginConfig.ApiKey = IsApiKeyValueValid() ? textBoxApiKey.Text.Trim() : String.Empty;
            _pluginConfig.ReferenceCurrencySymbol = IsReferenceCurrencySymbolValueValid() ? textBoxReferenceCurrency.Text.Trim() : String.Empty;

            _config.SavePluginConfig(_plugin, JObject.FromObject(_pluginConfig));
        }

        private void linkLabelApiKey_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // UseShellExecute makes the address open in the default browser instead of being
            // started as an executable.
            Process.Start(new ProcessStartInfo("https://www.stockdata.org/register") { UseShellExecute = true });
        }
    }
}
