/*
 * Per-task settings panel that loads a symbol from the task's config, lets the user look it up
 * through the provider's search, and writes it back. The public constructor parses both the task
 * config and the plugin-wide config. The plugin-wide config decides which warnings show and
 * supplies what the search call needs. The host is expected to call IsDataChanged, then
 * ValidateData, then Save. The search button only rewrites the text box, so nothing is stored
 * until Save runs.
 */
using Downloader.Commons;
using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using System.Text;
using static Downloader.StockDataOrg.StockDataDownloader;

namespace Downloader.StockDataOrg
{
    public partial class DownloadTaskSettings : UserControl, IPluginSettingsControl
    {
        private readonly IPlugin _plugin;
        private readonly IConfig _config;
        private readonly StockDataConfig _pluginConfig;
        private readonly StockDataTaskConfig _taskConfig;

        public UserControl UserControl => this;

        /// <summary>
        /// Runs the designer setup. The null-forgiving assignments only satisfy the non-nullable
        /// readonly fields; the public constructor chains here and then overwrites them.
        /// </summary>
        private DownloadTaskSettings()
        {
            InitializeComponent();

            _plugin = null!;
            _config = null!;
            _pluginConfig = null!;
            _taskConfig = null!;
        }

        public DownloadTaskSettings(IPlugin plugin, IConfig config, IConfig globalConfig, EntityType entityType) : this()
        {
            _plugin = plugin;
            _config = config;
            _taskConfig = CommonUtils.ParseConfig<StockDataTaskConfig>(plugin, config)!;
            _pluginConfig = CommonUtils.ParseConfig<StockDataConfig>(plugin, globalConfig)!;

            // Set fields' values from config
            textBoxSymbol.Text = _taskConfig.Symbol;

            // Set labels visibility
            if (string.IsNullOrWhiteSpace(_pluginConfig.ApiKey))
                labelWarningApiKey.Visible = true;

            // Currency tasks get a currency-style example, no search button, and a note that
            // intraday data is unavailable. The reference-currency warning applies only in this
            // case.
            if (entityType == EntityType.CURRENCY)
            {
                labelInfoCurrencyIntraday.Visible = true;
                buttonSearch.Visible = false;
                labelSymbol.Text = "Symbol (e.g. USD):";

                if (string.IsNullOrWhiteSpace(_pluginConfig.ReferenceCurrencySymbol))
                    labelWarningReferenceCurrency.Visible = true;
            }
        }

        /// <summary>
        /// Compares untrimmed text, so adding a trailing space counts as a change even though Save
        /// would store the same trimmed symbol.
        /// </summary>
        public bool IsDataChanged()
        {
            return textBoxSymbol.Text != _taskConfig.Symbol;
        }

        public void ValidateData()
        {
            // Validate for non-empty value
            if (textBoxSymbol.Text.Trim().Length == 0)
            {
                throw new InvalidInputException("Symbol can not be empty");
            }
        }

        public void Save()
        {
            // A fresh config holding only the trimmed symbol replaces the stored task config, so
            // any other fields it had are not carried over.
            StockDataTaskConfig taskConfig = new()
            {
                Symbol = textBoxSymbol.Text.Trim()
            };

            _config.SavePluginConfig(_plugin, JObject.FromObject(taskConfig));
        }

        /// <summary>
        /// This is async void because it is an event handler. The text box is overwritten with
        /// whatever FindSymbolAsync returns, which stays the typed text unless an exact match is
        /// found.
        /// </summary>
        private async void buttonSearch_Click(object sender, EventArgs e)
        {
            string symbol = await FindSymbolAsync(textBoxSymbol.Text);
            textBoxSymbol.Text = symbol;
        }

        private async Task<string> FindSymbolAsync(string text)
        {
            IList<SearchResult> symbols;

            try
            {
                // SearchAsync comes in through the static import of StockDataDownloader and is
                // given the plugin-wide config.
                symbols = await SearchAsync(text, _pluginConfig);
            }
            catch (Exception ex)
            {
                DialogResult result = MessageBox.Show($"An error occurred while performing the search: {ex.Message}", "Error", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error);

                // Retry re-enters the whole lookup recursively, showing a new dialog on each
                // failure; Abort and Ignore both keep the typed text.
                if (result == DialogResult.Retry)
                    return await FindSymbolAsync(text);

                return text;
            }

            if (symbols.Count == 0)
            {
                MessageBox.Show($"Symbol '{text}' was not found.", "Symbol not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return text;
            }

            // Matching ignores case but returns the service's spelling, e.g. typing "ibm" with a
            // result "IBM" puts "IBM" in the box.
            string textLower = text.ToLower();
            SearchResult? exact = symbols.Where(x => x.Symbol.ToLower() == textLower).FirstOrDefault();

            if (exact != null)
            {
                MessageBox.Show($"Symbol found:\n{exact.Name} ({exact.Symbol}, {exact.Type}, {exact.Exchange})", "Symbol found", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return exact.Symbol;
            }
            else
            {
                StringBuilder stringBuilder = new("Symbol not found. Did you mean:\n");

                // Suggestions are capped at the first ten results, in the order the search
                // returned them.
                for (int i = 0; i < 10 && i < symbols.Count; i++)
                {
                    stringBuilder.AppendLine($"{symbols[i].Name} ({symbols[i].Symbol}, {symbols[i].Type}, {symbols[i].Exchange})");
                }

                MessageBox.Show(stringBuilder.ToString(), "Symbol not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return text;
            }
        }

    }
}
